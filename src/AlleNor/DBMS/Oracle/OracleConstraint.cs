/*
 * Holds one constraint as a serializable record: parent name, constraint name, type, search
 * condition and status. XmlSerializer writes each of these properties as an XML attribute rather
 * than as a child element.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
    [Serializable()]
    public class OracleConstraint
    {
        private string _ParentName;
        private string _ConstraintName;
        private ConstraintType _Type;
        private string _SearchCondition;
        private bool _Status;

        [XmlAttribute()]
        public string ParentName
        {
            get { return _ParentName; }
            set { _ParentName = value; }
        }

        [XmlAttribute()]
        public string ConstraintName
        {
            get { return _ConstraintName; }
            set { _ConstraintName = value; }
        }

        [XmlAttribute()]
        public ConstraintType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        [XmlAttribute()]
        public string SearchCondition
        {
            get { return _SearchCondition; }
            set { _SearchCondition = value; }
        }

        [XmlAttribute()]
        public bool Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        /// <summary>
        /// Strings start as empty rather than null, Type as ConstraintType.None and Status as
        /// false. XmlSerializer needs this public parameterless constructor to create instances
        /// when reading XML.
        /// </summary>
        public OracleConstraint()
        {
            _ParentName = "";
            _ConstraintName = "";
            _Type = ConstraintType.None;
            _SearchCondition = "";
            _Status = false;
        }
        /// <summary>
        /// Stores the arguments as given, without checks, so a null string passes straight through
        /// to its property.
        /// </summary>
        public OracleConstraint(string parent, string name, ConstraintType type, string searchcondition, bool status)
        {
            _ParentName = parent;
            _ConstraintName = name;
            _Type = type;
            _SearchCondition = searchcondition;
            _Status = status;
        }

    }
}
