/*
 * Builds an entity model from an Oracle schema. The constructor reads tables, views, stored
 * procedures and virtual views from the database provider, applying any selection group and
 * virtual views taken from the active generation manager. Init then derives entity and field names
 * from processing requests, records foreign-key relationships in two dictionaries keyed by
 * "schema.table", and grafts those relationships onto virtualizing views. On the first call to
 * GetSource, GetStatements or GetPersistanceAttributes, CreateMetaDataTables turns each object
 * into a TableView attached to its entity, adds custom stored procedures, swaps replaced tables
 * out of relationships and drops the construction-time state, so the model is built once per
 * instance. Problems found along the way are logged to ActivityMessages, which Message serializes
 * as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.Configuration;
using ObjectName = AlleNor.DBMS.ObjectName;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.Oracle;

using AlleNor.Data;
using AlleNor.Diagnostics;
using AlleNor.Data.Caching;
using AlleNor.Serialization;

using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.Generators
{
    public partial class OracleEntityModelGenerator : MetaEngine, IPersistanceAttributesProvider<EntityModel>
    {

        
      

        #region Constants

        public const string TEXT_DEFAULT_OVERFLOW_GROUPNAME = "Base";



        /// <summary>
        /// Schema under which the default database functions entity is looked up and created; it is
        /// also handed to the entity groups manager.
        /// </summary>
        public const string TEXT_DBO = "dbo";

        /// <summary>
        /// Data type given to columns and parameters whose type the provider could not resolve; it
        /// then passes through the common type mapping like any other Oracle type name.
        /// </summary>
        public const string DEFAULT_DATATYPE = "nvarchar2";
                                             
        #endregion

        #region Variable Decalarations

        /// <summary>
        /// Source of the provider used for metadata, primary keys, type assignment and processing
        /// requests; released by DeReferenceMetadataCreationObjects.
        /// </summary>
        protected DatabaseObjects _DBEngine;

        /// <summary>
        /// Tables read in the constructor; not null after construction because a null provider
        /// result is replaced by an empty list.
        /// </summary>
        protected List<OracleTable> _UserTables;

       

        /// <summary>
        /// Keyed by the full name of a table that holds foreign keys; each list holds ManyToOne
        /// relationships pointing at the tables it references.
        /// </summary>
        protected Dictionary<string, List<DBRelationship>> _ParentRelationships;

        
        /// <summary>
        /// Keyed by the full name of a referenced table; each list holds OneToMany relationships
        /// pointing back at the tables whose foreign keys reference it.
        /// </summary>
        protected Dictionary<string, List<DBRelationship>> _ChildRelationships;

        /// <summary>
        /// Maps a virtualized table to the view that replaces it. Filled in
        /// GraftRelationshipsOntoViews and read when retargeting relationships, renaming result
        /// sets and removing replaced entities.
        /// </summary>
        private Dictionary<ObjectName, ObjectName> _TablesToReplace;

        /// <summary>
        /// Set once CreateMetaDataTables has run, because that method releases the state it needs
        /// and cannot run a second time.
        /// </summary>
        private bool _IsPopulated;

        private ActivityMessages<string> _ActivityMessages;

        /// <summary>
        /// Shared by every instance through GetFullTableName and GetFullColumnName; each use
        /// appends and then resets Length to 0, so it is empty between calls.
        /// </summary>
        private static StringBuilder _FullNameBuilder;
        private StringBuilder _NameBuilder = new StringBuilder(100);

        /// <summary>
        /// Processing requests per "schema.table" full name, for tables and views only, built in
        /// Init.
        /// </summary>
        private Dictionary<string, List<ProcessingRequest>> _TableProcessingRequestMap;

        /// <summary>
        /// Entity names derived from processing requests, keyed by full table name; GetEntityName
        /// falls back to the bare table name when a key is absent.
        /// </summary>
        private Dictionary<string, string> _TableNameToEntityName;

        /// <summary>
        /// Field names derived per "schema.table.column"; GetFieldName falls back to a safe
        /// identifier of the column name when a key is absent.
        /// </summary>
        private Dictionary<string, string> _ColumnNameToFieldName;
        private Dictionary<string, List<ProcessingRequest>> _ColumnProcessingRequestMap;

        private VirtualLocation _VirtualLocation;

        /// <summary>
        /// Selection group from the generation manager. When null, no custom stored procedures are
        /// built and no tables are virtualized.
        /// </summary>
        private SelectionGroup _DBObjectSelectionModifier;

        protected List<OracleView> _UserViews;

        protected List<OracleStoredProcedure> _UserStoredProcedures;

        /// <summary>
        /// Virtual views from the provider; they become TableViews of type VirtualView whose keys
        /// come from their columns' InPrimaryKey flags.
        /// </summary>
        protected List<DataView<DataColumn>> _VirtualViews;

        /// <summary>
        /// Optional. When null, every derived processing request list is empty, so entity and field
        /// names fall back to their defaults.
        /// </summary>
        private IPropertyManager _PropertyManager;

        /// <summary>
        /// Assigns group names to TableViews and supplies the model's logical groups; released once
        /// the model is built.
        /// </summary>
        private EntityGroupsManager _EntityGroupsManager;
                
        #endregion

        #region Properties

        protected internal VirtualLocation VirtualLocation
        {
            get { return _VirtualLocation; }
            set { _VirtualLocation = value; }
        }

        /// <summary>
        /// Read-only access to the same location that VirtualLocation sets.
        /// </summary>
        public VirtualLocation StorageLocation
        {
            get { return _VirtualLocation; }
        }




        public ActivityMessages<string> ActivityMessages
        {
            get { return _ActivityMessages; }
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Creates the shared name builder once for all instances.
        /// </summary>
        static OracleEntityModelGenerator()
        {
            _FullNameBuilder = new StringBuilder(100);
        }

        public OracleEntityModelGenerator(DatabaseObjects DBEngine, VirtualLocation virtualLocation,
                                          TableGroupInfo tableGroupingInfo, IPropertyManager propertyManager)
            : base(null, null)
        {
            #region Initialization

            _PropertyManager = propertyManager;

            _ActivityMessages = new ActivityMessages<string>();

            _VirtualLocation = virtualLocation;

            _DBEngine = DBEngine;

            DatabaseObjectsProvider provider = _DBEngine.DBProvider;

            // Both generator attributes are read under the SqlEntityModelGenerator key; either may
            // come back null.
            _DBObjectSelectionModifier = (SelectionGroup)GenerationManager.ActiveManager.GetGeneratorAttribute(KnownGenerators.SqlEntityModelGenerator.ToString(), "SM_O_DB_32");

            NamedGroup<DataView<DataColumn>> virtualViews = (NamedGroup<DataView<DataColumn>>)GenerationManager.ActiveManager.GetGeneratorAttribute(KnownGenerators.SqlEntityModelGenerator.ToString(), "VV_O_DB_32");
            if (_DBObjectSelectionModifier != null)
            {
                #region Range/Selection Group Modifies Schema Scenario

                // Set before the Get calls below so that the provider's lists reflect the
                // selection.
                provider.ObjectSelectionModifier = _DBObjectSelectionModifier;

                #endregion

            }

            if (virtualViews != null)
            {
                provider.VirtualViews = virtualViews;
            }
            // Each list may come back null; the lines after replace null with an empty list, so
            // later loops need no null checks.
            _UserTables = provider.GetUserTables();
            _UserViews = provider.GetUserViews();
            _UserStoredProcedures = provider.GetUserStoredProcedures();
            _VirtualViews = provider.GetVirtualViews();

            _UserTables = _UserTables == null ? new List<OracleTable>() : _UserTables;
            _UserViews = _UserViews == null ? new List<OracleView>() : _UserViews;
            _UserStoredProcedures = _UserStoredProcedures == null ? new List<OracleStoredProcedure>() : _UserStoredProcedures;
            _VirtualViews = _VirtualViews == null ? new List<DataView<DataColumn>>() : _VirtualViews;

            SetWellKnownAttributesFromDbProvider(provider);

            EntityModel.PagingDbParameters = GetPagingDbParameters();
            EntityModel.DirectPagingDbParameters = GetDirectPagingDbParameters();

            _ParentRelationships = new Dictionary<string, List<DBRelationship>>();

            _ChildRelationships = new Dictionary<string, List<DBRelationship>>();

            int virtualViewsCount = _VirtualViews == null ? 0 : _VirtualViews.Count;

            // Capacity allows one entry per table, view and virtual view; for example, 10 tables,
            // 4 views and 2 virtual views give 16.
            _TableNameToEntityName = new Dictionary<string, string>(_UserTables.Count + _UserViews.Count + virtualViewsCount);

            _TableProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>(_UserTables.Count + _UserViews.Count + virtualViewsCount);

            _ColumnNameToFieldName = new Dictionary<string, string>();

            _ColumnProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>();

            // Built with the grouping info and the shared activity messages, so its warnings land
            // in the same log as this generator's.
            _EntityGroupsManager = new EntityGroupsManager(tableGroupingInfo, _ActivityMessages, TEXT_DBO, KnownGenerators.OracleTableGroupsDesigner.ToString());

            EntityModel.CreateLogicalGroups = _EntityGroupsManager.CreateLogicalGroups;


            _TablesToReplace = new Dictionary<ObjectName, ObjectName>();

            #endregion

            // Init must follow the allocations above because it fills the name maps and
            // relationship dictionaries.
            Init();
        }

        /// <summary>
        /// Names are derived for all tables and views first, because FindPrimaryRelationships reads
        /// them through GetEntityName and GetFieldName. Relationships come only from tables.
        /// Grafting must come last because it copies the finished relationship lists. Virtual views
        /// get no processing requests here.
        /// </summary>
        private void Init()
        {

            foreach (OracleTable t in _UserTables)
            {
                PrepareTableAndColumnsProcessingRequests(t);
            }

            foreach (OracleView v in _UserViews)
            {
                PrepareTableAndColumnsProcessingRequests(v);
            }

            foreach (OracleTable t in _UserTables)
            {
                FindPrimaryRelationships(t);
            }

          
            
            GraftRelationshipsOntoViews();
        }
        /// <summary>
        /// For each view that virtualizes a table, copies the table's PrimaryKey list onto the
        /// view. It also copies the InPrimaryKey flag onto every view column whose name matches a
        /// table column. Pairs where either side is missing from metaTables are skipped. This runs
        /// after all TableViews exist, so it overwrites the key a virtual view computed from its
        /// own columns.
        /// </summary>
        private void TransferTableViewKeys(List<TableView> metaTables)
        {
            if (_DBObjectSelectionModifier != null && _DBObjectSelectionModifier.VirtualizedTableMap != null)
            {
                SortedList<ViewInfo, ObjectName> sortedList = _DBObjectSelectionModifier.VirtualizedTableMap;


                foreach (KeyValuePair<ViewInfo, ObjectName> kvp in sortedList)
                {
                    // The key is the view doing the virtualizing; the value is the table it
                    // virtualizes.
                    ViewInfo vInfo = kvp.Key;
                    string targetTableName = kvp.Value.SchemaObject;
                    string targetTableSchema = kvp.Value.Schema;

                    string newTableName = vInfo.Name.SchemaObject;
                    string newTableSchema = vInfo.Name.Schema;


                    TableView smoTable = FindTableView(metaTables, targetTableSchema, targetTableName);
                    TableView smoNewTable = FindTableView(metaTables, newTableSchema, newTableName);


                    if (smoTable != null && smoNewTable != null)
                    {
                        smoNewTable.PrimaryKey = smoTable.PrimaryKey;

                        for (int i = 0; i < smoNewTable.Columns.Count; i++)
                        {
                            DataColumn mColumn = smoNewTable.Columns[i];

                            // A view column with no same-named table column keeps its own flag.
                            DataColumn smoTableColumn = smoTable.FindColumn(mColumn.Name);

                            if (smoTableColumn != null)
                            {
                                mColumn.InPrimaryKey = smoTableColumn.InPrimaryKey;
                            }
                        }
                    }

                }
            }


        }

        /// <summary>
        /// Linear search using a case-sensitive ordinal comparison of name and schema; returns the
        /// first match, or null. FindSMOTable, by contrast, ignores case.
        /// </summary>
        private static TableView FindTableView(List<TableView> tableViews, string schema, string name)
        {
            TableView tableView = null;

            for (int i = 0; i < tableViews.Count; i++)
            {
                TableView tv = tableViews[i];

                if (tv.Name.Equals(name, StringComparison.Ordinal) && tv.Schema.Equals(schema, StringComparison.Ordinal))
                {
                    tableView = tv;
                    break;
                }
            }

            return tableView;
        }


        /// <summary>
        /// Runs only when the selection group lists virtualized tables. Changes are gathered in
        /// separate lists and dictionaries because SwapTableViewInRelationShips enumerates the
        /// relationship dictionaries' keys, and changing a dictionary during that enumeration
        /// throws. Removals are applied before additions, so a new entry does not collide with a
        /// key being removed. A new key that still exists afterward makes Add throw.
        /// </summary>
        private void GraftRelationshipsOntoViews()
        {
            if (_DBObjectSelectionModifier != null)
            {
                SortedList<ViewInfo, ObjectName> sortedList = _DBObjectSelectionModifier.VirtualizedTableMap;
                if (sortedList != null && sortedList.Count > 0)
                {
                    Dictionary<string, List<DBRelationship>> newParentRelationships = new Dictionary<string, List<DBRelationship>>();


                    Dictionary<string, List<DBRelationship>> newChildRelationships = new Dictionary<string, List<DBRelationship>>();



                    List<string> parentKeysToRemove = new List<string>();

                    List<string> childKeysToRemove = new List<string>();

                    foreach (KeyValuePair<ViewInfo, ObjectName> kvp in sortedList)
                    {
                        ViewInfo vInfo = kvp.Key;
                        string targetTableName = kvp.Value.SchemaObject;
                        string targetTableSchema = kvp.Value.Schema;

                        string newTableName = vInfo.Name.SchemaObject;
                        string newTableSchema = vInfo.Name.Schema;

                        // The locals come from differently named ViewInfo properties.
                        // ReplaceVirtualizedTable decides whether the table goes into
                        // _TablesToReplace. VirtualizeForeignKeys, passed third among the flags,
                        // decides whether relationships are cloned for the view.
                        bool virtualizeForeignKeys = vInfo.ReplaceVirtualizedTable;
                        bool removePreviousRelationship = vInfo.RemovedRelationshipsFromVirtualizedTable;
                        bool restoreVirtualizedForeignKeys = vInfo.VirtualizeForeignKeys;
                        bool restoreVirtualizedPrimaryKey = vInfo.VirtualizePrimaryKey;

                        SwapTableViewInRelationShips(targetTableName, targetTableSchema, newTableName, newTableSchema, removePreviousRelationship, restoreVirtualizedPrimaryKey,
                                                     restoreVirtualizedForeignKeys, virtualizeForeignKeys, newParentRelationships, newChildRelationships, parentKeysToRemove, childKeysToRemove);

                        if (virtualizeForeignKeys)
                        {
                            // Dictionary.Add throws if two views virtualize the same table.
                            _TablesToReplace.Add(kvp.Value, vInfo.Name);
                        }
                    }

                    // Applied after every entry has been processed; a key listed twice is harmless
                    // because Remove on a missing key just returns false.
                    foreach (string k in parentKeysToRemove)
                    {
                        _ParentRelationships.Remove(k);
                    }

                    foreach (string k in childKeysToRemove)
                    {
                        _ChildRelationships.Remove(k);
                    }

                    foreach (KeyValuePair<string, List<DBRelationship>> kvp in newParentRelationships)
                    {
                        _ParentRelationships.Add(kvp.Key, kvp.Value);
                    }
                    foreach (KeyValuePair<string, List<DBRelationship>> kvp in newChildRelationships)
                    {
                        _ChildRelationships.Add(kvp.Key, kvp.Value);
                    }
                }
            }


        }

        /// <summary>
        /// Clones an existing relationship with a new entity name
        /// </summary>
        private void SwapTableViewInRelationShips(string targetTableName, string targetTableSchema, string newTableName, string newTableSchema,
                                                  bool removePreviousRelationship,
                                                  bool virtualizePrimaryKey, bool virtualizeForeignKeys, bool removeVirtualizedTable,
                                                  Dictionary<string, List<DBRelationship>> newParentRelationships,
                                                  Dictionary<string, List<DBRelationship>> newChildRelationships,
                                                  List<string> parentKeysToRemove,
                                                  List<string> childKeysToRemove)

        {

            // Full names key the dictionaries, while entity names are what the clones are renamed
            // between. For HR.ORDERS virtualized by HR.ORDERS_V with no derived names, the keys
            // are "HR.ORDERS" and "HR.ORDERS_V" and the entity names are "ORDERS" and "ORDERS_V".
            string fullTargetTableName = GetFullTableName(targetTableName, targetTableSchema);
            string fullNewTableName = GetFullTableName(newTableName, newTableSchema);
            string targetTableEntityName = GetEntityName(targetTableSchema, targetTableName);
            string newTableEntityName = GetEntityName(newTableSchema, newTableName);

            // Scans the keys with an ordinal comparison, so at most one key matches. The cloned
            // list is stored under the view's full name, and the table's own entry is only
            // scheduled for removal, not removed here.
            foreach (string key in _ParentRelationships.Keys)
            {
                if (key.Equals(fullTargetTableName, StringComparison.Ordinal))
                {
                    if (virtualizeForeignKeys)
                    {
                        //Get a clone of the list that has the dbrelationship clones with an entityName unique to the DatabaseObjectSelectionGroup that defined the virtualized table (than replaced the source table)
                        newParentRelationships.Add(fullNewTableName, SwapTableViewInRelationShips(_ParentRelationships[key], targetTableEntityName, newTableEntityName));
                    }

                    if (removePreviousRelationship)
                    {
                        parentKeysToRemove.Add(key);
                    }
                }
            }

            foreach (string key in _ChildRelationships.Keys)
            {
                if (key.Equals(fullTargetTableName, StringComparison.Ordinal))
                {
                    if (virtualizeForeignKeys)
                    {
                        //Get a clone of the list that has the dbrelationship clones with an entityName unique to the DatabaseObjectSelectionGroup that defined the virtualized table (than replaced the source table)
                        newChildRelationships.Add(fullNewTableName, SwapTableViewInRelationShips(_ChildRelationships[key], targetTableEntityName, newTableEntityName));
                    }

                    if (removePreviousRelationship)
                    {
                        childKeysToRemove.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each relationship through DBRelationship's copy constructor and renames
        /// EntityName where it equals the target's, using an ordinal comparison. Relationships
        /// naming other entities are copied unchanged, and TableName and TableSchema are left as
        /// they are.
        /// </summary>
        private List<DBRelationship> SwapTableViewInRelationShips(List<DBRelationship> list, string targetEntityName, string newEntityName)
        {
            List<DBRelationship> newList = new List<DBRelationship>(list.Count);

            foreach (DBRelationship rs in list)
            {
                DBRelationship newRs = new DBRelationship(rs, null);

                if (newRs.EntityName.Equals(targetEntityName, StringComparison.Ordinal))
                {
                    newRs.EntityName = newEntityName;
                }

                newList.Add(newRs);
            }

            return newList;


        }

        /// <summary>
        /// Derives and stores processing requests and names for one table or view and for each of
        /// its columns, keyed by "schema.table" and "schema.table.column". A second object with the
        /// same full name makes Dictionary.Add throw. Names are stored only when the requests yield
        /// one, leaving the fallbacks in GetEntityName and GetFieldName for the rest.
        /// </summary>
        private void PrepareTableAndColumnsProcessingRequests(OracleTableViewBase t)
        {
            string name = t.SchemaObject;


            string schema = t.Schema;


            string fullQName = GetFullTableName(name, schema);

            //Get processing requests for the table like to derive the entity name

            List<ProcessingRequest> uprs = DeriveProcessingRequests(t);

            if (uprs != null)
            {
                _TableProcessingRequestMap.Add(fullQName, uprs);
            }

            string entityName = uprs.DeriveEntityName();

            if (entityName != null)
            {
                _TableNameToEntityName.Add(fullQName, entityName);
            }

            foreach (OracleColumn c in t.Columns)
            {
                string qCName = GetFullColumnName(schema, name, c.ColumnName);

                //Get the processing Requests for column like to derive the fieldName

                List<ProcessingRequest> cprs = DeriveProcessingRequests(c, t);

                if (cprs != null)
                {
                    _ColumnProcessingRequestMap.Add(qCName, cprs);
                }

                string fieldName = cprs.DeriveFieldName();

                if (fieldName != null)
                {
                    _ColumnNameToFieldName.Add(qCName, fieldName);
                }

            }

        }

        /// <summary>
        /// Returns an empty list rather than null when there is no property manager, so name
        /// derivation still runs and yields no names.
        /// </summary>
        private List<ProcessingRequest> DeriveProcessingRequests(OracleTableViewBase t)
        {
            List<ProcessingRequest> prs;

            if (_PropertyManager == null)
            {
                prs = new List<ProcessingRequest>(0);
            }
            else
            {
                prs = _DBEngine.DBProvider.DeriveProcessingRequests(t, ProcessingRequest.Targets.ByTable, _PropertyManager);
            }
            return prs;
        }

        private List<ProcessingRequest> DeriveProcessingRequests(OracleColumn c, OracleTableViewBase t)
        {
            List<ProcessingRequest> prs;

            if (_PropertyManager == null)
            {
                prs = new List<ProcessingRequest>(0);
            }
            else
            {
                prs = _DBEngine.DBProvider.DeriveProcessingRequests(c, t, ProcessingRequest.Targets.ByField, _PropertyManager);
            }

            return prs;
        }

        /// <summary>
        /// Applies ResolveMissingDataType to each collected item. The generic signature lets lists
        /// of DBParameter or of any other DataColumn subtype be passed directly.
        /// </summary>
        private void ResolveMissingDataTypes<T>(List<T> ColumnsWithUnresolvedDataTypes) where T : DataColumn
        {
            foreach (T c in ColumnsWithUnresolvedDataTypes)
            {
                DataColumn dc = c;
                ResolveMissingDataType(dc);
            }
        }

        /// <summary>
        /// A column whose type the provider left unresolved falls back to DEFAULT_DATATYPE.
        /// </summary>
        private void ResolveMissingDataType(DataColumn column)
        {
            if (string.IsNullOrEmpty(column.DataType))
            {
                column.DataType = DEFAULT_DATATYPE;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing was stored for the table, which is always
        /// the case for virtual views; callers assign the result as it is.
        /// </summary>
        private List<ProcessingRequest> GetTableProcessingRequest(string tableSchema, string tableName)
        {
            string fullTableName = GetFullTableName(tableName, tableSchema);

            if (_TableProcessingRequestMap.ContainsKey(fullTableName))
            {
                return _TableProcessingRequestMap[fullTableName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup per column. Returns null when absent, which CreateMetaDataTableView checks
        /// before enriching the column.
        /// </summary>
        private List<ProcessingRequest> GetColumnProcessingRequest(string tableSchema, string tableName, string column)
        {
            string fullColumnName = GetFullColumnName(tableSchema, tableName, column);

            if (_ColumnProcessingRequestMap.ContainsKey(fullColumnName))
            {
                return _ColumnProcessingRequestMap[fullColumnName];
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Takes schema first, the reverse of GetFullTableName. Without a derived name, the bare
        /// table name is the entity name, so HR.ORDERS gives "ORDERS".
        /// </summary>
        private string GetEntityName(string schema, string tableName)
        {
            string fullname = GetFullTableName(tableName, schema);

            if (_TableNameToEntityName.ContainsKey(fullname))
            {
                return _TableNameToEntityName[fullname];
            }

            return tableName;
        }
        /// <summary>
        /// Falls back to a safe identifier built from the column name when no field name was
        /// derived for it.
        /// </summary>
        private string GetFieldName(string schema, string tableName, string columnName)
        {
            string fullname = GetFullColumnName(schema, tableName, columnName);

            if (_ColumnNameToFieldName.ContainsKey(fullname))
            {
                return _ColumnNameToFieldName[fullname];
            }

            return CLRNamingManager.GetSafeIdentifier(columnName);
        }

        /// <summary>
        /// Records each foreign key whose referenced table is among the user tables; keys to tables
        /// outside that list are ignored. The referencing table gets a ManyToOne relationship to
        /// the parent under its own full name. The parent gets a OneToMany relationship back under
        /// its full name. Both carry the key's name and id.
        /// </summary>
        private void FindPrimaryRelationships(OracleTable table)
        {




            foreach (OracleForeignKey fk in table.ForeignKeys)
            {
                string parentKey = fk.ReferencedKey;
                string parentName = fk.ReferencedTable;
                string parentSchema = fk.ReferencedTableSchema;

                OracleTable parentTable = FindSMOTable(parentName, parentSchema);

                if (parentTable != null)
                {

                    string smoParentFullName = GetFullTableName(parentName, parentSchema);
                    string smoTableFullName = GetFullTableName(table.SchemaObject, table.Schema);

                    if (!_ParentRelationships.ContainsKey(smoTableFullName))
                    {
                        _ParentRelationships.Add(smoTableFullName, new List<DBRelationship>(5));
                    }

                    if (!_ChildRelationships.ContainsKey(smoParentFullName))
                    {
                        _ChildRelationships.Add(smoParentFullName, new List<DBRelationship>(5));
                    }

                    DBRelationship parentRs = new DBRelationship(fk.Name, fk.ID.ToString(), parentName, parentSchema, TableRelationshipTypes.ManyToOne,
                                                                 GetEntityName(parentSchema, parentName));

                    DBRelationship childRs = new DBRelationship(fk.Name, fk.ID.ToString(), table.SchemaObject, table.Schema, TableRelationshipTypes.OneToMany,
                                                                GetEntityName(table.Schema, table.SchemaObject));;

                    // Each key column yields a pair on both sides, with parent and child swapped.
                    // For ORDERS.CUSTOMER_ID referencing CUSTOMERS.ID, the child relationship
                    // pairs (ID, CUSTOMER_ID) and the parent relationship pairs (CUSTOMER_ID, ID),
                    // with the field names in the same order.
                    foreach (OracleForeignKeyColumn column in fk.Columns)
                    {

                        //databaseobject names
                        string parentRefColumnFieldName = GetFieldName(parentTable.Schema, parentTable.SchemaObject, column.ReferencedColumn);
                        string childRefColumnFieldName = GetFieldName(table.Schema, table.SchemaObject, column.Name);

                        childRs.IncludedColumns.Add(new ColumnPair(column.ReferencedColumn, column.Name, parentRefColumnFieldName, childRefColumnFieldName));

                        parentRs.IncludedColumns.Add(new ColumnPair(column.Name, column.ReferencedColumn, childRefColumnFieldName, parentRefColumnFieldName));

                    }

                    _ParentRelationships[smoTableFullName].Add(parentRs);

                    _ChildRelationships[smoParentFullName].Add(childRs);
                }
            }
        }

      
        /// <summary>
        /// Case-insensitive match on name and schema; returns the first table found, or null.
        /// </summary>
        private OracleTable FindSMOTable(string name, string schema)
        {

            return _UserTables.Find(t => (t.SchemaObject.Equals(name, StringComparison.OrdinalIgnoreCase) &&
                                          (t.Schema.Equals(schema,
                                                                         StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Joins the three parts with dots, so ("HR", "ORDERS", "ID") gives "HR.ORDERS.ID"; the
        /// shared builder is cleared before returning.
        /// </summary>
        private string GetFullColumnName(string schema, string tableName, string columnName)
        {
            string fullName = _FullNameBuilder.Append(schema).Append('.').Append(tableName).Append('.').Append(columnName).ToString();
            _FullNameBuilder.Length = 0;
            return fullName;
        }

        /// <summary>
        /// Splits an attribute value on '|' and '&amp;', trimming each name and dropping empty
        /// ones, and lists the separators in the order they appear. For "A | B &amp; C", the names
        /// are A, B and C and the combiners are '|' and '&amp;'. With a single name, combiners is
        /// null.
        /// </summary>
        private List<string> GetColumnNamesFromProcessingRequests(Attribute atr, out List<char> combiners)
        {
            List<string> list = new List<string>();

            string cNames = atr.Value;

            string[] sarr = cNames.Split(new char[] { '|', '&' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < sarr.Length; i++)
            {
                string str = sarr[i];
                str = str.Trim();

                if (str.Length > 0)
                {
                    list.Add(str);
                }
            }

            if (list.Count > 1)
            {
                combiners = new List<char>(4);

                for (int i = 0; i < cNames.Length; i++)
                {
                    char c = cNames[i];

                    if (c == '|' || c == '&')
                    {
                        combiners.Add(c);
                    }


                }
            }
            else
            {
                combiners = null;
            }

            return list;
        }

        /// <summary>
        /// Builds a StoredProcedure for each user procedure that the selection group lists;
        /// procedures without a matching StoredProcedureInfo are skipped. Each procedure is
        /// attached to the entity of its container table, or to the default database functions
        /// entity when the container is unset or has no entity. The builder sb is reused across
        /// procedures for their query ids.
        /// </summary>
        private void CreateCustomSPs(List<TableView> metaTables)
        {
            if (_DBObjectSelectionModifier != null && _DBObjectSelectionModifier.StoredProcedures != null)
            {
                StringBuilder sb = new StringBuilder(50);

                foreach (OracleStoredProcedure sp in _UserStoredProcedures)
                {
					/*We need to use the Schema object because:
					a.	We need to know if the SP is actually requested (Although if we find it; it's probably in the list)
					b.	If the spSchemaInfo is not null, the information within it is well controlled by the database objects selection tool.
					c.	If the spSchemaInfo is null, we need to use the SchemaObject queries, not the SMO Objects, there just doesn't exit enough information
						in that object. We really need the stored procedure information to decide on how to recompile the procedure and if procedure produces
						a result set, we need to know what the result set types are. All these things along with the parameter types and SP's paging paramters
						are only available with the SchemaObject queries.
				*/
                    StoredProcedureInfo spSchemaInfo = (StoredProcedureInfo)SchemaObjectInfo.Find(_DBObjectSelectionModifier.StoredProcedures.Items, sp.SchemaObject, sp.Schema);

                    bool spIsWanted = true;

                    if (spSchemaInfo != null)
                    {
                        //SMO SP := sp
						//StoredProcedureInfo(schema object info) := spSchemaInfo


                        DataCentricOperationTypes statementType = GetDBStatementType(spSchemaInfo);


                        List<TableView> returnTypes;

                        if (spSchemaInfo.ResultSetTypes != null && spSchemaInfo.ResultSetTypes.Count > 0)
                        {

                            returnTypes = new List<TableView>(spSchemaInfo.ResultSetTypes.Count);

                            foreach (ObjectName typeName in spSchemaInfo.ResultSetTypes)
                            {

                                TableView t = FindTableView(metaTables, typeName.Schema, typeName.SchemaObject);

                                if (t != null)
                                {
                                    returnTypes.Add(t);
                                }
                                else
                                {
                                    // A missing result set table still lets the procedure be
                                    // built, but spIsWanted then keeps it from being added to its
                                    // entity.
                                    ActivityMessages.AddMessage(ActivityMessageTypes.Error, "A Table, View or VirtualView required for the resultset was not found", 0, "TableView not in the selection", spSchemaInfo.Name.ToString());
                                    spIsWanted = false;
                                }

                            }

                        }
                        else
                        {
                            returnTypes = null;

                        }


                        Entity ownerEntity = null;
                        ObjectName containerName = spSchemaInfo.Container;
                        string ownerEntityName = null;

                        if (containerName != null)
                        {
                            //Figure out the entity name
                            ownerEntityName = GetEntityName(containerName.Schema, containerName.SchemaObject);

                            if (!string.IsNullOrEmpty(ownerEntityName))
                            {
                                ownerEntity = GetEntity(ownerEntityName);

                            }
                        }
                        else
                        {
                            ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "Call to SP created on the default Db functions entity", 0, "SP Container not set", spSchemaInfo.Name.ToString());

                        }

                        // Covers both an unset container and a container with no entity; the
                        // default entity is created on first use.
                        if (ownerEntity == null)
                        {
                            TableView defaultEntity = GetDefaultDBFunctionsEntity();

                            ownerEntityName = GetEntityName(defaultEntity.Schema, defaultEntity.Name);

                            if (!string.IsNullOrEmpty(ownerEntityName))
                            {
                                ownerEntity = GetEntity(ownerEntityName);
                            }

                        }

                        ObjectName udSpName = new ObjectName(null, null, sp.Schema, sp.SchemaObject, null, "StoredProcedure");

                        //Convert smo parameters to meta data equivalents 
                        List<DBParameter> pars = ConvertSmoParametersToMetaDataParameters(sp.Parameters, sp.Schema);




						//Assign the Parameter data types as the Common DB Type.
                        ReAssignDataTypesAsCommon (pars);


                        StoredProcedure metaSp;


                        if (returnTypes != null && returnTypes.Count > 0)
                        {
                            // The first result type, after renaming, supplies the primary return
                            // name; the caching flag comes from the first result type. All result
                            // types are listed, after renaming, in ReturnedEntityNames.
                            List<ObjectName> resultSetNames = ProcessResultSetNames(returnTypes);
                            // The renamed first name is looked up among metaTables; when it is not
                            // there, the original first type is used.
                            TableView primaryReturnType = FindTableView(metaTables, resultSetNames[0].Schema, resultSetNames[0].SchemaObject) ?? returnTypes[0];
                            metaSp = new StoredProcedure(udSpName.ToString(), null, statementType, null, primaryReturnType.TwoPartName.ToString(), returnTypes[0].EnableCaching, spSchemaInfo.ExecutionType);
                            metaSp.ReturnedEntityNames = resultSetNames;
                        }
                        else
                        {
                            metaSp = new StoredProcedure(udSpName.ToString(), null, statementType, null, null, false, spSchemaInfo.ExecutionType);
                        }

                        metaSp.InputParameters = pars;
                        metaSp.FunctionName = spSchemaInfo.FunctionName;
                        metaSp.ExecutionType = spSchemaInfo.ExecutionType;
                        metaSp.StatementClassification = spSchemaInfo.StatementClassification;
                        // Must follow the owner lookup because the id embeds the owner's name.
                        metaSp.RootQueryId = DeriveRootQueryId(sb, metaSp, ownerEntity);
                        metaSp.ProcedureStorageType = ProcedureStorageTypes.InDb;

                        if (string.IsNullOrEmpty(metaSp.FunctionName))
                        {
                            ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "The Custom Stored Procedure was not assigned a FunctionName. The generated name is likely to be misleading.", 0, "FunctionName property was not set", spSchemaInfo.Name.ToString());
                        }

                        if (metaSp.ExecutionType == CommandExecutionTypes.Unknown)
                        {
                            ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "The Custom Stored Procedure was not assigned an ExecutionType. This may lead to runtime errors.", 0, "ExecutionType property was not set", spSchemaInfo.Name.ToString());
                        }

                        SetSystemReturnType(spSchemaInfo, metaSp);




                        // A procedure is added only when it has an owner and every result set type
                        // was found.
                        if (ownerEntity != null)
                        {
                            if (spIsWanted)
                            {
                                ownerEntity.StoredProcedures.Add(metaSp);
                            }
                        }


                    }

                }
            }
        }

        /// <summary>
        /// Turns each returned TableView into a name and swaps in the replacing view for any table
        /// in _TablesToReplace. A procedure returning HR.ORDERS that was virtualized by HR.ORDERS_V
        /// therefore reports HR.ORDERS_V. Other names pass through unchanged, and the order is
        /// kept.
        /// </summary>
        private List<ObjectName> ProcessResultSetNames(List<TableView> returnedViews)
        {

            List<ObjectName> returnedNames = returnedViews.ConvertAll(tv => new ObjectName(null, null, tv.Schema, tv.Name, null, null));


            for (int i = 0; i < returnedNames.Count; i++)
            {
                ObjectName retName = returnedNames[i];

                foreach (KeyValuePair<ObjectName, ObjectName> kvp in _TablesToReplace)
                {
                    ObjectName targetTable = kvp.Key;

                    ObjectName newTable = kvp.Value;

                    if (retName.SchemaObject.Equals(targetTable.SchemaObject) && retName.Schema.Equals(targetTable.Schema, StringComparison.Ordinal))
                    {
                        returnedNames[i] = newTable;
                    }

                }
            }


            return returnedNames;

        }

        /// <summary>
        /// Builds "SP.&lt;entity&gt;.&lt;procedure name&gt;"; for an entity named Orders and a
        /// procedure named GET_ORDERS, the result is "SP.Orders.GET_ORDERS". A null entity appends
        /// nothing, giving "SP..GET_ORDERS". The caller's builder is cleared for reuse.
        /// </summary>
        private static string DeriveRootQueryId(StringBuilder textBuilder, StoredProcedure metaSp, Entity containerEntity)
        {
            string entityName = containerEntity == null ? null : containerEntity.Name;

            string rootQueryId = textBuilder.Append("SP").Append('.').Append(entityName).Append('.').Append(metaSp.Name).ToString();
            textBuilder.Length = 0;
            return rootQueryId;
        }

        /// <summary>
        /// An XmlReader execution with no return type given defaults to System.Xml.XmlReader;
        /// otherwise both values are copied unchanged from the schema info.
        /// </summary>
        private static void SetSystemReturnType(StoredProcedureInfo objSP, StoredProcedure metaSp)
        {
            if (objSP.ExecutionType == CommandExecutionTypes.ExecuteXmlReader && string.IsNullOrEmpty(objSP.SystemReturnTypeFullName))
            {
                metaSp.SystemReturnTypeFullName = "System.Xml.XmlReader";
                metaSp.UsesSystemReturnType = true;
            }
            else
            {
                metaSp.SystemReturnTypeFullName = objSP.SystemReturnTypeFullName;
                metaSp.UsesSystemReturnType = objSP.UsesSystemReturnType;
            }
        }

        private static DataCentricOperationTypes GetDBStatementType(StoredProcedureInfo objSP)
        {
            DataCentricOperationTypes statementType;



            // Any execution type not listed, including Unknown, is treated as a select; paging
            // chooses between CustomPagedSelect and CustomSelect.
            switch (objSP.ExecutionType)
            {
                case CommandExecutionTypes.ExecuteNonQuery:
                    statementType = DataCentricOperationTypes.CustomNonQuery;
                    break;
                case CommandExecutionTypes.ExecuteScalar:
                    statementType = DataCentricOperationTypes.CustomNonQueryWithRowCount;
                    break;
                case CommandExecutionTypes.ExecuteXmlReader:
                    statementType = DataCentricOperationTypes.CustomNonQueryWithRowsAffected;
                    break;
                default:
                    // IsPagedQuery is consulted only for execution types without a case of their
                    // own.
                    statementType = objSP.IsPagedQuery ? DataCentricOperationTypes.ResolvedTertiaryQueryPaged : DataCentricOperationTypes.CustomQuery;
                    break;
            }
            return statementType;
        }

        /// <summary>
        /// Converts each procedure parameter into a DBParameter whose column name comes from
        /// ConvertToColumnName applied to the parameter name and the provider prefix. Only a
        /// Direction of OUT sets the output flag. The provider assigns each type, using TypeName
        /// when set and DataType otherwise, and collects those it cannot resolve so they get
        /// DEFAULT_DATATYPE after the loop. Parameter order is kept.
        /// </summary>
        private List<DBParameter> ConvertSmoParametersToMetaDataParameters(List<OracleProcedureParameter> sps, string schema)
        {
            List<DBParameter> unResolvedDataTypes = new List<DBParameter>();

            List<DBParameter> resolvedParameterList = new List<DBParameter>(sps.Count);
            string parameterIdentifierPrefix = ParameterPrefix;

            foreach (OracleProcedureParameter sqlParam in sps)
            {

                string columnName = DBParameter.ConvertToColumnName(sqlParam.ParameterName, parameterIdentifierPrefix);

                DBParameter metaParameter = new DBParameter(columnName, sqlParam.TypeName, -1, sqlParam.ParameterName, sqlParam.Direction == OracleParameterDirection.OUT, false, false, false, false, columnName, false, "", false, SimpleSearchabilityTypes.None, schema, null, null, null, null, parameterIdentifierPrefix, false);

                _DBEngine.DBProvider.AssignDataType(unResolvedDataTypes, metaParameter, string.IsNullOrEmpty(sqlParam.TypeName) ? sqlParam.DataType : sqlParam.TypeName, sqlParam.DataType, sqlParam.DataLength, sqlParam.Schema);


                resolvedParameterList.Add(metaParameter);
            }

            ResolveMissingDataTypes(unResolvedDataTypes);

            return resolvedParameterList;
        }

        /// <summary>
        /// Builds TableViews for tables, then views, then virtual views, adding each to its entity
        /// and to the returned list and mapping column types to common types. The later stages need
        /// all TableViews to exist. The method ends by releasing the construction-time state, so it
        /// may run only once; CreateEntityModel enforces this with _IsPopulated.
        /// </summary>
        private List<TableView> CreateMetaDataTables()
        {
            List<TableView> metaTables = new List<TableView>();


            if (_UserTables != null)
            {
                foreach (OracleTable t in _UserTables)
                {
                    Entity entity;
                    TableView mT = CreateMetaDataTableView(t, TableViewTypes.DBTable, out entity);
                    mT.Type = TableViewTypes.DBTable;
                    ReAssignDataTypesAsCommon(mT.Columns);
                    entity.Tables.Add(mT);
                    metaTables.Add(mT);
                }
            }

            if (_UserViews != null)
            {
                foreach (OracleView v in _UserViews)
                {
                    Entity entity;
                    TableView mV = CreateMetaDataTableView(v, TableViewTypes.DBView, out entity);
                    mV.Type = TableViewTypes.DBView;
                    ReAssignDataTypesAsCommon(mV.Columns);
                    entity.Tables.Add(mV);
                    metaTables.Add(mV);
                }
            }

            if (_VirtualViews != null)
            {
                foreach (DataView<DataColumn> v in _VirtualViews)
                {
                    Entity entity;
                    TableView mV = CreateMetaDataTableView(v, out entity);
                    mV.Type = TableViewTypes.VirtualView;
                    ReAssignDataTypesAsCommon(mV.Columns);
                    entity.Tables.Add(mV);
                    metaTables.Add(mV);
                }
            }



            //STage 1 - Transfer the primaKeys created and storted on the virtual view, to their equivalents on the dataView extended manual query
            TransferTableViewKeys(metaTables);


            //Stage 2 - Create custom stored procedures - they get as much help(from the designer) as possible to take full responsibility 
            //for setting the compute return type and system and user return types. when not resolved, they will be dealt with at load of the assembly
            CreateCustomSPs(metaTables);

            //STage 3 - want to carry out these operations before assigning relationships

            //Replace Virtualized Tables, recreate Parent and Child relationships
            ReplaceOutgoingTablesInRelationships(metaTables);

            //Remove the virtualized table from all of its entities, and the metatables list.
            RemoveReplacedTablesAndEntities(metaTables);

            _EntityGroupsManager.EnsureTableGroupMaxCapacity();

            // After this the name maps and relationship dictionaries are null, so no method that
            // reads them may be called again.
            DeReferenceMetadataCreationObjects();

            return metaTables;
        }

        /// <summary>
        /// Removes each replaced table's entity from the model and every TableView with the same
        /// schema and name from metaTables. The loop runs backwards so that RemoveAt does not skip
        /// the element after a removed one.
        /// </summary>
        private void RemoveReplacedTablesAndEntities(List<TableView> metaTables)
        {
            foreach (KeyValuePair<ObjectName, ObjectName> kvp in _TablesToReplace)
            {
                ObjectName smoTable = kvp.Key;

                string entityName = GetEntityName(smoTable.Schema, smoTable.SchemaObject);

                Entity entity = GetEntity(entityName);

                EntityModel.Entities.Remove(entity);

                //remove from the all tables list
                for (int i = metaTables.Count - 1; i >= 0; i--)
                {
                    TableView tv = metaTables[i];
                    if (tv.Name.Equals(smoTable.SchemaObject, StringComparison.Ordinal) && tv.Schema.Equals(smoTable.Schema, StringComparison.Ordinal))
                    {

                        metaTables.RemoveAt(i);

                    }
                }
            }
        }

        /// <summary>
        /// Rewrites, in place, each relationship on every TableView that refers to a replaced
        /// table: TableName and TableSchema move to the view, and EntityName moves to the view's
        /// entity. The TableViews share their lists and DBRelationship objects with the
        /// relationship dictionaries, so those entries change too. Name and entity are checked
        /// separately, so a relationship matching only one of them is still partly updated.
        /// </summary>
        private void ReplaceOutgoingTablesInRelationships(List<TableView> metaTables)
        {
            foreach (KeyValuePair<ObjectName, ObjectName> kvp in _TablesToReplace)
            {
                ObjectName oldTable = kvp.Key;

                ObjectName newTable = kvp.Value;

                string oldentityName = GetEntityName(oldTable.Schema, oldTable.SchemaObject);

                string newentityName = GetEntityName(newTable.Schema, newTable.SchemaObject);

                foreach (TableView table in metaTables)
                {
                    if (table.ParentRelationships != null)
                    {
                        foreach (DBRelationship rs in table.ParentRelationships)
                        {
                            if (rs.TableName.Equals(oldTable.SchemaObject, StringComparison.Ordinal) && rs.TableSchema.Equals(oldTable.Schema, StringComparison.Ordinal))
                            {
                                rs.TableName = newTable.SchemaObject;
                                rs.TableSchema = newTable.Schema;
                            }

                            if (rs.EntityName.Equals(oldentityName, StringComparison.Ordinal))
                            {
                                rs.EntityName = newentityName;
                            }

                        }
                    }
                    if (table.ChildRelationships != null)
                    {
                        foreach (DBRelationship rs in table.ChildRelationships)
                        {
                            if (rs.TableName.Equals(oldTable.SchemaObject, StringComparison.Ordinal) && rs.TableSchema.Equals(oldTable.Schema, StringComparison.Ordinal))
                            {
                                rs.TableName = newTable.SchemaObject;
                                rs.TableSchema = newTable.Schema;
                            }

                            if (rs.EntityName.Equals(oldentityName, StringComparison.Ordinal))
                            {
                                rs.EntityName = newentityName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty virtual view with the given name and schema, attaches it to its entity
        /// and returns it. Both arguments must be non-empty. The view is not added to metaTables.
        /// </summary>
        private TableView CreateDefaultNamedEntity(string name, string schema)
        {
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(name);
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(schema);

            DataView<DataColumn> v = new DataView<DataColumn>(name, schema);

            Entity entity;

            TableView mV = CreateMetaDataTableView(v, out entity);

            mV.Type = TableViewTypes.VirtualView;

            entity.Tables.Add(mV);

            return mV;

        }

        /// <summary>
        /// Looks up the default functions table in the model under TEXT_DBO and creates it on the
        /// first miss, so later procedures reuse the same table.
        /// </summary>
        private TableView GetDefaultDBFunctionsEntity()
        {
            TableView e = EntityModel.FindTable(NAME_DEFAULT_DBFUNCTIONS, TEXT_DBO);

            if (e == null)
            {
                e = CreateDefaultNamedEntity(NAME_DEFAULT_DBFUNCTIONS, TEXT_DBO);
            }

            return e;
        }

        /// <summary>
        /// Builds a TableView for a database table or view. The provider derives the columns,
        /// unresolved types get DEFAULT_DATATYPE, and then the group name, searchability, primary
        /// key, relationships and processing requests are applied. Update, insert and delete left
        /// unset default to disabled for views and enabled for tables. Each column then inherits
        /// the table's setting unless it has its own, and the table is opened again for insert or
        /// update if any column allows it.
        /// </summary>
        private TableView CreateMetaDataTableView(OracleTableViewBase t, TableViewTypes type, out Entity entity)
        {
            TableView metaTable = null;

            //Figure out the entity name
            string ownerEntityName = GetEntityName(t.Schema, t.SchemaObject);

            entity = GetEntity(ownerEntityName);

            List<DataColumn> columnsWithUnresolvedDataTypes;

            // The provider reports the columns whose type it could not map; they are defaulted
            // here, before the caller's common type mapping.
            DataView<DataColumn> tv = _DBEngine.DBProvider.DeriveMetaData(t, out columnsWithUnresolvedDataTypes);

            ResolveMissingDataTypes(columnsWithUnresolvedDataTypes);

            metaTable = new TableView(tv);



            _EntityGroupsManager.AssignGroupName(metaTable, entity);

            SetSimpleSearchabilityValue(metaTable);

            metaTable.ParentEntityName = ownerEntityName;

            // For database objects the key comes from the provider, unlike virtual views, whose
            // key comes from column flags.
            metaTable.PrimaryKey = _DBEngine.DBProvider.FindPrimaryKeys(t);

            AttachRelationshipsToMetaTable(metaTable);

            //Process processing instructions on table.
            metaTable.ProcessingRequests = GetTableProcessingRequest(t.Schema, t.SchemaObject);

            //cascades into metadata for column also.
            metaTable.EnrichTableWithProcessingRequests(ActivityMessages);

            //if nothing is said at the database level about update, ensure that tables are defaulted to updateable
            if (type == TableViewTypes.DBView)
            {
                //if not set > make updatable false
                if (!metaTable.UpdateDisabled.HasValue)
                {
                    metaTable.UpdateDisabled = true;
                }

                //if not set > make updatable false
                if (!metaTable.InsertDisabled.HasValue)
                {
                    metaTable.InsertDisabled = true;
                }

                //if not set > make updatable false
                if (!metaTable.DeleteDisabled.HasValue)
                {
                    metaTable.DeleteDisabled = true;
                }

            }
            else
            {
                //if not set > make updatable true
                if (!metaTable.UpdateDisabled.HasValue)
                {
                    metaTable.UpdateDisabled = false;
                }

                //if not set > make updatable true
                if (!metaTable.InsertDisabled.HasValue)
                {
                    metaTable.InsertDisabled = false;
                }

                //if not set > make updatable true
                if (!metaTable.DeleteDisabled.HasValue)
                {
                    metaTable.DeleteDisabled = false;
                }

            }

            // True means insert or update is off for the table.
            bool insertDisabled = metaTable.InsertDisabled.Value;
            // These copies are cleared below if any column turns out to be enabled.
            bool updateDisabled = metaTable.UpdateDisabled.Value;
            

            foreach (DataColumn dc in metaTable.Columns)
            {
                dc.ProcessingRequests = GetColumnProcessingRequest(metaTable.Schema, metaTable.Name, dc.Name);

                //If there no alias, and the is a field name resolution. set that as the alias
                dc.Alias = GetFieldName(metaTable.Schema, metaTable.Name, dc.Name);

                if (dc.ProcessingRequests != null && dc.ProcessingRequests.Count > 0)
                {
                    //cascades into metadata for parameter also.
                    dc.EnrichColumnWithProcessingRequests(ActivityMessages);
                }

                //ensure that the alias are not null so that in any case, meta names an be derived from alias, as opposed to non meta derived.
                if (string.IsNullOrEmpty(dc.Alias))
                {
                    // The alias was just replaced by the mapped field name or safe identifier, so
                    // this fallback applies only when that result is empty.
                    dc.Alias = dc.DataSourceName;
                }

                //Now for each of the columns, if :
                //1. the table was defaulted to not updateable
                //2. the table was not explicitly defined to be updatable
                //we don't have to worry about checking anything on the column, default its to not updateable.

                if (!dc.UpdateDisabled.HasValue)
                {
                    // A column without a setting of its own follows the table.
                    dc.UpdateDisabled = updateDisabled;
                }

                if (!dc.InsertDisabled.HasValue)
                {
                    dc.InsertDisabled = insertDisabled;
                }
            }

            //check if the updateability of the table can be lopped off
            foreach (DataColumn dc in metaTable.Columns)
            {
                // Example: a view defaults to all disabled, but if one column's request sets
                // InsertDisabled to false, insertDisabled turns false and the table allows insert
                // while update stays disabled. The loop stops early once both insert and update
                // have been found enabled.
                if (insertDisabled)
                {
                    if (!dc.InsertDisabled.Value)
                    {
                        //Oh now something can update, but the prior state was that couldn't update, so make creatable yes.
                        insertDisabled = false;
                    }
                }
                if (updateDisabled)
                {
                    if (!dc.UpdateDisabled.Value)
                    {
                        //Oh now something can update, but the prior state was that couldn't update, so make updatable yes.
                        updateDisabled = false;
                        if(!insertDisabled)
                        {
                            break;
                        }
                    }
                }
                
            }

            //This we do outside the loop, cos the semantic here is not that no props can update, but that at least a field would've been left out.
            if (!updateDisabled)
            {
                // Only relaxing assignments are made; a table that stays disabled keeps the value
                // it already has.
                metaTable.UpdateDisabled = updateDisabled;
            }
            if (!insertDisabled)
            {
                metaTable.InsertDisabled = insertDisabled;
            }

            // Uses the first character of each provider quote string.
            metaTable.IdentifierQuoteOpen = DbIdentifierQuoteOpenChar[0];
            metaTable.IdentifierQuoteClose = DbIdentifierQuoteCloseChar[0];

            return metaTable;


        }

        /// <summary>
        /// Builds a TableView for a virtual view from its own columns; its primary key is the list
        /// of columns flagged InPrimaryKey. No type resolution, searchability, processing-request
        /// enrichment or updatability defaults are applied. Identifiers are quoted with double
        /// quotes.
        /// </summary>
        private TableView CreateMetaDataTableView(DataView<DataColumn> t, out Entity entity)
        {
            TableView metaTable = null;

            //Figure out the entity name
            string ownerEntityName = GetEntityName(t.Schema, t.Name);

            entity = GetEntity(ownerEntityName);


            metaTable = new TableView(t);

            _EntityGroupsManager.AssignGroupName(metaTable, entity);

            metaTable.ParentEntityName = ownerEntityName;

            metaTable.PrimaryKey = FindPrimaryKeys(metaTable.Columns);

            AttachRelationshipsToMetaTable(metaTable);

            //Process processing instructions on table.
            metaTable.ProcessingRequests = GetTableProcessingRequest(t.Schema, t.Name);

            metaTable.AssignRefTypeInfo();

            foreach (DataColumn dc in metaTable.Columns)
            {
                //ensure that the alias are not null so that in any case, meta names an be derived from alias, as opposed to non meta derived.
                if (string.IsNullOrEmpty(dc.Alias))
                {
                    dc.Alias = dc.DataSourceName;
                }
            }


            metaTable.IdentifierQuoteOpen = '\"';
            metaTable.IdentifierQuoteClose = '\"';

            return metaTable;


        }

        /// <summary>
        /// Collects the names of columns with InPrimaryKey set, in column order; the list is empty
        /// when none are set.
        /// </summary>
        private List<string> FindPrimaryKeys<T>(IList<T> list) where T : DataColumn
        {
            List<string> primaryKeys = new List<string>(2);

            foreach (T mColumn in list)
            {
                DataColumn metaC = mColumn;

                if (metaC.InPrimaryKey)
                {
                    primaryKeys.Add(metaC.Name);
                }
            }

            return primaryKeys;
        }

        /// <summary>
        /// Drops references needed only while building, so the model does not keep provider objects
        /// alive. Afterwards GetEntityName, GetFieldName and the relationship lookups would throw
        /// on the null fields, which is why CreateEntityModel builds only once.
        /// </summary>
        private void DeReferenceMetadataCreationObjects()
        {
            _TablesToReplace = null;

            _DBEngine = null;
            _UserTables = null;
            _ParentRelationships = null;
            _ChildRelationships = null;
            _TableProcessingRequestMap = null;
            _TableNameToEntityName = null;
            _ColumnNameToFieldName = null;
            _ColumnProcessingRequestMap = null;
            _EntityGroupsManager = null;
            _UserViews = null;
            _DBObjectSelectionModifier = null;
            _UserStoredProcedures = null;
        }
        #endregion

        #region Static methods

        /// <param name="insertable">Column to Db Assigned to Parameter in Insert Stored Procedure</param>
        /// <param name="updateable">Column to Db Assigned to Parameter in Update Stored Procedure</param>
        /// <param name="deleteable">Column to Db Assigned to Parameter in Delete Stored Procedure</param>
        private static bool GetPersistentStorageProcessingRequest(string processingRequest, ActivityMessages<string> activityMessages, out string insertable, out string updateable, out string deleteable)
        {
            // Expects exactly three '|'-separated values: "a|b|c" gives insertable a, updateable b
            // and deleteable c and returns true. A null or empty request returns false without a
            // message, while any other count, such as "a|b", logs an error. In both cases all
            // outputs are null.
            bool success = false;

            if (string.IsNullOrEmpty(processingRequest))
            {
                insertable = null;
                updateable = null;
                deleteable = null;

            }
            else
            {

                string[] strTypes = processingRequest.Split(new[] { '|' });

                if (strTypes.Length != 3)
                {
                    activityMessages.AddMessage(ActivityMessageTypes.Error, "The PersistentStorage ProcessingRequest is invalid", 0,
                                                "The count of the values was unexpected", processingRequest);
                    insertable = null;
                    updateable = null;
                    deleteable = null;
                }
                else
                {
                    insertable = strTypes[0];
                    updateable = strTypes[1];
                    deleteable = strTypes[2];
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Parses each request value as up to four '|'-separated parts: a SearchAlgorithms name, a
        /// display name, comma-separated columns and a description. Parts after the fourth are
        /// ignored, and empty parts leave their default. A request whose algorithm is empty or
        /// unparseable stays at None and is dropped. The request's own Name becomes the SearchInfo
        /// Id, and "&lt;algorithm&gt;|Lookup|CODE,NAME|Find" yields columns CODE and NAME.
        /// </summary>
        private static List<SearchInfo> GetSearchProcessingRequests(List<ProcessingRequest> searchProcessingInstructions)
        {
            List<SearchInfo> searchInfos = null;

            if (searchProcessingInstructions != null && searchProcessingInstructions.Count > 0)
            {
                searchInfos = new List<SearchInfo>(searchProcessingInstructions.Count);
            }
            else
            {
                searchInfos = null;
            }

            int searchInfoCount = 0;
            foreach (ProcessingRequest searchInfo in searchProcessingInstructions)
            {

                string value = searchInfo.Value;
                if (!string.IsNullOrEmpty(value))
                {
                    string[] split = value.Split(new[] { '|' });

                    if (split.Length > 0)
                    {
                        string[] cols = null;
                        SearchAlgorithms algo = SearchAlgorithms.None;
                        string nm = null;
                        string desc = null;

                        StringBuilder sbNameBuilder = new StringBuilder(50);


                        for (int i = 0; i < split.Length; i++)
                        {
                            string spFrag = split[i];

                            if (!string.IsNullOrEmpty(spFrag))
                            {
                                switch (i)
                                {
                                    case 0: //algo
                                        try
                                        {
                                            // Enum.Parse with this overload is case-sensitive and
                                            // throws on unknown names; the catch keeps algo at
                                            // None.
                                            algo = (SearchAlgorithms)Enum.Parse(typeof(SearchAlgorithms), spFrag);
                                        }
                                        catch
                                        {
                                            //bad enum
                                        }
                                        break;
                                    case 1://name
                                        {
                                            nm = spFrag;
                                        }
                                        break;
                                    case 2:
                                        {
                                            cols = spFrag.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        }
                                        break;
                                    case 3:
                                        {
                                            desc = spFrag;
                                        }
                                        break;
                                }
                            }

                        }

                        if (algo != SearchAlgorithms.None)
                        {
                            SearchInfo si = new SearchInfo(algo, cols);
                            si.Name = nm;
                            si.Description = desc;
                            si.Id = searchInfo.Name;

                            searchInfos.Add(si);

                            searchInfoCount++;

                        }


                    }

                }
            }

            return searchInfos;

        }
        private void SetSimpleSearchabilityValue(TableView metaTable)
        {
            //It's defaulted to none on creation
            foreach (DataColumn c in metaTable.Columns)
            {
                c.SimpleSearchability = SearchAbility.DetermineSimpleSearchability(c);
            }
        }
        #endregion

        #region FromMetaEngine

        /// <summary>
        /// Constants come from the active generation manager rather than being loaded by this
        /// engine.
        /// </summary>
        protected override DynamicConstantsProvider LoadConstants()
        {
            return GenerationManager.ActiveManager.DynamicConstants;
        }

        #endregion

        #region Attribute Help methods.
        /// <summary>
        /// Replaces each column's Oracle type name with the common type in place; a null sequence
        /// is ignored.
        /// </summary>
        protected void ReAssignDataTypesAsCommon<T>(IEnumerable<T> dataColumns) where T : DataColumn
        {
            if (dataColumns != null)
            {
                foreach (T dc in dataColumns)
                {
                    dc.DataType = TypeMapper.OracleServerDBTypeToCommonDBType(dc.DataType);
                }
            }
        }


        protected void AttachRelationshipsToMetaTable(List<TableView> metaTables)
        {
            foreach (TableView metaTable in metaTables)
            {
                AttachRelationshipsToMetaTable(metaTable);
            }
        }

        /// <summary>
        /// Assigns the dictionary lists themselves, not copies, so later changes to their
        /// DBRelationship objects show in both places. A table with no entries keeps whatever lists
        /// it already had.
        /// </summary>
        protected void AttachRelationshipsToMetaTable(TableView mTable)
        {
            string fullName = GetFullTableName(mTable.Name, mTable.Schema);

            if (_ParentRelationships.ContainsKey(fullName))
            {
                List<DBRelationship> rsChildList = _ParentRelationships[fullName];

                if (rsChildList != null)
                {
                    mTable.ParentRelationships = rsChildList;
                }
            }

            if (_ChildRelationships.ContainsKey(fullName))
            {
                List<DBRelationship> rsParentList = _ChildRelationships[fullName];

                if (rsParentList != null)
                {
                    mTable.ChildRelationships = rsParentList;
                }
            }

        }

        /// <summary>
        /// Name comes before schema here: ("ORDERS", "HR") gives "HR.ORDERS". The method is static
        /// and public, so every caller shares the same builder.
        /// </summary>
        public static string GetFullTableName(string Name, string schema)
        {
            string fullName = _FullNameBuilder.Append(schema).Append('.').Append(Name).ToString();
            _FullNameBuilder.Length = 0;
            return fullName;
        }

        #endregion

        /// <summary>
        /// Throws ArgumentException for a null table; otherwise returns a builder holding
        /// "schema.name" followed by the postfix, which the caller may keep appending to.
        /// </summary>
        public virtual StringBuilder GetObjectName(TableView t, string postfix)
        {
            if (t == null) throw new ArgumentException();

            return new StringBuilder(200).Append(t.Schema).Append('.').Append(t.Name).Append(postfix);

        }


        public string ActiveDBName
        {
            get { return EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName); }
        }

        /// <summary>
        /// Builds the model as a side effect and always returns an empty list.
        /// </summary>
        public virtual List<OutputStatement> GetStatements()
        {
            CreateEntityModel();

            return new List<OutputStatement>(0);

        }

        /// <summary>
        /// Builds the tables on the first call only; later calls return the same model.
        /// </summary>
        private EntityModel CreateEntityModel()
        {
            if (!_IsPopulated)
            {
                CreateMetaDataTables();

                _IsPopulated = true;
            }

            return EntityModel;
        }


        public EntityModel GetSource()
        {
            EntityModel mEm = CreateEntityModel();

            return mEm;

        }

        public string DefaultOutputName
        {
            get { return ""; }
        }

        public string ProviderName
        {
            get { return this.GetType().Name; }
        }

        public string ProviderDescription
        {
            get { return this.GetType().AssemblyQualifiedName; }
        }

        /// <summary>
        /// Times the build in UTC on a GeneratorActivity that is recorded in the model; because
        /// GetStatements returns no statements, the returned list is empty.
        /// </summary>
        public List<IPersistanceAttribute> GetPersistanceAttributes()
        {
            GeneratorActivity ga = new GeneratorActivity(EngineName.ToString(), Guid.Empty);

            ga.StartTime = DateTime.UtcNow;

            List<OutputStatement> os = GetStatements();

            ga.EndTime = DateTime.UtcNow;

            EntityModel.GeneratorActivities.Add(ga);

            return os.ConvertAll<IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute);
        }

        public IPersistanceAttribute Message
        {
            get
            {

                // With this engine the output name is "OracleEntityModelGeneratorMessages.Xml",
                // and the content is the serialized activity messages.
                string output = EngineName.ToString() + "Messages.Xml";

                string messages = XmlSerializer.SerializeToUTF8(_ActivityMessages);

                return new OutputStatement(messages, output, output, null);

            }
        }


        #region MetaEngine Members

        public override KnownGenerators EngineName
        {
            get
            {
                return KnownGenerators.OracleEntityModelGenerator;
            }
        }

        #endregion


    }
}
