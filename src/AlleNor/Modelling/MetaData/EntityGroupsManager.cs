/*
 * Gives each generated entity a group name, taken from its table's schema (or that schema's alias)
 * or from a configured list of named table groups, and collects the entities into named groups.
 * The constructor reads a TableGroupInfo once and turns it into flags that choose among these
 * paths. AssignGroupName is then called once per table and entity. After all entities are
 * processed, EnsureTableGroupMaxCapacity renames the entities in any group that holds more than
 * the capacity. GetSchemaAlias maps a schema through the alias list and returns null for the DBMS
 * default schema, so tables in that schema get no group name.
 */
using System;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    using AlleNor;
    using AlleNor.Collections;
    using AlleNor.DBMS.MetaData;
    using AlleNor.Modelling.Generators;
    using AlleNor.Modelling.GenerationManagement;

    public class EntityGroupsManager
    {
        /// <summary>
        /// An overflowing entity with a null group name gets this as the base of its new name, so
        /// it becomes "Base1", "Base2" and so on.
        /// </summary>
        public const string TEXT_DEFAULT_OVERFLOW_GROUPNAME = "Base";
        private ActivityMessages<string> _ActivityMessages;
        private NamedGroups<Entity> _EntityGroups;
        private bool _AssignGroupNameDirectly;
        private bool _CreateLogicalGroups;
        private bool _UseSchemaToCreateLogicalGroups;
        /// <summary>
        /// A value of -1 means there is no limit. The constructor stores any configured value below
        /// 1 as -1, so only positive limits are ever enforced.
        /// </summary>
        private int _TableGroupMaxCapacity;
        private TableViewIdentifierGroups _TableGrouping;
        private string _DbmsDefaultSchemaName;
        /// <summary>
        /// Pairs of schema name and alias, where each attribute's Name is the schema and its Value
        /// is the alias. This is null when the generator attribute is missing or is not this type.
        /// </summary>
        private NamedGroup<AlleNor.Modelling.Attribute> _SchemaAlias;

        public ActivityMessages<string> ActivityMessages
        {
            get { return _ActivityMessages; }
            set { _ActivityMessages = value; }
        }
        
        public NamedGroups<Entity> EntityGroups
        {
            get { return _EntityGroups; }
            set { _EntityGroups = value; }
        }

        public bool AssignGroupNameDirectly
        {
            get { return _AssignGroupNameDirectly; }
            set { _AssignGroupNameDirectly = value; }
        }

        public bool CreateLogicalGroups
        {
            get { return _CreateLogicalGroups; }
            set { _CreateLogicalGroups = value; }
        }

        public bool UseSchemaToCreateLogicalGroups
        {
            get { return _UseSchemaToCreateLogicalGroups; }
            set { _UseSchemaToCreateLogicalGroups = value; }
        }

        public int TableGroupMaxCapacity
        {
            get { return _TableGroupMaxCapacity; }
            set { _TableGroupMaxCapacity = value; }
        }

        public TableViewIdentifierGroups TableGrouping
        {
            get { return _TableGrouping; }
            set { _TableGrouping = value; }
        }

        public string DbmsDefaultSchemaName
        {
            get { return _DbmsDefaultSchemaName; }
            set { _DbmsDefaultSchemaName = value; }
        }

        public NamedGroup<AlleNor.Modelling.Attribute> SchemaAlias
        {
            get { return _SchemaAlias; }
            set { _SchemaAlias = value; }
        }

        public EntityGroupsManager(TableGroupInfo tableGroupingInfo, ActivityMessages<string> activityMessages, string dbmsDefaultSchemaName, string generatorName)
        {
            // The "as" cast gives null for an attribute of any other type. GetSchemaAlias then
            // returns schema names unchanged, except for the default schema.
            _SchemaAlias = GenerationManager.ActiveManager.GetGeneratorAttribute(generatorName, "AL_0_DB_32") as NamedGroup<AlleNor.Modelling.Attribute>;
            _DbmsDefaultSchemaName = dbmsDefaultSchemaName;
            _TableGrouping = tableGroupingInfo.TableGrouping;
            // Zero and negative capacities are treated as "unlimited". This makes
            // EnsureTableGroupMaxCapacity skip its loop and allows direct assignment below.
            if (tableGroupingInfo.TableGroupMaxCapacity < 1)
            {
                _TableGroupMaxCapacity = -1;
            }
            else
            {
                _TableGroupMaxCapacity = tableGroupingInfo.TableGroupMaxCapacity;
            }
            _CreateLogicalGroups = tableGroupingInfo.CreateLogicalGroups;
            _UseSchemaToCreateLogicalGroups = tableGroupingInfo.UseDBSchemaToCreateLogicalGroups;
            if (_CreateLogicalGroups && !_UseSchemaToCreateLogicalGroups)
            {
                // Logical grouping was requested without schema grouping, but no explicit table
                // groups exist, so schema grouping is used instead of leaving entities ungrouped.
                _UseSchemaToCreateLogicalGroups = _TableGrouping == null || _TableGrouping.Count == 0;
            }
            _ActivityMessages = activityMessages;          
            // Direct assignment is only chosen when grouping by schema with no capacity limit. In
            // that mode AssignGroupName only sets names and never fills _EntityGroups, because no
            // overflow renaming can be needed.
            _AssignGroupNameDirectly = _CreateLogicalGroups && _UseSchemaToCreateLogicalGroups && _TableGroupMaxCapacity == -1;
            if (tableGroupingInfo.TableGrouping != null
                    && tableGroupingInfo.TableGrouping.Count > 0)
            {
                // Presized to the number of configured table groups. Schema fallback can still add
                // further groups beyond that number.
                _EntityGroups = new NamedGroups<Entity>(tableGroupingInfo.TableGrouping.Count);
            }
            else
            {
                _EntityGroups = new NamedGroups<Entity>();
            }
        }

        /// <summary>
        /// This is called after all the entities are processed to see if any
        /// group has more entities than the TableGroupMaxCapacity.
        /// If so then the entities beyond that capacity get numbered group names.  For example, if TableGroupMaxCapacity is 60
        /// and we have created a group called "CustomTables" which has 100 Entities,
        /// then the first 60 Entities keep their group name
        /// but the remaining 40 get the group name CustomTables1.
        /// </summary>
        internal void EnsureTableGroupMaxCapacity()
        {
            // For each item at index k from the capacity upward, the suffix is (k - capacity) /
            // capacity + 1. For example, with capacity 60 and 130 items, indexes 60 to 119 get
            // suffix 1 and indexes 120 to 129 get suffix 2.
            if (_TableGroupMaxCapacity != -1)
            {
                StringBuilder numberSb = new StringBuilder();
                for (int i = 0; i < _EntityGroups.Count; i++)
                {
                    NamedGroup<Entity> group = _EntityGroups[i];                    
                    if (group.Items.Count > _TableGroupMaxCapacity)
                    {
                        // This group-level warning is added once for each oversized group, before
                        // its per-entity warnings.
                        ActivityMessages.AddWarning("some logical table groups are larger than the value for TableGroupMaxCapacity");
                        for (int k = _TableGroupMaxCapacity; k < group.Items.Count; k++)
                        {
                            Entity entity = group.Items[k];
                            // The suffix is added to the entity's own current group name. For
                            // schema-based groups this is the alias or null, not the raw schema
                            // the group is keyed by.
                            string baseGroupName = entity.GroupName == null ? TEXT_DEFAULT_OVERFLOW_GROUPNAME : entity.GroupName;
                            entity.GroupName = numberSb.Append(baseGroupName).Append((k - _TableGroupMaxCapacity) / _TableGroupMaxCapacity + 1).ToString();
                            // Clears the shared builder so the next name does not include this
                            // one.
                            numberSb.Length = 0;
                            ActivityMessages.AddWarning(entity.Name, "Group name changed");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the alias with a case-insensitive match on the schema name, and the first
        /// matching entry wins. It then compares the result with the default schema using an
        /// ordinal, case-sensitive test. For example, with default "dbo", schema "dbo" and no alias
        /// gives null, while schema "Sales" aliased to "S" gives "S".
        /// </summary>
        internal string GetSchemaAlias(string schemaName)
        {           
            string schemaAlias = schemaName;
            if (_SchemaAlias != null && !string.IsNullOrEmpty(schemaName))
            {               
                foreach (AlleNor.Modelling.Attribute g in _SchemaAlias.Items)                    
                {
                    if (g.Name.Equals(schemaName, StringComparison.OrdinalIgnoreCase))
                    {
                        schemaAlias = g.Value;
                        break;
                    }
                }
            }
            // A null schemaName reaches this comparison unchanged and gives no group name.
            return !string.Equals(schemaAlias, _DbmsDefaultSchemaName, StringComparison.Ordinal) ? schemaAlias : null;
        }

        /// <summary>
        /// When neither direct assignment nor logical groups are enabled, the entity is left
        /// untouched and is not collected into any group.
        /// </summary>
        internal void AssignGroupName(TableView t, Entity entity)
        {
            if (_AssignGroupNameDirectly)
            {
                entity.GroupName = GetSchemaAlias(t.Schema);
            }
            else if (_CreateLogicalGroups)
            {
                if (_UseSchemaToCreateLogicalGroups)
                {
                    entity.GroupName = GetSchemaAlias(t.Schema);
                    // The group is keyed by the raw schema name, while the entity's name may be
                    // the alias or null. Entities with different names can therefore share one
                    // group.
                    _EntityGroups.CreateGroup(t.Schema).Items.Add(entity);
                }
                else if (_TableGrouping != null && _TableGrouping.Count > 0)
                {
                    NamedGroup<TableViewIdentifier> group = null;
                    // This is a linear scan through every configured group for the table's schema
                    // and name, both compared case-insensitively. The first group listing the
                    // table wins, even if the table appears in other groups too.
                    foreach (NamedGroup<TableViewIdentifier> g in _TableGrouping)
                    {
                        foreach (TableViewIdentifier dbObjectId in g.Items)
                        {
                            if (t.Schema.Equals(dbObjectId.Schema, StringComparison.OrdinalIgnoreCase)
                                && t.Name.Equals(dbObjectId.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                group = g;
                                break;
                            }
                        }
                        if (group != null)
                        {
                            break;
                        }
                    }
                    if (group != null)
                    {
                        entity.GroupName = group.Name;
                        _EntityGroups.CreateGroup(group.Name).Items.Add(entity);
                    }
                    else
                    {
                        // A table not listed in any configured group falls back to schema-based
                        // naming and grouping.
                        entity.GroupName = GetSchemaAlias(t.Schema);
                        _EntityGroups.CreateGroup(t.Schema).Items.Add(entity);
                    }
                }
            }
        }
    }
}
