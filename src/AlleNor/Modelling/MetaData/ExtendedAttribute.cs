using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Placeholder tokens are wrapped in dollar signs. Generated templates must use exactly these
    /// spellings, for example "$MetaData_Name$", for substitution to find them.
    /// </summary>
    public class ExtendedAttribute : Attribute
    {
        #region PLACEHOLDERS
        /// <summary>
        /// PLACEHOLDER_HTTPMETHOD
        /// </summary>
        internal const string PLACEHOLDER_HTTPMETHOD = "$Method$";
        /// <summary>
        /// PLACEHOLDER_URITEMPLATE
        /// </summary>
        internal const string PLACEHOLDER_URITEMPLATE = "$UriTemplate$";
        /// <summary>
        /// PLACEHOLDER_OPERATIONNAME
        /// </summary>
        internal const string PLACEHOLDER_OPERATIONNAME = "$OperationName$";
        /// <summary>
        /// PLACEHOLDER_SERVICENAME
        /// </summary>
        internal const string PLACEHOLDER_SERVICENAME = "$ServiceName$";
        /// <summary>
        /// PLACEHOLDER_SERVICENAMESPACE
        /// </summary>
        internal const string PLACEHOLDER_SERVICENAMESPACE = "$ServiceNamespace$";
        /// <summary>
        /// PLACEHOLDER_CLASSNAME
        /// </summary>
        internal const string PLACEHOLDER_CLASSNAME = "$ClassName$";
        /// <summary>
        /// PLACEHOLDER_DESCRIPTION
        /// </summary>
        internal const string PLACEHOLDER_DESCRIPTION = "$Description$";
        /// <summary>
        /// PLACEHOLDER_METADATA_FIELDNAME
        /// </summary>
        internal const string PLACEHOLDER_METADATA_FIELDNAME = "$FieldName$";
        /// <summary>
        /// PLACEHOLDER_METADATA_DESCRIPTION
        /// </summary>
        internal const string PLACEHOLDER_METADATA_DESCRIPTION = "$MetaData_Description$";
        /// <summary>
        /// PLACEHOLDER_METADATA_TYPE
        /// </summary>
        internal const string PLACEHOLDER_METADATA_TYPE = "$MetaData_Type$";
        /// <summary>
        /// PLACEHOLDER_METADATA_NAME
        /// </summary>
        internal const string PLACEHOLDER_METADATA_NAME = "$MetaData_Name$";
        /// <summary>
        /// PLACEHOLDER_METADATA_MAXLENGTH
        /// </summary>
        internal const string PLACEHOLDER_METADATA_MAXLENGTH = "$MetaData_MaxLength$";
        /// <summary>
        /// PLACEHOLDER_METADATA_ALLOWNULL
        /// </summary>
        internal const string PLACEHOLDER_METADATA_ALLOWNULL = "$MetaData_AllowNull$";
        /// <summary>
        /// PLACEHOLDER_METADATA_INPRIMARYKEY
        /// </summary>
        internal const string PLACEHOLDER_METADATA_INPRIMARYKEY = "$MetaData_InPrimary$";
        #endregion

        /// <summary>
        /// Gets or sets the tag associated with the attribute.
        /// </summary>
        /// <value>The tag.</value>
        [System.Xml.Serialization.XmlIgnore]
        public string Tag
        {
            // This can be null when the instance came from a constructor that takes no tag, or
            // from CopyAttributes.
            get { return _Tag; }
            set { _Tag = value; }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        [System.Xml.Serialization.XmlIgnore]
        public Object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// PropertyToMetadataMap
        /// </summary>
        static Dictionary<string, string> _PropertyToMetadataMap;
        /// <summary>
        /// _Data
        /// </summary>
        private object _Data;
        /// <summary>
        /// _Tag
        /// </summary>
        private string _Tag;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedAttribute"/> class.
        /// </summary>
        /// <param name="atr">The attribute.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="data">The data.</param>
        public ExtendedAttribute(Attribute atr, string tag, Object data)
            : base(atr)
        {
            // Tag and Data are stored as given, with no null check. They are excluded from XML
            // serialization, so they do not survive a save and load through XmlSerializer.
            _Tag = tag;
            _Data = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedAttribute"/> class.
        /// </summary>
        /// <param name="atr">The attribute.</param>
        public ExtendedAttribute(Attribute atr)
            : base(atr)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public ExtendedAttribute(string name, string value)
            : base(name, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedAttribute"/> class.
        /// </summary>
        public ExtendedAttribute()
        {
        }
        
        /// <summary>
        /// Copies the attributes.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static List<ExtendedAttribute> CopyAttributes(List<Attribute> attributes)
        {
            // A null list throws here. An empty list returns an empty copy. The capacity matches
            // the source count, so adding the items never resizes the list.
            List<ExtendedAttribute> copy = new List<ExtendedAttribute>(attributes.Count);
            // The result keeps the source order, one copy per item, including duplicates.
            foreach (Attribute item in attributes)
            {
                // Only the single-argument constructor is used, so each copy starts with a null
                // Tag and null Data even if the source item was an ExtendedAttribute carrying
                // them.
                copy.Add(new ExtendedAttribute(item));
            }
            return copy;
        }
        
        /// <summary>
        /// Gets the property to metadata map.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetPropertyToMetadataMap()
        {
            // The map is built on first call and cached, so every caller gets the same dictionary
            // instance. An entry added or removed by one caller is seen by all later callers.
            if (_PropertyToMetadataMap == null)
            {
                // Keys use the default ordinal, case-sensitive comparer, so "name" does not match
                // "Name". The capacity of 5 is an initial size only, and just two entries are
                // added.
                _PropertyToMetadataMap = new Dictionary<string, string>(5);
                // Only Description and Name are mapped. The other metadata placeholders (type, max
                // length, allow-null, primary key) have no property entry here.
                _PropertyToMetadataMap.Add("Description", ExtendedAttribute.PLACEHOLDER_METADATA_DESCRIPTION);
                _PropertyToMetadataMap.Add("Name", ExtendedAttribute.PLACEHOLDER_METADATA_NAME);
            }
            return _PropertyToMetadataMap;
        }
    }
}
