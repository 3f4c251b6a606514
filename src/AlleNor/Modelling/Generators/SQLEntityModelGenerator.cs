/*
 * Builds an in-memory EntityModel from SQL Server metadata, read through the SMO object model. The
 * constructor loads the selected tables, views, stored procedures and virtual views from the
 * database provider, then runs Init. Init fills name and processing-request maps keyed by
 * "schema.table" and "schema.table.column", gathers foreign-key relationships, and moves them onto
 * views that stand in for tables. On the first call to GetSource or GetStatements,
 * CreateMetaDataTables turns every object into a TableView, attaches stored procedures, rewires
 * and drops replaced tables, resolves inheritance chains, and then nulls the working fields. The
 * model is built at most once per instance. Problems go into ActivityMessages rather than being
 * thrown.
 */
#region using

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using AlleNor.Collections;
using AlleNor.Modelling;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.TypeMapping;

using AlleNor.Data;
using AlleNor.Data.Caching;

using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.DBMS.Configuration;
using ObjectName = AlleNor.DBMS.ObjectName;

using AlleNor.Diagnostics;
using AlleNor.Serialization;

using Smo = Microsoft.SqlServer.Management.Smo;

#endregion

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Exposes the model through GetSource and through the IPersistanceAttributesProvider members.
    /// All private maps are filled in the constructor and used only by the one-time
    /// CreateEntityModel pass.
    /// </summary>
    public class SQLEntityModelGenerator : MetaEngine, IPersistanceAttributesProvider<EntityModel>
    {
        /// <summary>
        /// Default schema name. It is used for the fallback "default DB functions" entity and is
        /// handed to EntityGroupsManager.
        /// </summary>
        public const string TEXT_DBO = "dbo";

        /// <summary>
        /// Static, so one builder is shared by every instance and by the static GetFullTableName.
        /// Each user resets its Length to zero right after calling ToString, so the next key starts
        /// empty.
        /// </summary>
        private static StringBuilder _FullNameBuilder = new StringBuilder(100);
        private StringBuilder _NameBuilder = new StringBuilder(100);

        private DatabaseObjects _DBEngine;
        private List<Smo.Table> _UserTables;
        /// <summary>
        /// Keyed by the "schema.table" name of a table that owns foreign keys. Each list holds
        /// ManyToOne relationships that point at the referenced tables.
        /// </summary>
        private Dictionary<string, List<DBRelationship>> _ParentRelationships; // table relationships per table
        /// <summary>
        /// Keyed by the "schema.table" name of a referenced table. Each list holds OneToMany
        /// relationships that point back at the tables holding the foreign keys.
        /// </summary>
        private Dictionary<string, List<DBRelationship>> _ChildRelationships;
        /// <summary>
        /// Maps a table (key) to the view that replaces it (value). Only virtualized-table entries
        /// flagged ReplaceVirtualizedTable are added. After relationships and stored-procedure
        /// result names are rewired, these tables and their entities are dropped from the model.
        /// </summary>
        private Dictionary<ObjectName, ObjectName> _TablesToReplace; // tables objects that need replacing by other tables, such as views
        /// <summary>
        /// Set once CreateMetaDataTables has run. That method nulls the working fields, so it must
        /// not run a second time.
        /// </summary>
        private bool _IsPopulated = false;
        private ActivityMessages<String> _ActivityMessages = null;
        private Dictionary<string, List<ProcessingRequest>> _TableProcessingRequestMap;
        /// <summary>
        /// Entity names keyed by "schema.table". They are present only where a processing request
        /// derived a name. GetEntityName falls back to the bare table name.
        /// </summary>
        private Dictionary<string, string> _TableNameToEntityName;
        /// <summary>
        /// Field names keyed by "schema.table.column". Processing requests fill it first, and
        /// GetFieldName adds a safe identifier for any column it is asked about that has no entry.
        /// </summary>
        private Dictionary<string, string> _ColumnNameToFieldName;
        private Dictionary<string, List<ProcessingRequest>> _ColumnProcessingRequestMap;
        private VirtualLocation _VirtualLocation;


        /// <summary>
        /// Selection and virtualization settings read from the generator attribute in the
        /// constructor. It supplies the virtualized-table map and the stored-procedure selection
        /// items. It may be null, in which case no grafting, key transfer or custom procedures take
        /// place.
        /// </summary>
        private SelectionGroup _DBObjectSelectionModifier = null;
        private List<Smo.View> _UserViews;
        private List<Smo.StoredProcedure> _UserStoredProcedures;
        /// <summary>
        /// Views defined only in the selection, not in the database. They become TableViews of type
        /// VirtualView.
        /// </summary>
        private List<DataView<DataColumn>> _VirtualViews;
        private IPropertyManager _PropertyManager = null;
        private EntityGroupsManager _EntityGroupsManager = null;

        public VirtualLocation StorageLocation
        {
            get { return _VirtualLocation; }
        }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.SqlEntityModelGenerator; }
        }

        protected internal VirtualLocation VirtualLocation
        {
            get { return _VirtualLocation; }
            set { _VirtualLocation = value; }
        }

        public ActivityMessages<string> ActivityMessages
        {
            get { return _ActivityMessages; }
        }

        /// <summary>
        /// The order of steps matters. The selection modifier and virtual views are pushed into the
        /// provider before the object lists are read, so the lists reflect them. The maps are
        /// created before Init, which fills them. _TablesToReplace is created before Init because
        /// GraftRelationshipsOntoViews adds to it. The base class receives null for both arguments.
        /// </summary>
        public SQLEntityModelGenerator(DatabaseObjects DBEngine, VirtualLocation virtualLocation, TableGroupInfo tableGroupingInfo, IPropertyManager propertyManager) : base(null, null)
        {
            this._PropertyManager = propertyManager;

            this._ActivityMessages = new ActivityMessages<string>();
            this._VirtualLocation = virtualLocation;
            this._DBEngine = DBEngine;

            DatabaseObjectsProvider provider = _DBEngine.DBProvider;

            // Both generator attributes are optional. When an attribute is absent, the provider
            // keeps its own defaults.
            this._DBObjectSelectionModifier = (SelectionGroup)GenerationManager.ActiveManager.GetGeneratorAttribute(KnownGenerators.SqlEntityModelGenerator.ToString(), "SM_O_DB_32");
            NamedGroup<DataView<DataColumn>> VirtualViews = (NamedGroup<DataView<DataColumn>>)GenerationManager.ActiveManager.GetGeneratorAttribute(KnownGenerators.SqlEntityModelGenerator.ToString(), "VV_O_DB_32");

            if (_DBObjectSelectionModifier != null)
            {
                provider.ObjectSelectionModifier = _DBObjectSelectionModifier;
            }

            if (VirtualViews != null)
            {
                provider.VirtualViews = VirtualViews;
            }

            // Any of these provider calls may return null. The lines that follow replace a null
            // with an empty list, so later loops can iterate without null checks.
            this._UserTables = provider.GetUserTables();
            this._UserViews = provider.GetUserViews();
            this._UserStoredProcedures = provider.GetUserStoredProcedures();
            this._VirtualViews = provider.GetVirtualViews();

            this._UserTables = (_UserTables == null) ? new List<Smo.Table>() : _UserTables;
            this._UserViews = (_UserViews == null) ? new List<Smo.View>() : _UserViews;
            this._UserStoredProcedures = (_UserStoredProcedures == null) ? new List<Smo.StoredProcedure>() : _UserStoredProcedures;
            this._VirtualViews = (_VirtualViews == null) ? new List<DataView<DataColumn>>() : _VirtualViews;

            SetWellKnownAttributesFromDbProvider(provider);

            // Paging parameters are set on the model here, once, before any table is processed.
            EntityModel.PagingDbParameters = GetPagingDbParameters();
            EntityModel.DirectPagingDbParameters = GetDirectPagingDbParameters();

            DeriveSPOverrides();

            _ParentRelationships = new Dictionary<string, List<DBRelationship>>(); // table relationships per table
            _ChildRelationships = new Dictionary<string, List<DBRelationship>>();

            int viewsCount = (_VirtualViews == null) ? 0 : _VirtualViews.Count;
            // The capacity hint is tables plus views plus virtual views. This is one slot per
            // object that may get an entity name or table-level processing requests.
            _TableNameToEntityName = new Dictionary<string, string>(_UserTables.Count + _UserViews.Count + viewsCount);
            _TableProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>(_UserTables.Count + _UserViews.Count + viewsCount);
            _ColumnNameToFieldName = new Dictionary<string, string>();
            _ColumnProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>();


            _EntityGroupsManager = new EntityGroupsManager(tableGroupingInfo, _ActivityMessages, TEXT_DBO, KnownGenerators.SqlEntityModelGenerator.ToString());

            // The model calls back into the group manager through this delegate when it needs
            // logical groups.
            EntityModel.CreateLogicalGroups = _EntityGroupsManager.CreateLogicalGroups;

            _TablesToReplace = new Dictionary<ObjectName, ObjectName>();

            // Init reads _UserTables, _UserViews and all the maps set up above, so it has to be
            // the last step.
            Init();
        }

        /// <summary>
        /// Reads an XML TextContainerGroup from the generation context and stores it as the model's
        /// stored-procedure text overrides. This happens only when the context value is non-empty
        /// and no overrides are set yet. A deserialization failure is logged as an error and the
        /// constructor carries on.
        /// </summary>
        private void DeriveSPOverrides()
        {
            // deal with storage override SPInfo containuer
            string SPOverrideInfoXmlContex = (string)GenerationManager.ActiveManager.GetContextValue("SPTextOverrideInfo_Ctx");

            if (!string.IsNullOrEmpty(SPOverrideInfoXmlContex) && this.EntityModel.StoredProcedureOverrides == null)
            {
                try
                {
                    this.EntityModel.StoredProcedureOverrides = (TextContainerGroup)XmlSerializer.Deserialize(SPOverrideInfoXmlContex, typeof(TextContainerGroup));
                }
                catch (Exception ex)
                {
                    // The exception text is kept in the activity messages rather than rethrown, so
                    // a bad override block does not stop model generation.
                    this.ActivityMessages.AddError("failed to deserialize TextContainerGroup for SP overrides", ExceptionWriter.GetMessages(ex).ToString());
                }
            }
        }

        /// <summary>
        /// Runs in three phases. First the name maps are built for tables and views. Then foreign
        /// keys are turned into relationships. Last, relationships are grafted onto virtualizing
        /// views. Relationship building calls GetEntityName and GetFieldName, so it must follow the
        /// name maps; otherwise relationships would carry raw table and column names instead of
        /// derived ones.
        /// </summary>
        private void Init()
        {
            // create key/value pairs for MetaTable and MetaColumn Names, and processing requests
            foreach (Smo.Table dbTable in _UserTables)
            {
                // Tables and views are both registered. A key that is already present makes
                // Dictionary.Add throw.
                PrepareTableAndColumnsProcessingRequests(dbTable);
            }

            foreach (Smo.View dbTable in _UserViews)
            {
                PrepareTableAndColumnsProcessingRequests(dbTable);
            }

            // get and cache reltionships
            foreach (Smo.Table dbTable in _UserTables)
            {
                // Only tables are scanned for foreign keys. Views get relationships only by
                // grafting.
                FindPrimaryRelationships(dbTable);
            }

            // This step must follow FindPrimaryRelationships, because it copies and removes
            // entries in the relationship maps built there.
            GraftRelationshipsOntoViews();
        }

        /// <summary>
        /// For each virtualized-table entry, the view (the map key) receives the primary key of the
        /// table it stands in for (the map value). Each view column whose name also exists in the
        /// table takes that table column's InPrimaryKey flag. If either TableView is missing from
        /// metaTables, the entry is skipped. View columns with no match keep their own flag.
        /// </summary>
        private void TransferTableViewKeys(List<TableView> metaTables)
        {
            if (_DBObjectSelectionModifier != null && _DBObjectSelectionModifier.VirtualizedTableMap != null)
            {
                SortedList<ViewInfo, ObjectName> map = _DBObjectSelectionModifier.VirtualizedTableMap;

                foreach (KeyValuePair<ViewInfo, ObjectName> ite in map)
                {
                    // Despite the name, the key describes the virtual view and the value names the
                    // real table.
                    IObjectInfo targetTableInfo = ite.Key;

                    string targetTableName = ite.Value.SchemaObject;
                    string targetTableSchema = ite.Value.Schema;

                    string virtualTableName = targetTableInfo.Name.SchemaObject;
                    string virtualTableSchema = targetTableInfo.Name.Schema;

                    TableView targetMetaTableView = FindTableView(metaTables, targetTableSchema, targetTableName);
                    TableView virtualMetaTableView = FindTableView(metaTables, virtualTableSchema, virtualTableName);

                    if (targetMetaTableView != null && virtualMetaTableView != null)
                    {
                        // The view gets the target table's PrimaryKey value, not a recomputed one.
                        virtualMetaTableView.PrimaryKey = targetMetaTableView.PrimaryKey;

                        for (int i = 0; i < virtualMetaTableView.Columns.Count; i++)
                        {
                            DataColumn col = virtualMetaTableView.Columns[i];

                            DataColumn targetCol = targetMetaTableView.FindColumn(col.Name);

                            if (targetCol != null)
                            {
                                col.InPrimaryKey = targetCol.InPrimaryKey;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search using ordinal, case-sensitive comparison of name and schema. It returns
        /// the first match or null. FindSMOTable, by contrast, ignores case.
        /// </summary>
        private static TableView FindTableView(List<TableView> tableViews, string schema, string name)
        {
            TableView foundTable = null;

            for (int i = 0; i < tableViews.Count; i++)
            {
                TableView tableView = tableViews[i];

                if (tableView.Name.Equals(name, StringComparison.Ordinal) && tableView.Schema.Equals(schema, StringComparison.Ordinal))
                {
                    foundTable = tableView;
                    break;
                }
            }

            return foundTable;
        }

        /// <summary>
        /// For each virtualized-table entry, the table's relationship lists are copied under the
        /// view's key and/or removed from the table, depending on the entry's flags. Tables flagged
        /// ReplaceVirtualizedTable are recorded in _TablesToReplace. Changes are staged in separate
        /// collections and applied afterwards, because SwapTableViewInRelationShips enumerates the
        /// live dictionaries' keys. Changing those dictionaries during enumeration would throw
        /// InvalidOperationException.
        /// </summary>
        private void GraftRelationshipsOntoViews()
        {
            if (this._DBObjectSelectionModifier != null)
            {
                SortedList<ViewInfo, ObjectName> items = this._DBObjectSelectionModifier.VirtualizedTableMap;

                if (items != null && items.Count > 0)
                {
                    // Staging collections. They are filled across all map entries, then merged
                    // into the live maps once the loop ends.
                    Dictionary<string, List<DBRelationship>> newParentRelationships = new Dictionary<string, List<DBRelationship>>();
                    Dictionary<string, List<DBRelationship>> newChildRelationships = new Dictionary<string, List<DBRelationship>>();
                    List<string> parentKeysToRemove = new List<string>();
                    List<string> childKeysToRemove = new List<string>();

                    foreach (KeyValuePair<ViewInfo, ObjectName> ite in items)
                    {
                        ViewInfo targetTableInfo = ite.Key;
                        string targetTableName = ite.Value.SchemaObject;
                        string targetTableSchema = ite.Value.Schema;
                        string newTableName = targetTableInfo.Name.SchemaObject;
                        string newTableSchema = targetTableInfo.Name.Schema;
                        bool removeVirtualizedTable = targetTableInfo.ReplaceVirtualizedTable;
                        bool removePreviousRelationship = targetTableInfo.RemovedRelationshipsFromVirtualizedTable;
                        bool virtualizeForeignKeys = targetTableInfo.VirtualizeForeignKeys;
                        bool virtualizePrimaryKey = targetTableInfo.VirtualizePrimaryKey;

                        try
                        {
                            SwapTableViewInRelationShips(targetTableName, targetTableSchema, newTableName, newTableSchema,
                                removePreviousRelationship, virtualizePrimaryKey, virtualizeForeignKeys, removeVirtualizedTable,
                                newParentRelationships, newChildRelationships, parentKeysToRemove, childKeysToRemove);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error in SwapTableViewInRelationShips", ex);
                        }

                        // Only the first entry that replaces a given table is recorded. A later
                        // entry that names the same table does not overwrite the target view.
                        if (removeVirtualizedTable && !_TablesToReplace.ContainsKey(ite.Value))
                        {
                            this._TablesToReplace.Add(ite.Value, ite.Key.Name);
                        }
                    }

                    // Removals run before additions. A key that is both removed and re-added
                    // therefore ends up holding the new list. An added key still present in the
                    // live map makes Add throw.
                    foreach (string key in parentKeysToRemove)
                    {
                        this._ParentRelationships.Remove(key);
                    }

                    foreach (string key in childKeysToRemove)
                    {
                        this._ChildRelationships.Remove(key);
                    }

                    foreach (KeyValuePair<string, List<DBRelationship>> coll in newParentRelationships)
                    {
                        this._ParentRelationships.Add(coll.Key, coll.Value);
                    }

                    foreach (KeyValuePair<string, List<DBRelationship>> coll in newChildRelationships)
                    {
                        this._ChildRelationships.Add(coll.Key, coll.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the "schema.table" keys and entity names of both the table and the view. The
        /// table's parent and child relationship lists are then handled: a renamed copy is staged
        /// under the view's key when virtualizeForeignKeys is set, and the table's key is marked
        /// for removal when removePreviousRelationship is set. With neither flag set, nothing
        /// changes.
        /// </summary>
        private void SwapTableViewInRelationShips(string targetTableName, string targetTableSchema, string newTableName, string newTableSchema,
              bool removePreviousRelationship, bool virtualizePrimaryKey, bool virtualizeForeignKeys, bool removeVirtualizedTable,
            Dictionary<string, List<DBRelationship>> newParentRelationships, Dictionary<string, List<DBRelationship>> newChildRelationships,
            List<string> parentKeysToRemove, List<string> childKeysToRemove)
        {
            // GetFullTableName takes the name first and the schema second. For example, ("Orders",
            // "dbo") gives "dbo.Orders".
            string targetTableKey = GetFullTableName(targetTableName, targetTableSchema);
            string newTableKey = GetFullTableName(newTableName, newTableSchema);

            string targetEntityName = GetEntityName(targetTableSchema, targetTableName);
            string newEntityName = GetEntityName(newTableSchema, newTableName);

            // The loop compares each key with the table key, so it acts as a lookup that finds at
            // most one entry. The dictionary is only read here, which is why changes go to the
            // staging collections.
            foreach (string key in this._ParentRelationships.Keys)
            {
                if (key.Equals(targetTableKey, StringComparison.Ordinal))
                {
                    // Staging uses Add, so a second entry that maps a different table onto the
                    // same view throws. The exception surfaces wrapped by the caller's catch.
                    if (virtualizeForeignKeys)
                    {
                        newParentRelationships.Add(newTableKey, SwapTableViewInRelationShips(this._ParentRelationships[key], targetEntityName, newEntityName));
                    }

                    if (removePreviousRelationship)
                    {
                        parentKeysToRemove.Add(key);
                    }
                }
            }

            foreach (string key in this._ChildRelationships.Keys)
            {
                if (key.Equals(targetTableKey, StringComparison.Ordinal))
                {
                    if (virtualizeForeignKeys)
                    {
                        newChildRelationships.Add(newTableKey, SwapTableViewInRelationShips(this._ChildRelationships[key], targetEntityName, newEntityName));
                    }

                    if (removePreviousRelationship)
                    {
                        childKeysToRemove.Add(key);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list holding a new DBRelationship built from each entry. EntityName is
        /// changed to the view's entity only where it equals the table's entity name; every other
        /// entry keeps its name.
        /// </summary>
        private List<DBRelationship> SwapTableViewInRelationShips(List<DBRelationship> list, string targetEntityName, string newEntityName)
        {
            List<DBRelationship> newList = new List<DBRelationship>(list.Count);

            foreach (DBRelationship rel in list)
            {
                // Renaming is done on the newly built object, not on the entry in the source list.
                DBRelationship newRel = new DBRelationship(rel, null);
                if (newRel.EntityName.Equals(targetEntityName, StringComparison.Ordinal)) // its meant to be represented in the list
                {
                    newRel.EntityName = newEntityName;
                }

                newList.Add(newRel);
            }

            return newList;
        }

        /// <summary>
        /// Registers table-level processing requests and a derived entity name under "schema.name".
        /// Then, for each column, it registers column processing requests and a derived field name
        /// under "schema.name.column". Entries are added only when non-null. The derive helpers are
        /// called even when no requests were found, and they return null when there is nothing to
        /// add.
        /// </summary>
        private void PrepareTableAndColumnsProcessingRequests(Smo.TableViewBase t)
        {
            string name = t.Name;
            string schema = t.Schema;
            string fullName = GetFullTableName(name, schema);

            // create items for Processing Request mapping
            List<ProcessingRequest> pr = DeriveProcessingRequests(t);

            // Add throws if two objects produce the same "schema.name" key.
            if (pr != null)
            {
                this._TableProcessingRequestMap.Add(fullName, pr);
            }

            // create items for entity names
            string entityName = ProcessingRequestExtensions.DeriveEntityName(pr);

            // Without an entry here, GetEntityName later returns the plain table name.
            if (entityName != null)
            {
                this._TableNameToEntityName.Add(fullName, entityName);
            }

            // create items for column names
            foreach (Smo.Column col in t.Columns)
            {
                string colFullName = GetFullColumnName(schema, name, col.Name);

                pr = DeriveProcessingRequests(col, t);

                // The variable pr is reused: from here on it holds the current column's requests,
                // not the table's.
                if (pr != null)
                {
                    this._ColumnProcessingRequestMap.Add(colFullName, pr);
                }

                // Columns with no derived field name get a safe identifier lazily, the first time
                // GetFieldName is asked for them.
                string fieldName = ProcessingRequestExtensions.DeriveFieldName(pr);

                if (fieldName != null)
                {
                    this._ColumnNameToFieldName.Add(colFullName, fieldName);
                }
            }
        }

        /// <summary>
        /// Column requests target PassiveCode. Without a property manager they are read from the
        /// column's extended properties. With one, the provider derives them from the column, its
        /// table and the manager.
        /// </summary>
        private List<ProcessingRequest> DeriveProcessingRequests(Smo.Column c, Smo.TableViewBase t)
        {
            List<ProcessingRequest> prs;

            if (this._PropertyManager == null)
            {
                prs = this._DBEngine.DBProvider.DeriveProcessingRequests(c.ExtendedProperties, ProcessingRequest.Targets.PassiveCode);
            }
            else
            {
                prs = this._DBEngine.DBProvider.DeriveProcessingRequests(c, t, ProcessingRequest.Targets.PassiveCode, this._PropertyManager);
            }

            return prs;
        }

        /// <summary>
        /// Same choice as the column overload, but targeted at TableUsageCode and based on the
        /// table or view alone.
        /// </summary>
        private List<ProcessingRequest> DeriveProcessingRequests(Smo.TableViewBase t)
        {
            List<ProcessingRequest> prs;

            if (this._PropertyManager == null)
            {
                prs = this._DBEngine.DBProvider.DeriveProcessingRequests(t.ExtendedProperties, ProcessingRequest.Targets.TableUsageCode);
            }
            else
            {
                prs = this._DBEngine.DBProvider.DeriveProcessingRequests(t, ProcessingRequest.Targets.TableUsageCode, this._PropertyManager);
            }

            return prs;
        }

        /// <summary>
        /// Returns the list registered by PrepareTableAndColumnsProcessingRequests, or null when
        /// the object had none.
        /// </summary>
        private List<ProcessingRequest> GetTableProcessingRequest(string tableSchema, string tableName)
        {
            string fullName = GetFullTableName(tableName, tableSchema);

            if (_TableProcessingRequestMap.ContainsKey(fullName))
            {
                return _TableProcessingRequestMap[fullName];
            }

            return null;
        }

        /// <summary>
        /// Key format is "schema.table.column", for example "dbo.Orders.CustomerId". It returns
        /// null when the column had no requests.
        /// </summary>
        private List<ProcessingRequest> GetColumnProcessingRequest(string tableSchema, string tableName, string column)
        {
            string fullName = GetFullColumnName(tableSchema, tableName, column);

            if (_ColumnProcessingRequestMap.ContainsKey(fullName))
            {
                return _ColumnProcessingRequestMap[fullName];
            }

            return null;
        }

        /// <summary>
        /// The fallback is the bare table name without the schema. For example, "dbo.Orders" with
        /// no map entry yields "Orders".
        /// </summary>
        private string GetEntityName(string schema, string tableName)
        {
            string fullName = GetFullTableName(tableName, schema);

            if (_TableNameToEntityName.ContainsKey(fullName))
            {
                return _TableNameToEntityName[fullName];
            }

            return tableName;
        }

        /// <summary>
        /// Unlike the other lookups, this one writes to the map on a miss. The safe identifier it
        /// derives is cached, so later calls for the same column return the same field name.
        /// </summary>
        private string GetFieldName(string schema, string tableName, string columnName)
        {
            string fieldName;
            string fullName = GetFullColumnName(schema, tableName, columnName);

            if (_ColumnNameToFieldName.ContainsKey(fullName))
            {
                fieldName = _ColumnNameToFieldName[fullName];
            }
            else
            {
                fieldName = CLRNamingManager.GetSafeIdentifier(columnName);
                _ColumnNameToFieldName.Add(fullName, fieldName);
            }

            return fieldName;
        }

        /// <summary>
        /// Mutually dependent entities are not allowed in this current design where we create a dynamic proxy for the .Net framework.
        /// In order for the objects to be created in dynamic proxy assembly before they use each other.
        /// </summary>
        /// <param name="primaryTable"></param>
        /// <param name="secondarytable"></param>
        /// <returns>true if mutually dependent</returns>
        private bool IsMutuallyDependent(Smo.Table primaryTable, Smo.Table secondarytable)
        {
            bool result = false;

            // When primaryTable and secondarytable are the same object, its own self-referencing
            // foreign key counts as a match. So FindPrimaryRelationships skips self-references
            // with the same warning it gives for mutual pairs.
            foreach (Smo.ForeignKey dbFk in (Smo.SmoCollectionBase)primaryTable.ForeignKeys)
            {
                string targetTable2Name = dbFk.ReferencedTable;
                string targetTable2Schema = dbFk.ReferencedTableSchema;

                Smo.Table smoRefTable = this.FindSMOTable(targetTable2Name, targetTable2Schema);

                if (object.ReferenceEquals(smoRefTable, secondarytable))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Turns each foreign key of a table into two DBRelationship entries. A ManyToOne entry
        /// goes into the table's parent list and a OneToMany entry into the referenced table's
        /// child list. Keys that reference a table outside _UserTables are skipped silently. Keys
        /// whose referenced table has a key back to this table are skipped with a warning. When
        /// tables A and B reference each other, both directions are dropped, because each is
        /// checked while processing its own table.
        /// </summary>
        private void FindPrimaryRelationships(Smo.Table table)
        {
            foreach (Smo.ForeignKey dbFk in (Smo.SmoCollectionBase)table.ForeignKeys)
            {
                string targetTableName = dbFk.ReferencedTable;
                string targetTableSchema = dbFk.ReferencedTableSchema;

                Smo.Table dbTargetTable = this.FindSMOTable(targetTableName, targetTableSchema);

                // Null when the referenced table is not in the selected user tables. No
                // relationship and no message result.
                if (dbTargetTable != null)
                {
                    if (!IsMutuallyDependent(dbTargetTable, table))
                    {
                        string targetTableFullName = GetFullTableName(targetTableName, targetTableSchema);
                        string fkTableFullName = GetFullTableName(table.Name, table.Schema);

                        // Lists are created on first use, so a table with no usable foreign keys
                        // has no entry and AttachRelationshipsToMetaTable leaves its lists unset.
                        if (!_ParentRelationships.ContainsKey(fkTableFullName))
                        {
                            _ParentRelationships.Add(fkTableFullName, new List<DBRelationship>(5));
                        }

                        if (!_ChildRelationships.ContainsKey(targetTableFullName))
                        {
                            _ChildRelationships.Add(targetTableFullName, new List<DBRelationship>(5));
                        }

                        // The entity name comes from the name map when one was derived, otherwise
                        // from the bare table name. This is why Init builds the maps before
                        // scanning foreign keys.
                        DBRelationship targetRel = new DBRelationship(dbFk.Name, dbFk.ID.ToString(),
                            targetTableName, targetTableSchema, TableRelationshipTypes.ManyToOne, GetEntityName(targetTableSchema, targetTableName));

                        // The parent-side entry records the table that owns the foreign key, under
                        // which it is listed.
                        targetRel.OwnerObject = new ObjectName(null, null, table.Schema, table.Name, null, "table");

                        DBRelationship fkRel = new DBRelationship(dbFk.Name, dbFk.ID.ToString(),
                            table.Name, table.Schema, TableRelationshipTypes.OneToMany, GetEntityName(table.Schema, table.Name));

                        bool isSimplePrimaryKey = true; // used only on sql server. assume simple primary key, not composite. Ontop of being simple, the constraint must be on the primary key, BUT not equal to the actual primary key (that will be ManyToOne)

                        foreach (Smo.ForeignKeyColumn fkDBCol in (Smo.SmoCollectionBase)dbFk.Columns)
                        {
                            string rCol = fkDBCol.ReferencedColumn;

                            // Once a referenced column is found outside the target's primary key,
                            // the flag stays false for the rest of the columns. For example, if
                            // the key references (Id, Code) and only Id is in the primary key, the
                            // flag ends up false.
                            if (isSimplePrimaryKey)
                            {
                                isSimplePrimaryKey = IsInPrimaryKey(dbTargetTable, rCol);
                            }

                            string targetFieldName = GetFieldName(dbTargetTable.Schema, dbTargetTable.Name, rCol);
                            string fieldName = GetFieldName(table.Schema, table.Name, fkDBCol.Name);

                            // In both pairs the first column belongs to the table whose list holds
                            // the relationship. The child entry starts with the referenced column,
                            // and the parent entry starts with the foreign-key column.
                            fkRel.IncludedColumns.Add(new ColumnPair(rCol, fkDBCol.Name, targetFieldName, fieldName));
                            targetRel.IncludedColumns.Add(new ColumnPair(fkDBCol.Name, rCol, fieldName, targetFieldName));
                        }

                        // Both sides of a composite relationship share one new Guid string as
                        // CoRelationId, so they can be matched to each other later.
                        if (!isSimplePrimaryKey)
                        {
                            fkRel.Reason = RelationshipReasonTypes.Composite;
                            targetRel.Reason = RelationshipReasonTypes.Composite;

                            Guid CoRelationId = Guid.NewGuid();

                            fkRel.CoRelationId = CoRelationId.ToString();
                            targetRel.CoRelationId = fkRel.CoRelationId;
                        }

                        _ParentRelationships[fkTableFullName].Add(targetRel);
                        _ChildRelationships[targetTableFullName].Add(fkRel);
                    }
                    else
                    {
                        // The warning gives the foreign key's id, its name and the owning table's
                        // name, but not the other table.
                        this.ActivityMessages.AddWarning(string.Format("A relationship will be ignored during processing. relationship info - Id: '{0}', Name: '{1}', table: '{2}'", dbFk.ID, dbFk.Name, table.Name), "Mutually dependent entities are not allowed");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the column does not exist on the table, and otherwise the column's
        /// InPrimaryKey flag.
        /// </summary>
        private bool IsInPrimaryKey(Smo.Table targetTable, string columnName)
        {
            bool result = false;

            if (targetTable.Columns.Contains(columnName))
            {
                Smo.Column col = targetTable.Columns[columnName];

                result = col.InPrimaryKey;
            }

            return result;
        }

        /// <summary>
        /// Case-insensitive match on both name and schema among the selected user tables only. It
        /// returns the first match or null.
        /// </summary>
        private Smo.Table FindSMOTable(string name, string schema)
        {
            return _UserTables.Find(delegate (Smo.Table t)
            {
                return t.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && t.Schema.Equals(schema, StringComparison.OrdinalIgnoreCase);
            });
        }

        /// <summary>
        /// Produces "schema.table.column" using the shared static builder. For example, ("dbo",
        /// "Orders", "Id") gives "dbo.Orders.Id".
        /// </summary>
        private string GetFullColumnName(string schema, string tableName, string columnName)
        {
            string fullName = _FullNameBuilder.Append(schema).Append('.').Append(tableName).Append('.').Append(columnName).ToString();

            // Clearing the shared builder after each use keeps the next key from being appended to
            // this one.
            _FullNameBuilder.Length = 0;

            return fullName;
        }

        /// <summary>
        /// Splits an attribute value on '|' and '&amp;', trims each part and drops empty ones.
        /// Separator characters are collected in order only when more than one name results. For
        /// example, "A | B &amp; C" yields names [A, B, C] and combiners ['|', '&amp;']. "A" yields
        /// [A] with combiners null.
        /// </summary>
        private List<string> GetColumnNamesFromProcessingRequests(Attribute atr, out List<char> combiners)
        {
            List<string> names = new List<string>();
            string str = atr.Value;
            // RemoveEmptyEntries removes only zero-length pieces. Whitespace-only pieces are
            // dropped by the trim check below.
            string[] sbCols = str.Split(new char[2] { '|', '&' }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < sbCols.Length; i++)
            {
                string trm = sbCols[i];
                trm = trm.Trim();

                if (trm.Length > 0)
                {
                    names.Add(trm);
                }
            }

            // Combiners are read from the raw string, one per separator character found.
            if (names.Count > 1)
            {
                combiners = new List<char>(4);

                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];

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

            return names;
        }

        /// <summary>
        /// Handles procedures that exist in the database and also have a matching item in the
        /// selection; procedures without an item are ignored. Each becomes a StoredProcedure with
        /// InDb storage. It takes its parameters from SMO and its return table from the first
        /// result set, and is attached to its container entity or to the default DB functions
        /// entity. It runs before tables are replaced or removed, so result-set lookups can still
        /// find every table.
        /// </summary>
        private void CreateCustomSPs(List<TableView> metaTables)
        {
            if (_DBObjectSelectionModifier != null && _DBObjectSelectionModifier.StoredProcedures != null)
            {
                StringBuilder strBuilder = new StringBuilder(50);

                foreach (Smo.StoredProcedure sp in this._UserStoredProcedures)
                {
                    // Matched by name and schema against the selection items. A null result means
                    // the procedure was not selected.
                    StoredProcedureInfo objSP = (StoredProcedureInfo)SchemaObjectInfo.Find(this._DBObjectSelectionModifier.StoredProcedures.Items, sp.Name, sp.Schema);
                    bool addToEntity = true;

                    if (objSP != null)
                    {
                        DataCentricOperationTypes type = GetDBStatementType(objSP);

                        List<TableView> returnedViews;

                        // A result set that cannot be found is reported, and addToEntity is
                        // cleared. The procedure is still built but is not attached to any entity.
                        if (objSP.ResultSetTypes != null && objSP.ResultSetTypes.Count > 0)
                        {
                            returnedViews = new List<TableView>(objSP.ResultSetTypes.Count);

                            foreach (ObjectName rs in objSP.ResultSetTypes)
                            {
                                TableView tbl = FindTableView(metaTables, rs.Schema, rs.SchemaObject);

                                if (tbl != null)
                                {
                                    returnedViews.Add(tbl);
                                }
                                else
                                {
                                    ActivityMessages.AddMessage(ActivityMessageTypes.InternalError, "A Table, View or VirtualView required for the resultset was not found", 0, "TableView not in the selection", objSP.Name.ToString());
                                    addToEntity = false;
                                }
                            }
                        }
                        else
                        {
                            returnedViews = null;
                        }

                        Entity containerEntity = null;

                        ObjectName container = objSP.Container;
                        string containerEntityName = null;

                        // A container that maps to no entity, or to an empty name, leaves
                        // containerEntity null, which triggers the default-entity fallback below.
                        if (container != null)
                        {
                            containerEntityName = GetEntityName(container.Schema, container.SchemaObject);
                            if (!string.IsNullOrEmpty(containerEntityName))
                            {
                                containerEntity = GetEntity(containerEntityName);
                            }
                        }
                        else
                        {
                            ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "Call to SP created on the default Db functions entity", 0, "SP Container not set", objSP.Name.ToString());
                        }

                        // GetDefaultDBFunctionsEntity creates the default virtual view and its
                        // entity on first use. Later procedures reuse it.
                        if (containerEntity == null)
                        {
                            TableView defaultDBFunctions = GetDefaultDBFunctionsEntity();
                            containerEntityName = GetEntityName(defaultDBFunctions.Schema, defaultDBFunctions.Name);

                            if (!string.IsNullOrEmpty(containerEntityName))
                            {
                                containerEntity = GetEntity(containerEntityName);
                            }
                        }

                        ObjectName tbl1 = new ObjectName(null, null, sp.Schema, sp.Name, null, "StoredProcedure");

                        Smo.StoredProcedureParameterCollection spParameters = sp.Parameters;

                        // Parameter names are turned into column-style names using the generator's
                        // ParameterPrefix. The provider then assigns each parameter's data type
                        // from SMO.
                        List<DBParameter> inputParams = ConvertSmoParametersToMetaDataParameters(spParameters, sp.Schema);

                        // Database-specific types are mapped to the common nomenclature before the
                        // parameters are attached.
                        ReAssignDataTypesAsCommon(inputParams);

                        StoredProcedure mSP;

                        if (returnedViews != null && returnedViews.Count > 0)
                        {
                            TableView firstView = returnedViews[0];

                            bool isCachable = IsSPCachable(returnedViews);

                            // The first result set, with virtualized tables renamed, supplies the return
                            // table name. The full list, renamed alike, goes into ReturnedEntityNames.
                            List<ObjectName> resultSetNames = ProcessResultSetNames(returnedViews);
                            // resultSetNames[0] may now name a replacing view. If that view is not
                            // among metaTables, the first returned TableView is used instead for
                            // the return table name.
                            TableView primaryView = FindTableView(metaTables, resultSetNames[0].Schema, resultSetNames[0].SchemaObject) ?? firstView;
                            mSP = new StoredProcedure(tbl1.ToString(), null, type, null, primaryView.TwoPartName.ToString(), isCachable, objSP.ExecutionType);
                            mSP.ReturnedEntityNames = resultSetNames;
                        }
                        else
                        {
                            mSP = new StoredProcedure(tbl1.ToString(), null, type, null, null, false, objSP.ExecutionType);
                        }

                        // Only database procedures have their inputs made nullable.
                        // CreateVirtualSPs leaves parameter nullability as supplied.
                        SetInputTypesAsNullable(inputParams);

                        mSP.InputParameters = inputParams;
                        mSP.FunctionName = objSP.FunctionName;
                        mSP.ExecutionType = objSP.ExecutionType;
                        mSP.StatementClassification = objSP.StatementClassification;
                        // For example, a procedure named X on entity Orders gets "SP.Orders.X".
                        mSP.RootQueryId = DeriveRootQueryId(strBuilder, mSP, containerEntity);
                        mSP.Description = DatabaseObjectsProvider.GetDescription(sp.ExtendedProperties);
                        mSP.Definition = objSP.Definition;
                        // Procedures that exist in the database are stored as InDb.
                        // Those defined only by text in the selection are External (kept with the virtual procedures).
                        mSP.ProcedureStorageType = ProcedureStorageTypes.InDb;

                        if (string.IsNullOrEmpty(mSP.FunctionName))
                        {
                            this.ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "The Custom Stored Procedure was not assigned a FunctionName. The generated name is likely to be misleading.",
                                0, "FunctionName property was not set", objSP.Name.ToString());
                        }

                        if (mSP.ExecutionType == CommandExecutionTypes.Unknown)
                        {
                            this.ActivityMessages.AddMessage(ActivityMessageTypes.Warning,
                                "The Custom Stored Procedure was not assigned an ExecutionType. This may lead to runtime errors.", 0,
                                "ExecutionType property was not set", objSP.Name.ToString());
                        }

                        SetSystemReturnType(objSP, mSP);

                        // A procedure is added only when both an entity was resolved and every
                        // result set was found.
                        if (containerEntity != null)
                        {
                            if (addToEntity)
                            {
                                containerEntity.StoredProcedures.Add(mSP);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks every non-output parameter nullable. Output parameters keep their setting. A null
        /// or empty list does nothing.
        /// </summary>
        private void SetInputTypesAsNullable(List<DBParameter> dbParams)
        {
            if (dbParams != null && dbParams.Count > 0)
            {
                foreach (DBParameter param in dbParams)
                {
                    if (!param.IsOutput)
                    {
                        param.IsNullable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles selection items that carry a Definition, whether or not a database procedure of
        /// that name exists. Each becomes a StoredProcedure with External storage. Apart from the
        /// source of parameters and description, the steps mirror CreateCustomSPs. An item that
        /// CreateCustomSPs already matched to a database procedure is processed here too if it has
        /// a Definition.
        /// </summary>
        private void CreateVirtualSPs(List<TableView> metaTables)
        {
            if (_DBObjectSelectionModifier != null && _DBObjectSelectionModifier.StoredProcedures != null)
            {
                StringBuilder strBuilder = new StringBuilder(50);

                foreach (StoredProcedureInfo objSP in _DBObjectSelectionModifier.StoredProcedures.Items)
                {
                    bool addToEntity = true;

                    // Items without a Definition are left to CreateCustomSPs.
                    if (objSP != null && !string.IsNullOrEmpty(objSP.Definition))
                    {
                        DataCentricOperationTypes type = GetDBStatementType(objSP);
                        List<TableView> returnedViews;

                        if (objSP.ResultSetTypes != null && objSP.ResultSetTypes.Count > 0)
                        {
                            returnedViews = new List<TableView>(objSP.ResultSetTypes.Count);

                            foreach (ObjectName rs in objSP.ResultSetTypes)
                            {
                                TableView view = FindTableView(metaTables, rs.Schema, rs.SchemaObject);

                                if (view != null)
                                {
                                    returnedViews.Add(view);
                                }
                                else
                                {
                                    ActivityMessages.AddMessage(ActivityMessageTypes.InternalError, "A Table, View or VirtualView required for the resultset was not found", 0, "TableView not in the selection", objSP.Name.ToString());
                                    addToEntity = false;
                                }
                            }
                        }
                        else
                        {
                            returnedViews = null;
                        }

                        Entity containingEntity = null;

                        ObjectName container = objSP.Container;
                        string containerEntityName = null;

                        if (container != null)
                        {
                            containerEntityName = GetEntityName(container.Schema, container.SchemaObject);
                            if (!string.IsNullOrEmpty(containerEntityName))
                            {
                                containingEntity = GetEntity(containerEntityName);
                            }
                        }
                        else
                        {
                            ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "Call to SP created on the default Db functions entity", 0, "SP Container not set", objSP.Name.ToString());
                        }

                        if (containingEntity == null)
                        {
                            TableView defaultDBFunctions = GetDefaultDBFunctionsEntity();

                            containerEntityName = GetEntityName(defaultDBFunctions.Schema, defaultDBFunctions.Name);

                            if (!string.IsNullOrEmpty(containerEntityName))
                            {
                                containingEntity = GetEntity(containerEntityName);
                            }
                        }

                        ObjectName tbl1 = new ObjectName(null, null, objSP.Name.Schema, objSP.Name.SchemaObject, null, "StoredProcedure");

                        // The selection item's own parameter list is used, not a copy, so the type
                        // remapping below changes the item's DBParameter objects in place.
                        List<DBParameter> inputParams = objSP.Parameters;

                        ReAssignDataTypesAsCommon(inputParams);

                        StoredProcedure mSP;

                        if (returnedViews != null && returnedViews.Count > 0)
                        {
                            TableView firstView = returnedViews[0];

                            bool isCachable = IsSPCachable(returnedViews);

                            List<ObjectName> resultSetNames = ProcessResultSetNames(returnedViews);
                            TableView primaryView = FindTableView(metaTables, resultSetNames[0].Schema, resultSetNames[0].SchemaObject) ?? firstView;
                            mSP = new StoredProcedure(tbl1.ToString(), null, type, null, primaryView.TwoPartName.ToString(), isCachable, objSP.ExecutionType);
                            mSP.ReturnedEntityNames = resultSetNames;
                        }
                        else
                        {
                            mSP = new StoredProcedure(tbl1.ToString(), null, type, null, null, false, objSP.ExecutionType);
                        }

                        mSP.InputParameters = inputParams;
                        mSP.FunctionName = objSP.FunctionName;
                        mSP.ExecutionType = objSP.ExecutionType;
                        mSP.StatementClassification = objSP.StatementClassification;
                        mSP.RootQueryId = DeriveRootQueryId(strBuilder, mSP, containingEntity);
                        mSP.Description = objSP.Description;
                        mSP.Definition = objSP.Definition;
                        // External marks procedures defined only by text in the selection, as
                        // opposed to InDb ones found in the database.
                        mSP.ProcedureStorageType = ProcedureStorageTypes.External;

                        if (string.IsNullOrEmpty(mSP.FunctionName))
                        {
                            this.ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "The Custom Stored Procedure was not assigned a FunctionName. The generated name is likely to be misleading.",
                                0, "FunctionName property was not set", objSP.Name.ToString());
                        }

                        if (mSP.ExecutionType == CommandExecutionTypes.Unknown)
                        {
                            this.ActivityMessages.AddMessage(ActivityMessageTypes.Warning,
                                "The Custom Stored Procedure was not assigned an ExecutionType. This may lead to runtime errors.", 0,
                                "ExecutionType property was not set", objSP.Name.ToString());
                        }

                        SetSystemReturnType(objSP, mSP);

                        // As for database procedures, attachment needs both a resolved entity and
                        // all result sets found.
                        if (containingEntity != null)
                        {
                            if (addToEntity)
                            {
                                containingEntity.StoredProcedures.Add(mSP);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A procedure returning more than one result set is never cached. With exactly one, it
        /// follows that view's EnableCaching. Callers pass only non-empty lists.
        /// </summary>
        private static bool IsSPCachable(List<TableView> returnedViews)
        {
            bool isCachable;

            if (returnedViews.Count > 1)
            {
                isCachable = false;
            }
            else
            {
                isCachable = returnedViews[0].EnableCaching;
            }

            return isCachable;
        }

        /// <summary>
        /// Turns the returned TableViews into schema-qualified names and substitutes each replaced
        /// table with its replacing view. For example, if dbo.Orders is replaced by dbo.vOrders, a
        /// result set of dbo.Orders is reported as dbo.vOrders.
        /// </summary>
        private List<ObjectName> ProcessResultSetNames(List<TableView> returnedViews)
        {
            List<ObjectName> entityNames = returnedViews.ConvertAll(tv =>
            {
                return new ObjectName(null, null, tv.Schema, tv.Name, null, null);
            });

            // we need to check and remove those stored procedures that return 'virtualized views' and replace them with their respective tables
            for (int i = 0; i < entityNames.Count; i++)
            {
                ObjectName name = entityNames[i];
                // Every replacement pair is checked with ordinal comparison. If several pairs
                // match one name, the last match wins.
                foreach (KeyValuePair<ObjectName, ObjectName> replacementPair in this._TablesToReplace)
                {
                    ObjectName themTable = replacementPair.Key;
                    ObjectName targetTabe = replacementPair.Value;

                    if (name.SchemaObject.Equals(themTable.SchemaObject, StringComparison.Ordinal) && name.Schema.Equals(themTable.Schema, StringComparison.Ordinal))
                    {
                        entityNames[i] = targetTabe;
                    }
                }
            }

            return entityNames;
        }

        /// <summary>
        /// Builds "SP.&lt;entity&gt;.&lt;procedure name&gt;" in the caller's reusable builder,
        /// which is cleared first. A null container appends nothing, giving "SP..&lt;name&gt;".
        /// </summary>
        private static string DeriveRootQueryId(StringBuilder textBuilder, StoredProcedure metaSp, Entity containingEntity)
        {
            string str1 = containingEntity == null ? null : containingEntity.Name;
            textBuilder.Length = 0;
            return textBuilder.Append("SP").Append('.').Append(str1).Append('.').Append(metaSp.Name).ToString();
        }

        /// <summary>
        /// An XmlReader procedure with no return type given defaults to System.Xml.XmlReader and is
        /// flagged as using a system return type. Otherwise both values are copied from the
        /// selection item.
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

        /// <summary>
        /// Maps the execution type to an operation type. ExecuteNonQuery maps to CustomNonQuery,
        /// ExecuteScalar to CustomNonQueryWithRowCount, and ExecuteXmlReader to
        /// CustomNonQueryWithRowsAffected. Any other type maps to ResolvedTertiaryQueryPaged for
        /// paged queries and to CustomQuery otherwise.
        /// </summary>
        private static DataCentricOperationTypes GetDBStatementType(StoredProcedureInfo objSP)
        {
            DataCentricOperationTypes type;

            switch (objSP.ExecutionType)
            {
                case CommandExecutionTypes.ExecuteNonQuery:
                    type = DataCentricOperationTypes.CustomNonQuery;
                    break;
                case CommandExecutionTypes.ExecuteScalar:
                    type = DataCentricOperationTypes.CustomNonQueryWithRowCount;
                    break;
                case CommandExecutionTypes.ExecuteXmlReader:
                    type = DataCentricOperationTypes.CustomNonQueryWithRowsAffected;
                    break;
                default:
                    type = objSP.IsPagedQuery ? DataCentricOperationTypes.ResolvedTertiaryQueryPaged : DataCentricOperationTypes.CustomQuery;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Creates one DBParameter per SMO parameter, in the collection's order. Each keeps the
        /// original name and output flag, and its description comes from extended properties. The
        /// size is first set to -1 and then overwritten by the provider's data-type assignment.
        /// </summary>
        private List<DBParameter> ConvertSmoParametersToMetaDataParameters(Smo.StoredProcedureParameterCollection sps, string schema)
        {
            Smo.StoredProcedureParameter[] spArray = ObjectInfoCollection<Smo.StoredProcedureParameter>.ConvertToArray(sps);

            List<DBParameter> inputParams = new List<DBParameter>(spArray.Length);

            foreach (Smo.StoredProcedureParameter spc in spArray)
            {
                // The same column-style name is used both as the parameter's name and as its field
                // name.
                string calmName = DBParameter.ConvertToColumnName(spc.Name, ParameterPrefix);

                DBParameter metaParm = new DBParameter(calmName, spc.DataType.Name, -1, spc.Name, spc.IsOutputParameter,
                    false, false, false, false, calmName, false, DatabaseObjectsProvider.GetDescription(spc.ExtendedProperties), false, SimpleSearchabilityTypes.None,
                    schema, null, null, null, null, ParameterPrefix, false);

                // The SMO data type is applied after construction. The name passed to the
                // constructor is only the type's name.
                _DBEngine.DBProvider.AssignDataType(metaParm, spc.DataType);

                inputParams.Add(metaParm);
            }
            return inputParams;
        }

        /// <summary>
        /// The main build pass. Tables, views and virtual views are converted in that order. Then
        /// primary keys are copied to virtualizing views, and custom and virtual stored procedures
        /// are attached. After that, replaced tables are rewired and removed, processing requests
        /// are applied across tables, and inheritance chains are resolved. Procedures come before
        /// replacement and removal, so result-set lookups still see every TableView. The working
        /// fields are nulled at the end, so this runs only through the _IsPopulated guard.
        /// </summary>
        private List<TableView> CreateMetaDataTables()
        {
            List<TableView> metaTables = new List<TableView>();

            if (_UserTables != null)
            {
                foreach (Smo.Table dbTable in _UserTables)
                {
                    Entity dbEntity;

                    TableView metaTable = CreateMetaDataTableView(dbTable, TableViewTypes.DBTable, out dbEntity);

                    metaTable.Type = TableViewTypes.DBTable;
                    // Tables take the provider's quote characters, overwriting the '[' and ']' set
                    // in CreateMetaDataTableView. Views and virtual views keep the brackets.
                    metaTable.IdentifierQuoteOpen = DbIdentifierQuoteOpenChar[0];
                    metaTable.IdentifierQuoteClose = DbIdentifierQuoteCloseChar[0];
                    ReAssignDataTypesAsCommon(metaTable.Columns); // now that common data types have replaced their db counterparts, the processors dealing with db specific types are no longer required
                    dbEntity.Tables.Add(metaTable);
                    metaTables.Add(metaTable);
                }
            }

            if (_UserViews != null)
            {
                foreach (Smo.View dbView in _UserViews)
                {
                    Entity dbEntity;

                    TableView metaView = CreateMetaDataTableView(dbView, TableViewTypes.DBView, out dbEntity);

                    metaView.Type = TableViewTypes.DBView;
                    ReAssignDataTypesAsCommon(metaView.Columns); // now that common data types have replaced their db counterparts, the processors dealing with db specific types are no longer required
                    dbEntity.Tables.Add(metaView);
                    metaTables.Add(metaView);
                }
            }

            if (_VirtualViews != null)
            {
                foreach (DataView<DataColumn> vDBView in _VirtualViews)
                {
                    Entity dbEntity;

                    TableView metaVirtualView = CreateMetaDataTableView(vDBView, out dbEntity);
                    metaVirtualView.Type = TableViewTypes.VirtualView;

                    ReAssignDataTypesAsCommon(metaVirtualView.Columns); // now that common data types have replaced their db counterparts, the processors dealing with db specific types are no longer required
                    dbEntity.Tables.Add(metaVirtualView);
                    metaTables.Add(metaVirtualView);
                }
            }

            // This must run after all three kinds of objects exist, because it matches virtual
            // views against tables in the same list.
            TransferTableViewKeys(metaTables);

            CreateCustomSPs(metaTables);
            CreateVirtualSPs(metaTables);

            // Relationships on every remaining TableView are renamed to point at the replacing
            // view before the replaced tables are dropped.
            ReplaceOutgoingTablesInRelationships(metaTables);

            // Runs after the procedure steps, so procedure result sets were already renamed
            // through ProcessResultSetNames.
            RemoveReplacedTablesAndEntities(metaTables);

            // Each table is enriched with the full list in view, so requests on one table can
            // refer to others.
            foreach (TableView mTable in metaTables)
            {
                mTable.PostProcessEnrichTableWithProcessingRequests(this.ActivityMessages, metaTables.ConvertAll(p => (DataView<DataColumn>)p));
            }

            // Hierarchies are built for every table before any InheritanceInfo is cleared.
            // GetInheritanceHierarchy follows other tables' InheritanceInfo, so clearing it during
            // this loop would cut chains for tables that come later.
            foreach (TableView metaTable in metaTables)
            {
                if (metaTable.InheritanceInfo != null)
                {
                    metaTable.InheritanceHierarchy = GetInheritanceHierarchy(metaTable.InheritanceInfo, metaTables);
                }
            }

            foreach (TableView metaTable in metaTables)
            {
                metaTable.InheritanceInfo = null;
            }

            // Runs once, after every TableView has been assigned its group.
            _EntityGroupsManager.EnsureTableGroupMaxCapacity();

            // After this point the maps and object lists are null, so none of the lookup helpers
            // may be called again on this instance.
            DeReferenceMetadataCreationObjects();

            return metaTables;
        }

        /// <summary>
        /// For every replaced table, removes its entity from the model and its TableView from the
        /// list. Entries are matched by ordinal name and schema.
        /// </summary>
        private void RemoveReplacedTablesAndEntities(List<TableView> metaTables)
        {
            foreach (KeyValuePair<ObjectName, ObjectName> replacementPair in this._TablesToReplace)
            {
                ObjectName themTable = replacementPair.Key;

                string dbEntityName = GetEntityName(themTable.Schema, themTable.SchemaObject);

                Entity entity = GetEntity(dbEntityName);

                EntityModel.Entities.Remove(entity); // remove entity that its supposed to be replaced

                // remove tables we do not want
                for (int i = metaTables.Count - 1; i >= 0; i--)
                {
                    // The loop walks backwards, so RemoveAt does not shift indexes that have not
                    // been visited yet.
                    TableView item = metaTables[i];

                    if (item.Name.Equals(themTable.SchemaObject, StringComparison.Ordinal) && item.Schema.Equals(themTable.Schema, StringComparison.Ordinal))
                    {
                        metaTables.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// For every replaced table, every TableView's relationships are rewritten. Entries naming
        /// the table get the view's name and schema. Entries naming the table's entity get the
        /// view's entity name. Both checks are made independently on each entry.
        /// </summary>
        private void ReplaceOutgoingTablesInRelationships(List<TableView> metaTables)
        {
            foreach (KeyValuePair<ObjectName, ObjectName> replacementPair in this._TablesToReplace)
            {
                ObjectName themTable = replacementPair.Key;
                ObjectName targetTabe = replacementPair.Value;

                string dbEntityName = GetEntityName(themTable.Schema, themTable.SchemaObject);
                string newEntityName = GetEntityName(targetTabe.Schema, targetTabe.SchemaObject);

                // Relationship objects are changed in place. A list shared between several
                // TableViews is updated for all of them.
                foreach (TableView tbl in metaTables)
                {
                    if (tbl.ParentRelationships != null)
                    {
                        foreach (DBRelationship rel in tbl.ParentRelationships)
                        {
                            if (rel.TableName.Equals(themTable.SchemaObject, StringComparison.Ordinal) && rel.TableSchema.Equals(themTable.Schema, StringComparison.Ordinal))
                            {
                                rel.TableName = targetTabe.SchemaObject;
                                rel.TableSchema = targetTabe.Schema;
                            }

                            // For example, with entity "Orders" replaced by "vOrders", every
                            // relationship whose EntityName is "Orders" becomes "vOrders".
                            if (rel.EntityName.Equals(dbEntityName, StringComparison.Ordinal)) // its meant to be represented in the list
                            {
                                rel.EntityName = newEntityName;
                            }
                        }
                    }

                    if (tbl.ChildRelationships != null)
                    {
                        foreach (DBRelationship rel in tbl.ChildRelationships)
                        {
                            if (rel.TableName.Equals(themTable.SchemaObject, StringComparison.Ordinal) && rel.TableSchema.Equals(themTable.Schema, StringComparison.Ordinal))
                            {
                                rel.TableName = targetTabe.SchemaObject;
                                rel.TableSchema = targetTabe.Schema;
                            }

                            if (rel.EntityName.Equals(dbEntityName, StringComparison.Ordinal)) // its meant to be represented in the list
                            {
                                rel.EntityName = newEntityName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an empty virtual view with the given name and schema, builds its TableView and
        /// entity, and adds the view to that entity. An empty or null name or schema fails argument
        /// validation.
        /// </summary>
        private TableView CreateDefaultNamedEntity(string name, string schema)
        {
            InputValidator.ArgumentNullOrEmptyCheck(name);
            InputValidator.ArgumentNullOrEmptyCheck(schema);

            DataView<DataColumn> g = new DataView<DataColumn>(name, schema);

            Entity entity;

            TableView gg = CreateMetaDataTableView(g, out entity);

            gg.Type = TableViewTypes.VirtualView;

            entity.Tables.Add(gg);

            return gg;
        }

        /// <summary>
        /// Looks up the default functions table in the dbo schema and creates it on the first miss.
        /// Later callers get the same table from the model.
        /// </summary>
        private TableView GetDefaultDBFunctionsEntity()
        {
            TableView defaultDBFunctionsEntity = EntityModel.FindTable(NAME_DEFAULT_DBFUNCTIONS, TEXT_DBO);

            if (defaultDBFunctionsEntity == null)
            {
                defaultDBFunctionsEntity = CreateDefaultNamedEntity(NAME_DEFAULT_DBFUNCTIONS, TEXT_DBO);
            }

            return defaultDBFunctionsEntity;
        }

        /// <summary>
        /// Builds a TableView from a database table or view. Group, searchability, primary key,
        /// relationships and processing requests are set first. Then default Insert/Update/Delete
        /// flags are applied, and per-column flags, aliases and requests are resolved. The
        /// table-level Insert and Update flags are then lowered to false if any column allows that
        /// operation.
        /// </summary>
        private TableView CreateMetaDataTableView(Smo.TableViewBase t, TableViewTypes type, out Entity entity)
        {
            TableView metaTable = null;

            string tableDBName = GetEntityName(t.Schema, t.Name);

            entity = GetEntity(tableDBName);

            DataView<DataColumn> dbView = _DBEngine.DBProvider.DeriveMetaData(t);

            metaTable = new TableView(dbView);
            // The group is assigned right after construction, before any processing request is
            // applied.
            _EntityGroupsManager.AssignGroupName(metaTable, entity);

            SetSimpleSearchabilityValue(metaTable);

            metaTable.ParentEntityName = tableDBName;
            // The primary key of a database object comes from the provider, whereas virtual views
            // derive it from their columns' InPrimaryKey flags.
            metaTable.PrimaryKey = _DBEngine.DBProvider.FindPrimaryKeys(t);

            // The lists attached here are the shared ones from the relationship maps. Later
            // rewiring of those lists shows up on this table.
            AttachRelationshipsToMetaTable(metaTable);

            metaTable.ProcessingRequests = GetTableProcessingRequest(t.Schema, t.Name);
            metaTable.EnrichTableWithProcessingRequests(this.ActivityMessages);

            bool insretDis, updateDis;

            // Flags left unset by processing requests default to read-only (true) for views and to
            // writable (false) for tables. Explicit values are never overridden.
            if (type == TableViewTypes.DBView)
            {
                if (!metaTable.UpdateDisabled.HasValue)
                {
                    metaTable.UpdateDisabled = true;
                }

                if (!metaTable.InsertDisabled.HasValue)
                {
                    metaTable.InsertDisabled = true;
                }

                if (!metaTable.DeleteDisabled.HasValue)
                {
                    metaTable.DeleteDisabled = true;
                }
            }
            else
            {
                if (!metaTable.UpdateDisabled.HasValue)
                {
                    metaTable.UpdateDisabled = false;
                }

                if (!metaTable.InsertDisabled.HasValue)
                {
                    metaTable.InsertDisabled = false;
                }

                if (!metaTable.DeleteDisabled.HasValue)
                {
                    metaTable.DeleteDisabled = false;
                }
            }

            // After the defaults above, all three flags have values, so reading .Value cannot
            // fail.
            insretDis = metaTable.InsertDisabled.Value;
            updateDis = metaTable.UpdateDisabled.Value;

            // derive values based on custom properties
            foreach (DataColumn mCol in metaTable.Columns)
            {
                // Column requests are applied before the defaults below, so an explicit column
                // flag set by a request survives.
                mCol.ProcessingRequests = GetColumnProcessingRequest(metaTable.Schema, metaTable.Name, mCol.Name);
                mCol.Alias = GetFieldName(metaTable.Schema, metaTable.Name, mCol.Name);

                if (mCol.ProcessingRequests != null && mCol.ProcessingRequests.Count > 0)
                {
                    mCol.EnrichColumnWithProcessingRequests(this.ActivityMessages);
                }

                // Columns that are still unset inherit the table-level value.
                if (!mCol.UpdateDisabled.HasValue)
                {
                    mCol.UpdateDisabled = updateDis;
                }

                if (!mCol.InsertDisabled.HasValue)
                {
                    mCol.InsertDisabled = insretDis;
                }
            }

            // For example, a view defaults UpdateDisabled to true. If one column has
            // UpdateDisabled set to false by a request, updateDis turns false and the view's
            // UpdateDisabled becomes false. The loop stops early once both flags are false.
            foreach (DataColumn mCol in metaTable.Columns)
            {
                if (insretDis)
                {
                    if (!mCol.InsertDisabled.Value)
                    {
                        insretDis = false;
                    }
                }

                if (updateDis)
                {
                    if (!mCol.UpdateDisabled.Value)
                    {
                        updateDis = false;

                        if (!insretDis)
                        {
                            break;
                        }
                    }
                }
            }

            // Table flags are only ever lowered to false here. A table whose columns are all
            // disabled keeps its existing flag value.
            if (!updateDis)
            {
                metaTable.UpdateDisabled = updateDis;
            }

            if (!insretDis)
            {
                metaTable.InsertDisabled = insretDis;
            }

            // Brackets are set for every object built here. CreateMetaDataTables later overwrites
            // them for tables only.
            metaTable.IdentifierQuoteOpen = '[';
            metaTable.IdentifierQuoteClose = ']';

            return metaTable;
        }

        /// <summary>
        /// Builds a TableView from an in-memory view definition, such as a virtual view or the
        /// default functions entity. The primary key is read from columns flagged InPrimaryKey.
        /// Insert, update and delete defaults and searchability are not applied here. Column
        /// aliases already present are kept.
        /// </summary>
        private TableView CreateMetaDataTableView(DataView<DataColumn> t, out Entity entity)
        {
            TableView mTable = null;

            string schema = t.Schema;
            string name = t.Name;

            string dbEntityName = GetEntityName(schema, name);

            entity = GetEntity(dbEntityName);

            mTable = new TableView(t);
            _EntityGroupsManager.AssignGroupName(mTable, entity);

            mTable.ParentEntityName = dbEntityName;
            // Here the key consists of the names of the columns whose InPrimaryKey flag is set, in
            // column order.
            mTable.PrimaryKey = this.FindPrimaryKeys(mTable.Columns);

            AttachRelationshipsToMetaTable(mTable);

            mTable.ProcessingRequests = GetTableProcessingRequest(schema, name);

            mTable.AssignRefTypeInfo();

            foreach (DataColumn mCol in mTable.Columns)
            {
                // A column with no alias gets a safe identifier built from its DataSourceName, not
                // from its Name.
                if (string.IsNullOrEmpty(mCol.Alias))
                {
                    mCol.Alias = CLRNamingManager.GetSafeIdentifier(mCol.DataSourceName);
                }
            }

            mTable.IdentifierQuoteOpen = '[';
            mTable.IdentifierQuoteClose = ']';

            return mTable;
        }

        /// <summary>
        /// Returns the names of the columns flagged InPrimaryKey, in list order. The result is
        /// empty when none are flagged.
        /// </summary>
        private List<string> FindPrimaryKeys<T>(IList<T> list) where T : DataColumn
        {
            List<string> pkNames = new List<string>(2);

            foreach (T mCol in list)
            {
                if (mCol.InPrimaryKey)
                {
                    pkNames.Add(mCol.Name);
                }
            }

            return pkNames;
        }

        /// <summary>
        /// Releases the inputs and lookup maps once the model exists. _VirtualViews and
        /// _PropertyManager are not cleared. Any helper that reads a nulled field would throw
        /// NullReferenceException afterwards.
        /// </summary>
        private void DeReferenceMetadataCreationObjects()
        {
            this._TablesToReplace = null;
            this._DBEngine = null;
            this._UserTables = null;
            this._ParentRelationships = null;
            this._ChildRelationships = null;
            this._TableProcessingRequestMap = null;
            this._TableNameToEntityName = null;
            this._ColumnNameToFieldName = null;
            this._ColumnProcessingRequestMap = null;
            this._EntityGroupsManager = null;
            this._UserViews = null;
            this._DBObjectSelectionModifier = null;
            this._UserStoredProcedures = null;
        }

        /// <summary>
        /// Splits the PersistentStorage processing request into its insertable, updateable and deleteable parts.
        /// </summary>
        /// <param name="processingRequest">a string in the form of three '|' separated values e.g. 'insertable|updateable|deleteable'</param>
        /// <param name="activityMessages"></param>
        /// <param name="insertable"></param>
        /// <param name="updateable"></param>
        /// <param name="deleteable"></param>
        /// <returns></returns>
        private static bool GetPersistentStorageProcessingRequest(string processingRequest, ActivityMessages<string> activityMessages, out string insertable, out string updateable, out string deleteable)
        {
            bool result = false;

            if (string.IsNullOrEmpty(processingRequest))
            {
                insertable = null;
                updateable = null;
                deleteable = null;
            }
            else
            {
                // For example, "true|false|true" gives the three parts and returns true.
                // "true|false" logs an internal error, sets all three outputs to null and returns
                // false.
                string[] arr = processingRequest.Split('|');

                if (arr.Length != 3)
                {
                    activityMessages.AddMessage(ActivityMessageTypes.InternalError, "The PersistentStorage ProcessingRequest is invalid", 0, "The count of the values was unexpected", processingRequest);

                    insertable = null;
                    updateable = null;
                    deleteable = null;
                }
                else
                {
                    insertable = arr[0];
                    updateable = arr[1];
                    deleteable = arr[2];

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets each column's SimpleSearchability from the column alone.
        /// </summary>
        private void SetSimpleSearchabilityValue(TableView metaTable)
        {
            foreach (DataColumn metaCol in metaTable.Columns)
            {
                metaCol.SimpleSearchability = SearchAbility.DetermineSimpleSearchability(metaCol);
            }
        }

        /// <summary>
        /// The guard makes CreateMetaDataTables run once. Later calls return the model built by the
        /// first call.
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

        #region InheritanceHierarchy

        /// <summary>
        /// Walks upward from the sub table, following each InheritedTable to a TableView with the
        /// same name and schema (ordinal comparison). Each match appends the table to
        /// TableHierarchy and the link's relationship to RelationHierarchy, and queues the matched
        /// table's own InheritanceInfo. For example, C inherits B and B inherits A: TableHierarchy
        /// becomes [C, B, A] and RelationHierarchy becomes [C→B, B→A]. The walk ends when a reached
        /// table has no InheritanceInfo.
        /// </summary>
        private static TableInheritanceHierarchy GetInheritanceHierarchy<T>(TableInheritanceInfo inheritanceInfo, IEnumerable<T> allTable) where T : DataView<DataColumn>
        {
            InputValidator.ArgumentNullCheck(allTable, "allTable");

            TableInheritanceHierarchy inheritanceHierarchy = new TableInheritanceHierarchy();

            inheritanceHierarchy.TableHierarchy = new List<ObjectName>(6);
            inheritanceHierarchy.RelationHierarchy = new List<DBRelationship>(5);

            inheritanceHierarchy.OwnerObject = inheritanceInfo.SubTable;

            inheritanceHierarchy.TableHierarchy.Add(inheritanceInfo.SubTable);

            List<TableInheritanceInfo> inhtList = new List<TableInheritanceInfo>(6);

            inhtList.Add(inheritanceInfo);

            // inhtList grows while it is being iterated, and Count is re-read on each pass, so
            // newly queued links are visited in the same loop.
            for (int i = 0; i < inhtList.Count; i++)
            {
                foreach (T table in allTable)
                {
                    DataView<DataColumn> dTable = (DataView<DataColumn>)table;
                    TableInheritanceInfo tInheritanceInfo = inhtList[i];
                    ObjectName refTable = tInheritanceInfo.InheritedTable;

                    if (refTable.SchemaObject.Equals(dTable.Name, StringComparison.Ordinal) && refTable.Schema.Equals(dTable.Schema, StringComparison.Ordinal))
                    {
                        inheritanceHierarchy.TableHierarchy.Add(new ObjectName(dTable, dTable.Type.ToString()));
                        inheritanceHierarchy.RelationHierarchy.Add(tInheritanceInfo.Relationship);

                        if (dTable.InheritanceInfo != null)
                        {
                            inhtList.Add(dTable.InheritanceInfo);
                        }
                    }
                }
            }

            return inheritanceHierarchy;
        }

        #endregion InheritanceHierarchy

        /// <summary>
        /// Constants come from the active generation manager rather than being loaded by this
        /// engine.
        /// </summary>
        protected override DynamicConstantsProvider LoadConstants()
        {
            return GenerationManager.ActiveManager.DynamicConstants;
        }

        /// <summary>
        /// Rewrites each column's DataType from the SQL Server type to the common type and marks
        /// its nomenclature as Common. A null sequence does nothing. Objects are changed in place.
        /// </summary>
        protected void ReAssignDataTypesAsCommon<T>(IEnumerable<T> dataColumns) where T : DataColumn
        {
            if (dataColumns != null)
            {
                string nomenclatureName = TypeMapper.TypeNomenclatureTypes.Common.ToString();

                foreach (T mCol in dataColumns)
                {
                    // The mapping assumes the incoming type is a SQL Server type. Calling this
                    // twice on the same column would feed an already common type back into the
                    // mapper.
                    mCol.DataType = TypeMapper.SQLServerDBTypeToCommonDBType(mCol.DataType);
                    mCol.TypeNomenclature = nomenclatureName;
                }
            }
        }

        protected void AttachRelationshipsToMetaTable(List<TableView> metaTables)
        {
            foreach (TableView mTable in metaTables)
            {
                AttachRelationshipsToMetaTable(mTable);
            }
        }

        /// <summary>
        /// Assigns the table's parent and child lists by "schema.name" key. A table with no entry
        /// keeps whatever lists it already had.
        /// </summary>
        protected void AttachRelationshipsToMetaTable(TableView mTable)
        {
            string fullName = GetFullTableName(mTable.Name, mTable.Schema);

            // The list object itself is assigned, so all later changes to it show up on this
            // TableView.
            if (_ParentRelationships.ContainsKey(fullName))
            {
                List<DBRelationship> parentRelationships = _ParentRelationships[fullName];

                if (parentRelationships != null)
                {
                    mTable.ParentRelationships = parentRelationships;
                }
            }

            if (_ChildRelationships.ContainsKey(fullName))
            {
                List<DBRelationship> childRelationships = _ChildRelationships[fullName];

                if (childRelationships != null)
                {
                    mTable.ChildRelationships = childRelationships;
                }
            }
        }

        /// <summary>
        /// Produces "schema.name" in the shared static builder, for example ("Orders", "dbo") gives
        /// "dbo.Orders". The name comes first in the parameters even though the schema comes first
        /// in the result.
        /// </summary>
        public static string GetFullTableName(string Name, string schema)
        {
            string fullName = _FullNameBuilder.Append(schema).Append('.').Append(Name).ToString();

            _FullNameBuilder.Length = 0;

            return fullName;
        }

        /// <summary>
        /// Returns "schema.name" followed by the postfix, for example "dbo.Orders_Log" for postfix
        /// "_Log". A null TableView throws ArgumentException without a parameter name.
        /// </summary>
        public virtual StringBuilder GetObjectName(TableView t, string postfix)
        {
            if (t == null)
            {
                throw new ArgumentException();
            }

            StringBuilder str = new StringBuilder(200).Append(t.Schema).Append('.').Append(t.Name);

            return str.Append(postfix);
        }

        public string ActiveDBName
        {
            get
            {
                return this.EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName);
            }
        }

        /// <summary>
        /// Ensures the model is built, then returns an empty list. It is virtual, so a subclass can
        /// supply statements.
        /// </summary>
        public virtual List<OutputStatement> GetStatements()
        {
            CreateEntityModel();

            return new List<OutputStatement>(0);
        }

        /// <summary>
        /// The first call triggers the whole build. Later calls return the same EntityModel.
        /// </summary>
        public EntityModel GetSource()
        {
            return CreateEntityModel();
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
        /// Times the statement step and records it in the model's GeneratorActivities, using an
        /// empty Guid as the id. Because GetStatements builds the model, the recorded time includes
        /// the model build on the first call.
        /// </summary>
        public List<IPersistanceAttribute> GetPersistanceAttributes()
        {
            GeneratorActivity generActivity = new GeneratorActivity(EngineName.ToString(), Guid.Empty);
            generActivity.StartTime = DateTime.UtcNow;

            List<OutputStatement> statements = this.GetStatements();

            generActivity.EndTime = DateTime.UtcNow;

            EntityModel.GeneratorActivities.Add(generActivity);

            return statements.ConvertAll<IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute);
        }

        /// <summary>
        /// Serializes the accumulated activity messages to UTF-8 XML each time the property is
        /// read. They are wrapped as an output named "&lt;EngineName&gt;Messages.Xml", for example
        /// "SqlEntityModelGenerator" followed by "Messages.Xml".
        /// </summary>
        public IPersistanceAttribute Message
        {
            get
            {
                string fileName = EngineName.ToString() + "Messages.Xml";
                string messages = AlleNor.Serialization.XmlSerializer.SerializeToUTF8(this._ActivityMessages);

                return new OutputStatement(messages, fileName, fileName, null);
            }
        }
    }
}
