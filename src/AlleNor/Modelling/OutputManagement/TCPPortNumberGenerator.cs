/*
 * Hands out random port numbers from 1024 to 49150 that avoid a list of known-used ports and the
 * ports this instance has already returned. At construction, the UsedPorts resource text is split
 * into lines; each line is parsed by RangeCreator as one number or a "low-high" range and expanded
 * into AssignedPorts. GetValidPort draws candidates until one is in neither list, then remembers
 * it. The remembered list is cleared once it and the in-range assigned ports together fill the
 * range. The Random instance is created on first use and reused afterwards.
 */
namespace AlleNor.Modelling.OutputManagement 
{
    /// Used by other systems to generate a random, likely unused port number for TCP comms.
    /// Port Numbers 0 - 1023 are reserved and do not get analyzed or generated.


    public class TCPPortNumberGenerator
    {
        #region Constants

        private const int PORT_BOUNDARY_LOWER = 1024;

        /// <summary>
        /// Exclusive bound: Random.Next never returns its maximum, so 49151 itself is never
        /// generated.
        /// </summary>
        private const int PORT_BOUNDARY_UPPER = 49151;

        #endregion

        #region Fields

        /// <summary>
        /// May hold duplicates when resource ranges overlap; Contains is unaffected, and the reset
        /// check counts distinct values.
        /// </summary>
        private System.Collections.Generic.List<int> _AssignedPorts;
        private System.Random _Rand;
        /// <summary>
        /// Ports this instance has returned, held until the whole range is used up.
        /// </summary>
        private System.Collections.Generic.List<int> _RecentlyGeneratedPorts;

        #endregion

        #region Properties

		/// <summary>
		/// Replacing this list changes which ports later GetValidPort calls avoid.
		/// </summary>
		public System.Collections.Generic.List<int> AssignedPorts { get { return _AssignedPorts; } set { _AssignedPorts = value; } }
        


        #endregion

        #region .CTOR

		/// <summary>
		/// A malformed resource line throws from RangeCreator or int.Parse, so construction fails.
		/// </summary>
		public TCPPortNumberGenerator()
        {
            _AssignedPorts = new System.Collections.Generic.List<int>(0);

            _RecentlyGeneratedPorts = new System.Collections.Generic.List<int>();

            DeriveAssignedPorts();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Min is inclusive and Max exclusive, as with Random.Next.
        /// </summary>
        public int GenerateRandomNumber(int Min, int Max)
        {
            if (_Rand == null)
            {
                _Rand = new System.Random(System.DateTime.Now.Millisecond);
            }

            return _Rand.Next(Min, Max);
        }

        public int GetValidPort()
        {
            bool NeedsUpdating = true;
            
            int Candidate = this.GenerateRandomNumber(TCPPortNumberGenerator.PORT_BOUNDARY_LOWER, TCPPortNumberGenerator.PORT_BOUNDARY_UPPER);

            while (NeedsUpdating)
            {
                // Each test is a linear scan of both lists.
                if (!_AssignedPorts.Contains(Candidate) && !_RecentlyGeneratedPorts.Contains(Candidate))
                {
                    NeedsUpdating = false;
                }

                if (NeedsUpdating)
                {
                    Candidate = GenerateRandomNumber(TCPPortNumberGenerator.PORT_BOUNDARY_LOWER, TCPPortNumberGenerator.PORT_BOUNDARY_UPPER);
                }
            }

            if (!_RecentlyGeneratedPorts.Contains(Candidate))
            {
                _RecentlyGeneratedPorts.Add(Candidate);  
            }

            // The range holds 48127 values (49151 - 1024), so the history is cleared once every
            // port in it is either assigned or handed out, and repeats become possible again.
            int assignedInRange = System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(_AssignedPorts), p => p >= TCPPortNumberGenerator.PORT_BOUNDARY_LOWER && p < TCPPortNumberGenerator.PORT_BOUNDARY_UPPER);
            if(_RecentlyGeneratedPorts.Count + assignedInRange >= (TCPPortNumberGenerator.PORT_BOUNDARY_UPPER - TCPPortNumberGenerator.PORT_BOUNDARY_LOWER))
            {
                _RecentlyGeneratedPorts.Clear();
            }

            return Candidate;
        }

        /// <summary>
        /// Lines are split on Environment.NewLine with empty entries dropped; a line of only spaces
        /// becomes empty after space removal, and int.Parse then throws on it.
        /// </summary>
        private void DeriveAssignedPorts()
        { 
            string[] lines = AlleNor.Modelling.OutputManagement.UsedPorts.List.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                _AssignedPorts.AddRange(new RangeCreator(line).NumberRange);   
            }
        }
        #endregion

        #region Classes

        /// <summary>
        /// Parses one line of the used-ports text into the list of ports it names.
        /// </summary>
        public class RangeCreator
        {
            #region Fields

            private System.Collections.Generic.List<int> _NumberRange;

            #endregion

            #region Properties

            public System.Collections.Generic.List<int> NumberRange { get { return _NumberRange; } set { _NumberRange = value; } }

            #endregion

            #region .CTOR

            public RangeCreator(string numberRange)
            {
                // Rejects null or empty input before any parsing.
                if (string.IsNullOrEmpty(numberRange))
                {
                    throw new System.ArgumentException("numberRange");
                }

                numberRange = Init(numberRange);
            }

            #endregion

            #region Methods

            private string Init(string numberRange)
            {
                // All spaces are removed first, so "584 - 890" parses the same as "584-890".
                numberRange = new System.Text.StringBuilder(numberRange).Replace(" ", "").ToString();

                if (numberRange.IndexOf('-') > -1)
                {
                    // A leading dash, as in "-5", is rejected, so negative numbers and ranges
                    // without a low end cannot be given.
                    if (numberRange.IndexOf('-') == 0)
                    {
                        throw new System.ArgumentException("invalid range string. valid example: 584-890", "numberRange");
                    }

                    // Dropping empty parts lets "584--890" read as the two parts "584" and "890".
                    string[] ranges = numberRange.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);

                    // A single part such as "584-" is read as that one port.
                    if (ranges.Length > 1)
                    {
                        // Three or more parts, as in "1-2-3", are rejected.
                        if (ranges.Length > 2)
                        {
                            throw new System.ArgumentException("invalid range string. valid example: 584-890", "numberRange");
                        }

                        int lowPortNumber = int.Parse(ranges[0]);
                        int highPortNumber = int.Parse(ranges[1]);

                        int max = highPortNumber - lowPortNumber;

                        // A reversed range such as "890-584" gives a negative span and is
                        // rejected.
                        if (max < 0)
                        {
                            throw new System.ArgumentException("invalid range string. valid example: 584-890", "numberRange");
                        }
                        else
                        {
                            // The low port is added first, then the rest from high down to low+1,
                            // so "584-587" yields 584, 587, 586, 585.
                            _NumberRange = new System.Collections.Generic.List<int>(max + 1);
                            _NumberRange.Add(lowPortNumber);

                            while (max > 0)
                            {
                                _NumberRange.Add(lowPortNumber + max);

                                max--;
                            }
                        }
                    }
                    else
                    {
                        _NumberRange = new System.Collections.Generic.List<int> { int.Parse(ranges[0]) };
                    }
                }
                else
                {
                    // Without a dash the whole line must parse as one integer; otherwise int.Parse
                    // throws.
                    _NumberRange = new System.Collections.Generic.List<int>( new System.Collections.Generic.List<int>{int.Parse(numberRange)});
                }

                return numberRange;
            }

            #endregion
        }

        #endregion
    }
}
