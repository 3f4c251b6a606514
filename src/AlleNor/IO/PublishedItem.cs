using System;

namespace AlleNor.IO
{
    /// <summary>
    /// Serialized as an XML element whose four values are attributes, so the short attribute names
    /// below are the on-disk format and must stay stable for existing history files.
    /// </summary>
    [Serializable]
    public class PublishedItem
    {
        private string _DestinationFilePath;
        private long _DestinationSize;
        private DateTime _FileCreationTime;
        private string _SourceFilePath;

        /// The physical size of the destination published file in bytes at the time of the publication.
        /// The creation time of the destination file recorded when the publication occurred.
        /// The fully qualified name of the destination file. 
        /// The fully qualified name of the source file.
        [System.Xml.Serialization.XmlAttribute("DSize")]
        public long DestinationSize
        {
            get { return _DestinationSize; }
            set { _DestinationSize = value; }
        }

        /// <summary>
        /// Holds the later of the creation time and the last write time in UTC at publication,
        /// which is later compared with the file to spot outside changes.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Time")]
        public DateTime FileCreationTime
        {
            get { return _FileCreationTime; }
            set { _FileCreationTime = value; }
        }

        [System.Xml.Serialization.XmlAttribute("DFP")]
        public string DestinationFilePath
        {
            get { return _DestinationFilePath; }
            set { _DestinationFilePath = value; }
        }

        [System.Xml.Serialization.XmlAttribute("SFP")]
        public string SourceFilePath
        {
            get { return _SourceFilePath; }
            set { _SourceFilePath = value; }
        }

    }
}
