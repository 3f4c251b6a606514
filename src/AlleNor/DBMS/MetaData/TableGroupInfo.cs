/*
 * Holds the options for grouping tables and views: the identifier grouping, whether logical groups
 * are created, whether the database schema decides those groups, and a maximum group capacity. It
 * only stores the four values; nothing here checks or uses them.
 */
using System.Xml.Serialization;

using AlleNor;
using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
    public class TableGroupInfo
    {
        private TableViewIdentifierGroups _TableGrouping;
        private bool _UseDBSchemaToCreateLogicalGroups;
        private bool _CreateLogicalGroups;

        private int _TableGroupMaxCapacity;

        public TableViewIdentifierGroups TableGrouping
        {
            get { return _TableGrouping; }
            set { _TableGrouping = value; }
        }

        public int TableGroupMaxCapacity
        {
            get { return _TableGroupMaxCapacity; }
            set { _TableGroupMaxCapacity = value; }
        }

        public bool CreateLogicalGroups
        {
            get { return _CreateLogicalGroups; }
            set { _CreateLogicalGroups = value; }
        }

        public bool UseDBSchemaToCreateLogicalGroups
        {
            get { return _UseDBSchemaToCreateLogicalGroups; }
            set { _UseDBSchemaToCreateLogicalGroups = value; }
        }

        public TableGroupInfo()
        {
        }

        /// <summary>
        /// Copies each argument into its field in order. The parameterless constructor instead
        /// leaves both flags false, the capacity 0 and the grouping at its enum default.
        /// </summary>
        public TableGroupInfo(
            TableViewIdentifierGroups tableGrouping
            , bool useDBSchemaToCreateLogicalGroups
            , bool createLogicalGroups
            , int tableGroupMaxCapacity)
        {
            this._TableGrouping = tableGrouping;
            this._UseDBSchemaToCreateLogicalGroups = useDBSchemaToCreateLogicalGroups;
            this._CreateLogicalGroups = createLogicalGroups;
            this._TableGroupMaxCapacity = tableGroupMaxCapacity;
        }
    }
}
