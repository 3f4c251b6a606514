/*
 * Holds one batch of history items together with the attributes that identify it: start and end
 * times, a key, the source and target folders and the machine name. All of these are XML
 * attributes, and the items are written as an Items array of PI elements. HistoryManagerBase gives
 * each new batch DateTime.UtcNow.Ticks as its Key and treats the batch with the largest Key as the
 * prior one. When saved batches are loaded, it keeps only those whose TargetFolder matches its own
 * target, ignoring case.
 */
namespace AlleNor.IO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// TBatchItem needs a public parameterless constructor, which is also what XmlSerializer needs
    /// to rebuild the items.
    /// </summary>
    public abstract class BatchBase<TBatchItem> where TBatchItem : new()
    {
        #region fields
        private List<TBatchItem> _Items;
        private DateTime _StartTime;
        private DateTime _EndTime;
        private Int64 _Key;
        private string _TargetFolder;
        private string _DestinationMachineName;
        private string _SourceFolder;
        #endregion

        #region Construction
        protected BatchBase()
        {
            // Items starts as an empty list rather than null, so callers can add items right away;
            // the setter can still replace it, even with null.
            _Items = new List<TBatchItem>();
        }
        #endregion

        #region properties
        [XmlAttribute("DMN")]
        public string DestinationMachineName
        {
            get { return _DestinationMachineName; }
            set { _DestinationMachineName = value; }
        }

        [XmlAttribute("Target")]
        public string TargetFolder
        {
            get
            {
                return _TargetFolder;
            }
            set
            {
                _TargetFolder = value;
            }
        }

        [XmlAttribute("Source")]
        public string SourceFolder
        {
            get
            {
                return _SourceFolder;
            }
            set
            {
                _SourceFolder = value;
            }
        }

        [XmlAttribute]
        public Int64 Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
        
        [XmlAttribute]
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        [XmlAttribute]
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        [XmlArrayItem("PI")]
        [XmlArray("Items")]
        public List<TBatchItem> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
            }
        }
        #endregion
    }
}
