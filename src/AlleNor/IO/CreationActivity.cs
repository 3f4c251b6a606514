/*
 * Records one creation activity (its type, time, path and name) as a plain XML-serializable object
 * whose four values are written as attributes named Type, Time, Path and Name.
 */
namespace AlleNor.IO
{
    using System;
    using System.Xml.Serialization;

    public class CreationActivity
    {

        #region Construction
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public CreationActivity()
        {
        }
        #endregion

        #region fields
        private string _Name;
        private string _Path;
        private DateTime _ActivityTime;
        private string _Type;
        #endregion

        #region properties

        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// HistoryManagerBase.HasDirectoryBeenExternallyModified compares this time with a
        /// directory's CreationTimeUtc. It returns false when they differ by less than 10,000 ticks
        /// (1 ms) and null otherwise.
        /// </summary>
        [XmlAttribute("Time")]
        public DateTime ActivityTime
        {
            get
            {
                return _ActivityTime;
            }
            set
            {
                _ActivityTime = value;
            }
        }
        
        [XmlAttribute("Path")]
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
            }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        #endregion
    }
}
