/*
 * Metadata for a user-defined database type. The inherited Attribute Name holds the type name and
 * Value holds the primitive type it maps to, exposed here as DbPrimitiveType. Schema,
 * classification strings, a full name and a flag for primitive handling are stored as XML
 * attributes. Any member columns are serialized as a Columns array of Column elements.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
    [Serializable]
    [XmlRoot("DBUserDefinedType")]
    public class DBUserDefinedType : AlleNor.Modelling.Attribute
    {
        private string _Schema;

        private string _DbTypeClassification;

        private string _ProviderTypeClassification;

        private bool _HandleAsDbPrimitive;

        [XmlAttribute("Schema")]
        public string Schema
        {
            get { return this._Schema; }
            set { this._Schema = value; }
        }

        [XmlAttribute("DbTypeClassification")]
        public string DbTypeClassification
        {
            get { return _DbTypeClassification; }
            set { _DbTypeClassification = value; }
        }

        [XmlAttribute("ProviderTypeClassification")]
        public string ProviderTypeClassification
        {
            get { return _ProviderTypeClassification; }
            set { _ProviderTypeClassification = value; }
        }

        [XmlAttribute("HandleAsDbPrimitive")]
        public bool HandleAsDbPrimitive
        {
            get { return _HandleAsDbPrimitive; }
            set { _HandleAsDbPrimitive = value; }
        }

        private string _FullName;
        [XmlAttribute("FullName")]
        public string FullName
        {
            get { return _FullName; }
            set { _FullName = value; }
        }

        /// <summary>
        /// Stays null unless assigned; the constructors never create this list.
        /// </summary>
        private List<DataColumn> _InternalColumns;
        [XmlArray("Columns")]
        [XmlArrayItem("Column", typeof(DataColumn))]
        public List<DataColumn> InternalColumns
        {
            get { return _InternalColumns; }
            set { _InternalColumns = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this alias from being written a second time, because it only forwards to
        /// the inherited Value.
        /// </summary>
        [XmlIgnore]
        public string DbPrimitiveType
        {
            get { return Value; }
            set { Value = value; }
        }

        #region Constructors
        public DBUserDefinedType() { }

        /// <summary>
        /// Sets only the name, the primitive type and DbTypeClassification; Schema, FullName,
        /// ProviderTypeClassification and InternalColumns stay null and HandleAsDbPrimitive stays
        /// false.
        /// </summary>
        public DBUserDefinedType(string name, string dbPrimitiveType, string dbTypeClassification)
            : base(name, dbPrimitiveType)
        {
            _DbTypeClassification = dbTypeClassification;
        }
        #endregion
    }
}
