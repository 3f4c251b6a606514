/*
 * Describes a user-defined database type as a metadata attribute that carries a schema name, with
 * its underlying system type stored in the inherited Value.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    public class DBUserDefinedType : Attribute
    {

        private string _Schema;

        [XmlAttribute]
        public string Schema
        {
            get { return _Schema; }
            set { _Schema = value; }
        }

        /// <summary>
        /// Alias for the inherited Value, left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public string SystemType
        {
            get { return Value; }
            set { Value = value; }
        }

        public DBUserDefinedType() { }
        public DBUserDefinedType(string name, string systemType)
            : base(name, systemType)
        {
        }
    }
}
