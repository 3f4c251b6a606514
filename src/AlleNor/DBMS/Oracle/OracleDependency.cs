/*
 * Holds one dependency record as a serializable class: parent name, dependency kind, name and
 * object type. XmlSerializer writes each property as an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
    [Serializable()]
    public class OracleDependency
    {
        private string _ParentName;
        private DependencyType _Dependency;
        private string _Name;
        private string _ObjectType;

        [XmlAttribute()]
        public string ParentName
        {
            get { return _ParentName; }
            set { _ParentName = value; }
        }

        [XmlAttribute()]
        public DependencyType Dependency
        {
            get { return _Dependency; }
            set { _Dependency = value; }
        }

        [XmlAttribute()]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        [XmlAttribute()]
        public string ObjectType
        {
            get { return _ObjectType; }
            set { _ObjectType = value; }
        }

        /// <summary>
        /// Strings default to empty, except ObjectType, which starts as the text NONE, with
        /// Dependency set to DependencyType.None. This constructor also lets XmlSerializer create
        /// instances.
        /// </summary>
        public OracleDependency()
        {
            _ParentName = "";
            _Dependency = DependencyType.None;
            _Name = "";
            _ObjectType = "NONE";
        }
        /// <summary>
        /// Copies the four arguments with no validation.
        /// </summary>
        public OracleDependency(string parent, DependencyType dependency, string name, string objecttype)
        {
            _ParentName = parent;
            _Dependency = dependency;
            _Name = name;
            _ObjectType = objecttype;
        }

    }
}
