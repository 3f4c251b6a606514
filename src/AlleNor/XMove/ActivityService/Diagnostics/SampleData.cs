/*
 * Diagnostic payload that round-trips through an activity's object array. GetObjects writes Id,
 * InitTime, TextData and SequenceNumber in that order, and the explicit conversion reads them back
 * from the same four slots. GetSampleDataAsString turns a received message's data into one
 * readable line.
 */
using System;
using System.Text;

namespace AlleNor.XMove.ActivityService.Diagnostics
{
    [Serializable]
    public class SampleData : ObjectSet
    {
        private Guid _Id;
        private DateTime _InitTime;
        private String _TextData;
        private Int64 _SequenceNumber;

        public Int64 SequenceNumber
        {
            get { return _SequenceNumber; }
            set { _SequenceNumber = value; }
        }
        public string TextData
        {
            get { return _TextData; }
            set { _TextData = value; }
        }
        public Guid Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public DateTime InitTime
        {
            get { return _InitTime; }
            set { _InitTime = value; }
        }
        public SampleData(long sequenceNr)
            : this()
        {
            _SequenceNumber = sequenceNr;
        }
        public SampleData()
        {
            _Id = Guid.NewGuid();
            _InitTime = DateTime.UtcNow;
            // -1 marks data that was given no sequence number; the long constructor overwrites it
            // after this one runs.
            _SequenceNumber = -1;
        }
        public static explicit operator SampleData(object[] data)
        {
            if (data == null) { return null; }
            // Any length other than four is rejected. An element of the wrong type throws
            // InvalidCastException on unboxing; for example, an int in slot 3 fails because that
            // slot must hold a boxed long.
            if (data.Length != 4) { throw new InvalidOperationException(); }
            SampleData sd = new SampleData();
            sd._Id = (Guid)data[0];
            sd._InitTime = (DateTime)data[1];
            sd._TextData = (string)data[2];
            sd._SequenceNumber = (long)data[3];
            return sd;
        }
        public override object[] GetObjects()
        {
            object[] data = new object[4];
            data[0] = _Id;
            data[1] = _InitTime;
            data[2] = _TextData;
            data[3] = _SequenceNumber;
            return data;
        }
        public override string ToString()
        {
            // Produces for example "SeqNr: 5 | Id: <guid> | InitTime: <time> | TextData: hello"; a
            // null TextData leaves the last field empty.
            return new StringBuilder(100)
                .Append("SeqNr: ").Append(_SequenceNumber).Append(" | ")
                .Append("Id: ").Append(_Id).Append(" | ")
                .Append("InitTime: ").Append(_InitTime).Append(" | ")
                .Append("TextData: ").Append(_TextData).ToString();
        }

        public static String GetSampleDataAsString(ActivityMessage am)
        {
            string strmsgrepr = null;
            // Returns null for a null message or for null or empty data; any other data must
            // follow the four-slot layout, or the cast throws.
            if (am != null && am.Data != null && am.Data.Length > 0)
            {
                SampleData sd = (SampleData)am.Data;
                if (sd != null)
                {
                    strmsgrepr = sd.ToString();
                }
                else
                {
                    strmsgrepr = am.ToString();
                }
            }
            return strmsgrepr;
        }
    }
}
