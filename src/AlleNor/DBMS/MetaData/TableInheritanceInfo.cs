using System;
using System.Xml.Serialization;

namespace AlleNor.DBMS.MetaData
{
    /// <summary>
    /// Provides metadata around orientation of subclassing and the "association" of these subclassings in a distributed model.
    /// </summary>
    [Serializable]
    public class TableInheritanceInfo
    {
        #region Private Fields
        ObjectName _InheritedTable;
        DBRelationship _Relationship;
        ObjectName _SubTable;
        #endregion

        /// <summary>
        /// Both tables are required here, but Relationship stays null until it is set.
        /// </summary>
        public TableInheritanceInfo(ObjectName inheritedTable, ObjectName subTable)
        {
            InputValidator.ArgumentNullCheck(inheritedTable, "inheritedTable");
            InputValidator.ArgumentNullCheck(subTable, "subTable");

            _InheritedTable = inheritedTable;
            _SubTable = subTable;

        }

        /// <summary>
        /// The parameterless constructor is needed for XML deserialization and skips the null
        /// checks.
        /// </summary>
        public TableInheritanceInfo()
        {
        }

        /// <summary>
        /// Gets or sets the sub table.
        /// </summary>
        /// <value>The sub table.</value>
        [XmlElement("subT")]
        public ObjectName SubTable
        {
            get { return _SubTable; }
            set { _SubTable = value; }
        }

        /// <summary>
        /// Gets or sets the relationship.
        /// </summary>
        /// <value>The relationship.</value>
        [XmlElement("Rel")]
        public DBRelationship Relationship
        {
            get { return _Relationship; }
            set { _Relationship = value; }
        }

        /// <summary>
        /// Gets or sets the inherited table.
        /// </summary>
        /// <value>The inherited table.</value>
        [XmlElement("InhT")]
        public ObjectName InheritedTable
        {
            get { return _InheritedTable; }
            set { _InheritedTable = value; }
        }
    }
}
