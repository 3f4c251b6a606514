/*
 * Maps one resource entry onto the XML shape of a resx data element: the key goes in a name
 * attribute and the text in a value child element. The empty constructor lets XmlSerializer create
 * instances.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    [Serializable]
    [XmlRoot("data")]
    public class ResxDataElement
    {
        private string _Name;
        private string _Value;

        [XmlAttribute("name")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [XmlElement("value")]
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public ResxDataElement()
        { }
    }
}
