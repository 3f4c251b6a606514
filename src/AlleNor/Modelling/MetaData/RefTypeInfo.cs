/*
 * Holds an entity name, stored on the base Name through EntityName, and the type and method names
 * used to look up a reference type's ID and name. Find picks an entry by entity name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    public class RefTypeInfo : Attribute
    {

        private string _IDTypeName;
        private string _GetNameMethodName;
        private string _GetIDMethodName;
        private string _NameTypeName;
        [XmlAttribute]
        public string NameTypeName
        {
            get
            {
                return this._NameTypeName;
            }
            set
            {
                this._NameTypeName = value;
            }
        }

        /// <summary>
        /// Not serialized on its own; it reads and writes the base Name.
        /// </summary>
        [XmlIgnore]
        public string EntityName
        {
            get
            {
                return this.Name;
            }
            set
            {
                Name = value;
            }
        }
        [XmlAttribute]
        public string GetNameMethodName
        {
            get
            {
                return this._GetNameMethodName;
            }
            set
            {
                this._GetNameMethodName = value;
            }
        }
        [XmlAttribute]
        public string IDTypeName
        {
            get { return _IDTypeName; }
            set
            {
                _IDTypeName = value;
            }
        }

        [XmlAttribute]
        public string GetIDMethodName
        {
            get { return _GetIDMethodName; }
            set
            {
                _GetIDMethodName = value;
            }
        }
        public RefTypeInfo()
        {

        }
        /// <summary>
        /// The entity name goes to the base constructor with an empty second argument; the other
        /// four values are stored unchanged.
        /// </summary>
        public RefTypeInfo(string EntityName, string getNameMethodName, string idTypeName, string getIDMethodName, string nameTypeName) : base(EntityName, string.Empty)
        {
            this._GetNameMethodName = getNameMethodName;
            this._IDTypeName = idTypeName;
            this._GetIDMethodName = getIDMethodName;
            this._NameTypeName = nameTypeName;
        }
        /// <summary>
        /// Copy constructor that takes each value from rtInfo, which must not be null.
        /// </summary>
        public RefTypeInfo(RefTypeInfo rtInfo) : this(rtInfo.EntityName, rtInfo.GetNameMethodName, rtInfo.IDTypeName, rtInfo._GetIDMethodName, rtInfo.NameTypeName)
        {


        }
        /// <summary>
        /// Returns null when either argument is null or when no entry's EntityName equals
        /// tableName. The comparison is ordinal and case-sensitive, and the first match in list
        /// order wins.
        /// </summary>
        public static RefTypeInfo Find(string tableName, List<RefTypeInfo> refTypeInfos)
        {

            if (refTypeInfos == null || tableName == null)
                return null;

            return refTypeInfos.Find((RefTypeInfo v) => v.EntityName == tableName);
        }
    }
}
