using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Descriptive information for a database object
    /// </summary>
    [XmlRoot("MetaDataSummary")]
    public class MetaDataSummary : Attribute
    {
        private string _Url;
        /// <summary>
        /// 
        /// </summary>
        [XmlAttribute("Url")]
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        private string _Title;
        /// <summary>
        /// 
        /// </summary>
        [XmlAttribute("Title")]
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// Creates an empty summary for XML serialization
        /// </summary>
        public MetaDataSummary()
        {
        }

        /// <summary>
        /// Creates a new summary
        /// </summary>
        /// <param name="name"></param>
        /// <param name="url"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        public MetaDataSummary(string name, string url, string title, string description)
        {
            // Both title and name are required; checking them before any assignment means a
            // failure leaves no fields half-set. Url and description may be null.
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(title, "title"); 


            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(name, "name");
            base.Name = name;
            _Url = url;
            this.Title = title;
            this.Description = description;
        }
    }
}
