/*
 * Reads SQL Server metadata through SMO and turns it into an entity model's tables, columns,
 * relationships and groups. It also supplies SQL fragment builders (WHERE, ORDER BY, SET and
 * search clauses) that subclasses use in GetStatements. The constructor reads the user tables,
 * fills name and processing-request maps keyed by schema and name, and then records every foreign
 * key in both directions. CreateMetaDataTables consumes those maps table by table and then
 * releases them, so the map-based lookups work only until it returns. Filter specs choose a
 * comparison with a leading letter and join comparisons with '&' or '|'. DeriveEqualitySymbol,
 * GetColumnNamesFromProcessingRequests and GetCombinationText decode them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.Management.Smo;
using AlleNor.Modelling.MetaData;
using Table = AlleNor.Modelling.MetaData.Table;
using Column = AlleNor.Modelling.MetaData.Column;

namespace AlleNor.Modelling.Generators
{
    // The various medatata generators 
    public abstract class DBStatements : MetaEngine, IPersistanceAttributesProvider<EntityModel>
    {
        /// <summary>
        /// Group name prefix that EnsureTableGroupMaxCapacity uses for an overflowing entity that
        /// has no group name of its own. With capacity 2, the third ungrouped entity in a group is
        /// renamed "Base1".
        /// </summary>
        public const string TEXT_DEFAULT_OVERFLOW_GROUPNAME = "Base";

        // common text literals
        public const string TEXT_DBO = "dbo";
        /// <summary>
        /// SQL keywords kept as constants so the subclass statement builders share one spelling.
        /// GetOrderByClause appends TEXT_DESC or TEXT_ASC once, after the whole column list.
        /// </summary>
        public const string TEXT_DESC = "DESC";
        public const string TEXT_ASC = "ASC";
        public const string TEXT_ORDER_BY = "Order By";
        public const string DEFAULT_DATATYPE = "nvarchar";
        public const string TEXT_VALUES = "VALUES";
        public const string TEXT_INSERT = "INSERT INTO";
        public const string TEXT_SELECT = "SELECT";
        public const string TEXT_FROM = "FROM";
        public const string TEXT_WHERE = "WHERE";

        // Common SQL Statement Names
        public const string TEXT_POSTFIX_PRIMARY_KEY_QUERY = "_PK";
        /// <summary>
        /// Statement-name suffixes appended by GetObjectName to "schema.table". For example, table
        /// Sales.Order with TEXT_POSTFIX_SEARCH_QUERY gives "Sales.Order_S".
        /// </summary>
        public const string TEXT_POSTFIX_SEARCH_QUERY = "_S";
        public const string TEXT_POSTFIX_CUSTOM_QUERY = "_C";
        public const string TEXT_POSTFIX_RESOLVED_QUERY = "_R";

        public const string TEXT_POSTFIX_GET_ALL = "_All";
        public const string TEXT_POSTFIX_FOREIGN_KEY_QUERY = "_FK";
        public const string TEXT_DELETE = "DELETE";
        public const string TEXT_UPDATE = "UPDATE";
        public const string TEXT_SET = "SET";
        public const string TEXT_IDENTITY_SYSTEM_FUNCTION = "@@IDENTITY";
        public const string TEXT_POSTFIX_PAGED_QUERY = "_Paged";
        public const string TEXT_JOIN = "JOIN";
        public const string TEXT_ON = "ON";
        public const string TEXT_AND = "AND";

        /// <summary>
        /// Maps the '&amp;' and '|' characters of a filter spec to " AND " and " OR ". Both texts
        /// carry surrounding spaces so they can be appended directly between two comparisons.
        /// </summary>
        public static class CombinationSymbols
        {
            public const string AND_TEXT = " AND ";
            public const string OR_TEXT = " OR ";
            public const char AND_CHAR = '&';
            public const char OR_CHAR = '|';
            /// <summary>
            /// Throws for any other character. GetCombinationText instead falls back to AND for an
            /// unknown symbol, so the two paths treat bad input differently.
            /// </summary>
            public static string GetText(char c)
            {
                switch (c)
                {
                    case AND_CHAR:
                        return AND_TEXT;
                    case OR_CHAR:
                        return OR_TEXT;
                    default:
                        throw new InvalidOperationException("Unknown symbol");
                }
            }
        }
        public static class EqualitySymbols
        {
            public const string EQUALS_TEXT = " = ";
            public const string NOT_TEXT = " <> ";
            public const string GREATER_TEXT = " > ";
            public const string GREATER_EQUALS_TEXT = " >= ";
            public const string NOT_GREATER_TEXT = " !> ";
            public const string LESS_TEXT = " < ";
            public const string LESS_EQUALS_TEXT = " <= ";
            public const string NOT_LESS_TEXT = " !< ";
            public const string NOT_LIKE_TEXT = " NOT LIKE ";
            public const string LIKE_TEXT = " LIKE ";
            public const string CONTAINS_TEXT = " CONTAINS";
            public const string FREETEXT_TEXT = " FREETEXT";
            /// <summary>
            /// DeriveEqualitySymbol switches on these letters, so changing one changes how every
            /// existing filter spec is parsed. Any column name that begins with one of these
            /// letters is read as carrying a prefix.
            /// </summary>
            public const char EQUALS_CHAR = 'a';
            public const char NOT_CHAR = 'b';
            public const char GREATER_CHAR = 'c';
            public const char GREATER_EQUALS_CHAR = 'd';
            public const char NOT_GREATER_CHAR = 'e';
            public const char LESS_CHAR = 'f';
            public const char LESS_EQUALS_CHAR = 'g';
            public const char NOT_LESS_CHAR = 'h';
            public const char NOT_LIKE_CHAR = 'i';
            public const char LIKE_CHAR = 'j';
            public const char CONTAINS_CHAR = 'k';
            public const char FREETEXT_CHAR = 'l';
        }
        public const char TEXT_EQUALS_SYMBOL = '=';
        public const char TEXT_SPACE_SYMBOL = ' ';
        /// <summary>
        /// Four spaces, used as one indentation step in generated text.
        /// </summary>
        public const string TEXT_TAB = "    ";


        #region protected fields
        /// <summary>
        /// Set only when the constructor reads metadata from the database. When a model or model
        /// XML is supplied, it keeps its default of false.
        /// </summary>
        protected bool GeneratePaging;
        /// <summary>
        /// Source of user tables, primary keys, user-defined types and the server and database
        /// names. CreateMetaDataTables sets it to null when it finishes.
        /// </summary>
        protected DatabaseObjectsProvider _DBEngine;
        /// <summary>
        /// SMO tables read once in the constructor. Init and CreateMetaDataTables each iterate the
        /// list in the same order, and FindSMOTable searches it.
        /// </summary>
        protected List<Microsoft.SqlServer.Management.Smo.Table> _UserTables;
        /// <summary>
        /// Keyed by the child table's "schema.name". Each list holds One relationships from that
        /// table to the tables its foreign keys reference.
        /// </summary>
        protected Dictionary<string, List<DBRelationship>> _ParentRelationships;
        /// <summary>
        /// Keyed by the referenced table's "schema.name". Each list holds Many relationships back
        /// to the tables whose foreign keys point at it.
        /// </summary>
        protected Dictionary<string, List<DBRelationship>> _ChildRelationships;

        /// <summary>
        /// Filled by AssignGroupName while tables are built and then scanned by
        /// EnsureTableGroupMaxCapacity. It stays empty when group names are assigned directly from
        /// the schema.
        /// </summary>
        private Groups<Entity> _EntityGroups;
        private bool _AssignGroupNameDirectly;
        private bool _CreateLogicalGroups;
        private bool _UseSchemaToCreateLogicalGroups;
        /// <summary>
        /// Maximum number of entities per group, or -1 for no limit.
        /// </summary>
        private int _TableGroupMaxCapacity;
        /// <summary>
        /// Configured groups of table identifiers. AssignGroupName consults them only when logical
        /// grouping is on and schema grouping is off.
        /// </summary>
        private TableViewIdentifierGroups _TableGrouping;
        /// <summary>
        /// Keyed by schema and table name joined with no separator. This differs from the
        /// relationship maps, which use "schema.name".
        /// </summary>
        private Dictionary<string, List<ProcessingRequest>> _TableProcessingRequestMap;
        private Dictionary<string, string> _TableNameToEntityName;
        /// <summary>
        /// Keyed by schema, table and column names joined with no separator. The value is the field
        /// name taken from a column's processing requests.
        /// </summary>
        private Dictionary<string, string> _ColumnNameToFieldName;
        private Dictionary<string, List<ProcessingRequest>> _ColumnProcessingRequestMap;
        #endregion

        /// <summary>
        /// Set by the constructor on every path, including when a model or model XML is supplied.
        /// It is then exposed to subclasses and to the assembly.
        /// </summary>
        private VirtualLocation _VirtualLocation;
        protected internal VirtualLocation VirtualLocation
        {
            get { return _VirtualLocation; }
            set { _VirtualLocation = value; }
        }
        /// <summary>
        /// Implemented by each concrete generator. GetPersistanceAttributes calls it afresh on
        /// every request.
        /// </summary>
        public abstract List<TableStatement> GetStatements();
        #region constructor
        /// <summary>
        /// The model and model XML go to the base. Any tableGroupMaxCapacity below 1 disables the
        /// group size limit. The grouping flags apply only when the metadata is read from the
        /// database here.
        /// </summary>
        protected DBStatements(DatabaseObjectsProvider DBEngine, string entityModelXML, EntityModel entityModel, bool generatePaging
            , VirtualLocation virtualLocation, TableViewIdentifierGroups tableGrouping, int tableGroupMaxCapacity
            , bool createLogicalGroups, bool useDBSchemaToCreateLogicalGroups)
            : base(entityModelXML, entityModel)
        {
            _VirtualLocation = virtualLocation;
            _DBEngine = DBEngine;
            // Metadata is read from the database only when neither a model nor model XML was
            // given; otherwise every collection stays null and CreateMetaDataTables must not run.
            if (entityModel == null && String.IsNullOrEmpty(entityModelXML))
            {
                // The tables are fetched before anything else because the map capacities below are
                // sized from their count.
                _UserTables = _DBEngine.GetUserTables();
                if (entityModel == null)
                {
                    EntityModel = new EntityModel();
                }
                // Stores the server and database names on the model. ActiveDBName later reads the
                // database name back from this attribute.
                EntityModel.Attributes.Add(new Attribute(WellKnownAttributes.TargetServerName, _DBEngine.ActiveServerName));
                EntityModel.Attributes.Add(new Attribute(WellKnownAttributes.TargetDatabaseName, _DBEngine.ActiveDBName));
                _ParentRelationships = new Dictionary<string, List<DBRelationship>>();
                _ChildRelationships = new Dictionary<string, List<DBRelationship>>();

                _TableNameToEntityName = new Dictionary<string, string>(_UserTables.Count);
                _TableProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>(_UserTables.Count);
                _ColumnNameToFieldName = new Dictionary<string, string>();
                _ColumnProcessingRequestMap = new Dictionary<string, List<ProcessingRequest>>();
                GeneratePaging = generatePaging;

                _TableGrouping = tableGrouping;
                // For example, 0 or -5 becomes -1, meaning no limit, while 10 stays 10.
                // EnsureTableGroupMaxCapacity skips all work for -1.
                if (tableGroupMaxCapacity < 1)
                {
                    _TableGroupMaxCapacity = -1;
                }
                else
                {
                    _TableGroupMaxCapacity = tableGroupMaxCapacity;
                }
                _CreateLogicalGroups = createLogicalGroups;
                _UseSchemaToCreateLogicalGroups = useDBSchemaToCreateLogicalGroups;

                // When schema grouping is on and there is no capacity limit, no group list is
                // needed, so AssignGroupName sets the schema name and returns without filling
                // _EntityGroups.
                _AssignGroupNameDirectly = _CreateLogicalGroups && _UseSchemaToCreateLogicalGroups && _TableGroupMaxCapacity == -1;
                // The configured group count is only the initial capacity of the group list.
                // Groups are still created on demand in AssignGroupName.
                if ((tableGrouping != null) && (tableGrouping.Count > 0))
                {
                    _EntityGroups = new Groups<Entity>(tableGrouping.Count);
                }
                else
                {
                    _EntityGroups = new Groups<Entity>();
                }
                // Init needs _UserTables and all maps created above, so it runs last.
                Init();
            }
        }

        /// <summary>
        /// Gives every listed column a usable DataType. A user-defined type is looked up in the
        /// model first; otherwise it is derived from the database and added to the model, so later
        /// columns with the same schema and name find it on the first lookup.
        /// </summary>
        private void ResolveMissingDataTypes(List<Column> ColumnsWithUnresolvedDataTypes, Table parentTable)
        {
            DBUserDefinedType lMatchingType;
            foreach (Column col in ColumnsWithUnresolvedDataTypes)
            {
                // SMO reports "None" when it has no base type; such columns default to nvarchar.
                if (col.DataType == "None") // assume Sql User Defined type
                {
                    col.DataType = DEFAULT_DATATYPE;
                }
                else if (col.IsSQLUserDefined)
                {
                    string schemaName;
                    string TypeName;
                    // "schema.type" is split in two; a bare name gets an empty schema. Names with
                    // more than one dot use only the first part as the type name.
                    string[] nameParts = col.SQLUserDefinedName.Split('.');
                    // For example, "dbo.Phone" gives schema "dbo" and type "Phone", while "Phone"
                    // gives schema "" and type "Phone".
                    if (nameParts.Length == 2)
                    {
                        schemaName = nameParts[0];
                        TypeName = nameParts[1];
                    }
                    else
                    {
                        TypeName = nameParts[0];
                        schemaName = String.Empty;
                    }
                    if (!EntityModel.GetUserDefinedType(schemaName, TypeName, out lMatchingType))
                    {
                        // With a schema, both parts go to the provider; a bare name is looked up
                        // by name only and is derived with an empty schema.
                        if (nameParts.Length > 1)
                        {
                            lMatchingType = DeriveUserDefinedDataType(_DBEngine.GetUserDefinedType(TypeName, schemaName), schemaName);
                        }
                        else
                        {
                            lMatchingType = DeriveUserDefinedDataType(_DBEngine.GetUserDefinedType(TypeName), String.Empty);
                        }
                        // A newly derived type is added to the model even when null; a null type
                        // sets nvarchar.
                        EntityModel.UserDefinedTypes.Add(lMatchingType);
                    }
                    if (lMatchingType != null)
                    {
                        col.DataType = lMatchingType.SystemType;
                    }
                    else
                    {
                        col.DataType = DEFAULT_DATATYPE;
                    }
                }
            }
        }
        /// <summary>
        /// Returns null when Init stored no requests for the table. The key must be built exactly
        /// as Init builds it.
        /// </summary>
        private List<ProcessingRequest> GetTableProcessingRequest(string tableSchema, string tableName)
        {
            string key = tableSchema + tableName;
            if (_TableProcessingRequestMap.ContainsKey(key))
            {
                return _TableProcessingRequestMap[key];
            }
            return null;
        }
        /// <summary>
        /// Same lookup as for tables, but the key also includes the column name. It returns null
        /// when the column had no processing requests.
        /// </summary>
        private List<ProcessingRequest> GetColumnProcessingRequest(string tableSchema, string tableName, string column)
        {
            string key = new StringBuilder(100).Append(tableSchema).Append(tableName).Append(column).ToString();
            if (_ColumnProcessingRequestMap.ContainsKey(key))
            {
                return _ColumnProcessingRequestMap[key];
            }
            return null;
        }
        /// <summary>
        /// Returns the EntityName request's value. Init records a mapping only when that value is
        /// not null, so GetEntityName otherwise falls back to the table name.
        /// </summary>
        private static String DeriveEntityName(Microsoft.SqlServer.Management.Smo.Table t, List<ProcessingRequest> processingRequests)
        {
            return ProcessingRequest.GetValue(processingRequests, ProcessingRequest.Types.EntityName);
        }
        /// <summary>
        /// Returns the FieldName request's value. A null result leaves GetFieldName to fall back to
        /// the column name.
        /// </summary>
        private static String DeriveFieldName(List<ProcessingRequest> processingRequests)
        {
            return ProcessingRequest.GetValue(processingRequests, ProcessingRequest.Types.FieldName);
        }
        /// <summary>
        /// For example, schema "Sales" and table "Order" give the key "SalesOrder". With no mapping
        /// stored, the result is just "Order".
        /// </summary>
        private string GetEntityName(string schema, string tableName)
        {
            string key = schema + tableName;
            if (_TableNameToEntityName.ContainsKey(key))
            {
                return _TableNameToEntityName[key];
            }
            return tableName; // default
        }
        /// <summary>
        /// Returns the mapped field name, or the column name when the column had no FieldName
        /// request.
        /// </summary>
        private string GetFieldName(string schema, string tableName, string columnName)
        {
            string key = new StringBuilder(100).Append(schema).Append(tableName).Append(columnName).ToString();
            if (_ColumnNameToFieldName.ContainsKey(key))
            {
                return _ColumnNameToFieldName[key];
            }
            return columnName; // default
        }
        /// <summary>
        /// Two passes: every table's entity and field names must be mapped before any relationship
        /// is built, because FindPrimaryRelationships looks up names of the referenced table too.
        /// Add throws on a duplicate key, so each schema+name (and schema+name+column) key must
        /// occur once.
        /// </summary>
        private void Init()
        {
            string key;
            List<ProcessingRequest> processingRequests;

            // first get ProcessingRequests and secondary relationships:
            foreach (Microsoft.SqlServer.Management.Smo.Table t in _UserTables)
            {
                // Schema and name are concatenated with no separator; GetEntityName and
                // GetTableProcessingRequest build keys the same way and must stay in step.
                key = t.Schema + t.Name;
                // Reads processing requests from the table's extended properties. A null result
                // stores nothing, and DeriveEntityName then receives null.
                processingRequests = DeriveProcessingRequests(t.ExtendedProperties, ProcessingRequest.Targets.Table);
                if (processingRequests != null)
                {
                    _TableProcessingRequestMap.Add(key, processingRequests);
                }
                string entityName = DeriveEntityName(t, processingRequests);
                if (entityName != null)
                {
                    _TableNameToEntityName.Add(key, entityName);
                }
                // Each column gets the same treatment, keyed by the table key plus the column
                // name.
                foreach (Microsoft.SqlServer.Management.Smo.Column col in t.Columns)
                {
                    string key1 = key + col.Name;
                    processingRequests = DeriveProcessingRequests(col.ExtendedProperties, ProcessingRequest.Targets.Column);
                    if (processingRequests != null)
                    {
                        _ColumnProcessingRequestMap.Add(key1, processingRequests);
                    }
                    string fieldName = DeriveFieldName(processingRequests);
                    if (fieldName != null)
                    {
                        _ColumnNameToFieldName.Add(key1, fieldName);
                    }
                }
            }

            // next get primary relationships:
            foreach (Microsoft.SqlServer.Management.Smo.Table t in _UserTables)
            {
                FindPrimaryRelationships(t);
            }
        }
        /// <summary>
        /// Each foreign key is stored twice: under the child table's "schema.name" as a One
        /// relationship to its parent, and under the parent's key as a Many relationship back to
        /// the child. Keys into tables outside _UserTables are skipped.
        /// </summary>
        private void FindPrimaryRelationships(Microsoft.SqlServer.Management.Smo.Table table)
        {
            foreach (ForeignKey key in table.ForeignKeys)
            {
                //Find the root table.
                string referencedKey = key.ReferencedKey;
                string rTableName = key.ReferencedTable;
                string rTableSchema = key.ReferencedTableSchema;
                // The referenced table must be among _UserTables and match by exact name and
                // schema. Otherwise FindSMOTable returns null and the key is ignored.
                Microsoft.SqlServer.Management.Smo.Table rootTable = FindSMOTable(rTableName, rTableSchema);
                if (rootTable != null)
                {
                    // These keys use "schema.name" with a dot, the same form
                    // AttachRelationshipsToMetaTable builds when it reads them back.
                    string parentKey = GetFullTableName(rTableName, rTableSchema);
                    string childKey = GetFullTableName(table.Name, table.Schema);

                    // A list is created the first time a table appears on either side. A table can
                    // therefore have several parents, several children, or both.
                    if (!_ParentRelationships.ContainsKey(childKey))
                    {
                        _ParentRelationships.Add(childKey, new List<DBRelationship>(5));
                    }
                    if (!_ChildRelationships.ContainsKey(parentKey))
                    {
                        _ChildRelationships.Add(parentKey, new List<DBRelationship>(5));
                    }

                    // The child-directed relation points at the parent table as One and carries
                    // the parent's entity name. The parent-directed relation points at the child
                    // as Many and carries the child's entity name.
                    DBRelationship childDirectedRelation = new DBRelationship(key.Name, key.ID.ToString(), rootTable.Name, rootTable.Schema, TableRelationshipTypes.One, GetEntityName(rootTable.Schema, rTableName));
                    DBRelationship parentDirectedRelation = new DBRelationship(key.Name, key.ID.ToString(), table.Name, table.Schema, TableRelationshipTypes.Many, GetEntityName(table.Schema, table.Name));

                    //should be the same no matter of the relationship direction.
                    foreach (ForeignKeyColumn pair in key.Columns)
                    {
                        // nameInEntity is the field name of the referenced parent column, and
                        // innerRefEntity is the field name of the child column. For
                        // Order.CustomerId referencing Customer.Id, the parent side gets (Id,
                        // CustomerId) and the child side gets (CustomerId, Id).
                        string nameInEntity = GetFieldName(rootTable.Schema, rootTable.Name, pair.ReferencedColumn);
                        string innerRefEntity = GetFieldName(table.Schema, table.Name, pair.Name);
                        // Column pairs are swapped between the two directions so each side lists
                        // its own column first.
                        parentDirectedRelation.IncludedColumns.Add(new ColumnPair(pair.ReferencedColumn, pair.Name, nameInEntity, innerRefEntity));
                        childDirectedRelation.IncludedColumns.Add(new ColumnPair(pair.Name, pair.ReferencedColumn, innerRefEntity, nameInEntity));
                    }

                    _ParentRelationships[childKey].Add(childDirectedRelation);
                    _ChildRelationships[parentKey].Add(parentDirectedRelation);
                }

            }
        }
        /// <summary>
        /// Returns null when no table has that exact name and schema.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Table FindSMOTable(string name, string schema)
        {
            return _UserTables.Find(s => { return s.Name == name && s.Schema == schema; });
        }
        /// <summary>
        /// The name comes first in the argument list but second in the result. For example,
        /// ("Order", "Sales") gives "Sales.Order".
        /// </summary>
        private static string GetFullTableName(string Name, string Schema)
        {
            StringBuilder sb = new StringBuilder(100);
            return sb.Append(Schema).Append('.').Append(Name).ToString();
        }
        #endregion

        /// <summary>
        /// A filter name may start with one lowercase letter 'a' to 'l' selecting the comparison;
        /// that letter is stripped. Any other first character leaves the name whole and means
        /// equals, so a column whose name itself starts with 'a' to 'l' loses its first letter. An
        /// empty name throws IndexOutOfRangeException.
        /// </summary>
        internal char DeriveEqualitySymbol(string colunmName, out string equalityText, out string cleanColumnName)
        {
            char c = colunmName[0];
            switch (c)
            {
                case EqualitySymbols.EQUALS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.EQUALS_TEXT;
                    break;

                case EqualitySymbols.NOT_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.NOT_TEXT;
                    break;

                case EqualitySymbols.GREATER_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.GREATER_TEXT;
                    break;

                case EqualitySymbols.GREATER_EQUALS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.GREATER_EQUALS_TEXT;
                    break;

                case EqualitySymbols.NOT_GREATER_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.NOT_GREATER_TEXT;
                    break;

                case EqualitySymbols.LESS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.LESS_TEXT;
                    break;

                case EqualitySymbols.LESS_EQUALS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.LESS_EQUALS_TEXT;
                    break;

                case EqualitySymbols.NOT_LESS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.NOT_LESS_TEXT;
                    break;

                case EqualitySymbols.NOT_LIKE_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.NOT_LIKE_TEXT;
                    break;

                case EqualitySymbols.LIKE_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.LIKE_TEXT;
                    break;

                case EqualitySymbols.CONTAINS_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.CONTAINS_TEXT;
                    break;

                case EqualitySymbols.FREETEXT_CHAR:
                    cleanColumnName = colunmName.Substring(1);
                    equalityText = EqualitySymbols.FREETEXT_TEXT;
                    break;

                // Without a recognised prefix, the returned character becomes 'a'. Callers can
                // then test against EQUALS_CHAR whether equality was explicit or implied. For
                // example, "Name" gives 'a', " = " and "Name", while "jName" gives 'j', " LIKE "
                // and "Name".
                default:
                    cleanColumnName = colunmName;
                    equalityText = EqualitySymbols.EQUALS_TEXT;
                    c = EqualitySymbols.EQUALS_CHAR;
                    break;
            }
            return c;
        }
        /// <summary>
        /// Splits a value such as "aId&amp;jName|cDate" into names and, when there are two or more
        /// names, keeps the '&amp;' and '|' characters in order as the combiners between them.
        /// Empty pieces are dropped, but their separators are still collected, so "A&amp;&amp;B"
        /// gives two names and two combiners.
        /// </summary>
        private List<string> GetColumnNamesFromProcessingRequests(Attribute atr, out List<char> combiners)
        {
            List<string> columnNames = new List<string>();
            string columnsValue = atr.Value;
            // Splitting on both separators at once yields the bare names with their prefixes still
            // attached. For example, "aId & jName" gives "aId " and " jName", which the trim below
            // cleans.
            string[] columnNamesRaw = columnsValue.Split(new char[] { '|', '&' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < columnNamesRaw.Length; i++)
            {
                string columnName = columnNamesRaw[i];
                columnName = columnName.Trim();
                // A piece made only of spaces is empty after trimming and is dropped here, even
                // though the split kept it.
                if (columnName.Length > 0)
                {
                    columnNames.Add(columnName);
                }
            }
            // With a single name there is nothing to join, so combiners is null and GetWhereClause
            // falls back to AND.
            if (columnNames.Count > 1)
            {
                combiners = new List<char>(4);
                // Combiners are read from the raw string in order. The first combiner found joins
                // the first two names, and so on.
                for (int i = 0; i < columnsValue.Length; i++)
                {
                    char key = columnsValue[i];
                    switch (key)
                    {
                        case '&':
                        case '|':
                            combiners.Add(key);
                            break;
                    }
                }
            }
            else
            {
                combiners = null;
            }
            return columnNames;
        }

        #region methods
        /// <summary>
        /// Builds one Table per user table and attaches it to its entity. Afterwards all
        /// database-side state is released, so this can run only once per instance.
        /// </summary>
        List<Table> CreateMetaDataTables()
        {
            // One Table is produced per user table, in the order of _UserTables.
            List<Table> metaTables = new List<Table>(_UserTables.Count);
            string entityName;
            Entity entity;
            Table metaTable;
            List<Column> ColumnsWithUnresolvedDataTypes;


            foreach (Microsoft.SqlServer.Management.Smo.Table table in _UserTables)
            {
                // Uses the name mapped from extended properties, or the table name when none was
                // set.
                entityName = GetEntityName(table.Schema, table.Name);
                entity = GetEntity(entityName);

                metaTable = null;
                if (metaTable == null)
                {
                    // DeriveMetaData also reports the columns whose data type still has to be
                    // resolved.
                    metaTable = DeriveMetaData(table, out ColumnsWithUnresolvedDataTypes);
                    AssignGroupName(metaTable, entity);
                    // Group name is set before data types are resolved; the order of the steps
                    // after DeriveMetaData matters only in that relationships and processing
                    // requests need the name maps still alive.
                    ResolveMissingDataTypes(ColumnsWithUnresolvedDataTypes, metaTable);
                    // Must follow ResolveMissingDataTypes, because searchability is chosen from
                    // DataType and an unresolved "None" would give no searchability.
                    SetSimpleSearchabilityValue(metaTable);
                    metaTable.ParentEntityName = entityName;
                    // Primary keys are read through the provider, so this step needs _DBEngine
                    // still set.
                    metaTable.PrimaryKey = this._DBEngine.FindPrimaryKeys(table);
                    // Copies the relationship lists built in Init onto the table, keyed by
                    // "schema.name".
                    AttachRelationshipsToMetaTable(metaTable);

                    metaTable.ProcessingRequests = GetTableProcessingRequest(table.Schema, table.Name);
                    // Only after ProcessingRequests is assigned can the table flags (reference
                    // type, caching, updateable key) be set from it.
                    EnrichTableWithProcessingRequests(metaTable, metaTable.ParentEntityName);
                    foreach (Column metaColumn in metaTable.Columns)
                    {
                        metaColumn.ProcessingRequests = GetColumnProcessingRequest(metaTable.Schema, metaTable.Name, metaColumn.Name);
                        // The alias is the mapped field name, or else the column name.
                        metaColumn.Alias = GetFieldName(metaTable.Schema, metaTable.Name, metaColumn.Name);
                        if ((metaColumn.ProcessingRequests != null) && (metaColumn.ProcessingRequests.Count > 0))
                        {
                            EnrichColumnWithProcessingRequests(metaColumn);
                        }
                        // A field name never set from extended properties falls back to the column
                        // name, so this applies only when that is empty.
                        if (string.IsNullOrEmpty(metaColumn.Alias))
                        {
                            metaColumn.Alias = metaColumn.DataSourceName;
                        }
                    }
                    // The entity fetched for this table's name receives the table. A table is
                    // added to the returned list either way.
                    entity.Tables.Add(metaTable);
                }

                metaTables.Add(metaTable);
            }
            // Runs after every table is placed, so each group is complete before any overflow
            // renaming happens.
            EnsureTableGroupMaxCapacity();
            // Releases the SMO provider and lookup maps; after this, Init-built data and
            // relationship lookups are gone.
            DeReferenceMetadataCreationObjects();
            return metaTables;
        }
        private void DeReferenceMetadataCreationObjects()
        {
            _DBEngine = null;
            _UserTables = null;
            _ParentRelationships = null;
            _ChildRelationships = null;
            _TableProcessingRequestMap = null;
            _TableNameToEntityName = null;
            _ColumnNameToFieldName = null;
            _ColumnProcessingRequestMap = null;
            _TableGrouping = null;
            _EntityGroups = null;
        }
        /// <summary>
        /// Handles three request types. RefTypeMarker creates reference-type info carrying only the
        /// entity name, Cacheable turns caching on, and UpdateablePrimaryKey reads its flag value.
        /// Every other type is ignored.
        /// </summary>
        private static void EnrichTableWithProcessingRequests(Table metaTable, string entityName)
        {
            if ((metaTable.ProcessingRequests != null) && (metaTable.ProcessingRequests.Count > 0))
            {
                foreach (ProcessingRequest processingRequest in metaTable.ProcessingRequests)
                {
                    switch (processingRequest.Type)
                    {
                        case ProcessingRequest.Types.RefTypeMarker:
                            metaTable.ReferenceTypeInfo = new RefTypeInfo(entityName, null, null, null, null);
                            break;
                        case ProcessingRequest.Types.Cacheable:
                            metaTable.EnableCaching = true;
                            break;
                        case ProcessingRequest.Types.UpdateablePrimaryKey:
                            // GetPrimaryKeyUpdateabilityValue always looks up the first
                            // UpdateablePrimaryKey request. If there are several, each one is
                            // evaluated with that first value.
                            metaTable.IsPrimaryKeyUpdateable = GetPrimaryKeyUpdateabilityValue(metaTable);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the name-field and ID-field flags from matching requests. Every other request type
        /// is left alone.
        /// </summary>
        private static void EnrichColumnWithProcessingRequests(Column metaColumn)
        {
            if ((metaColumn.ProcessingRequests != null) && (metaColumn.ProcessingRequests.Count > 0))
            {
                foreach (ProcessingRequest processingRequest in metaColumn.ProcessingRequests)
                {
                    switch (processingRequest.Type)
                    {
                        case ProcessingRequest.Types.IsNameField:
                            metaColumn.IsNameField = true;
                            break;
                        case ProcessingRequest.Types.IsIDField:
                            metaColumn.IsIDField = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// The flag is true only when the trimmed value starts with 't' or 'T', for example "true"
        /// or "T"; anything else, including an empty value, is false.
        /// </summary>
        private static bool GetPrimaryKeyUpdateabilityValue(Table metaTable)
        {
            bool value = false;
            ProcessingRequest val = metaTable.ProcessingRequests.Find(pr => { return pr.Type == ProcessingRequest.Types.UpdateablePrimaryKey; });
            if ((val != null) && !string.IsNullOrEmpty(val.Value))
            {
                // The trimmed value is written back into the request, so the stored value loses
                // its surrounding whitespace.
                val.Value = val.Value.Trim();
                if (val.Value.Length > 0)
                {
                    char key = char.ToLower(val.Value[0], CultureInfo.InvariantCulture);
                    switch (key)
                    {
                        case 't':
                            value = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Only the first group whose members match the table by schema and name, ignoring case, is
        /// used. A table in no group leaves matchedGroup null and gets no group name.
        /// </summary>
        private void AssignGroupName(Table t, Entity entity)
        {
            if (_AssignGroupNameDirectly)
            {
                // Tables in the "dbo" schema (exact case) get no group name.
                entity.GroupName = t.Schema.Equals(TEXT_DBO, StringComparison.Ordinal) ? null : t.Schema;
                return;//do nothing else
            }
            // With logical grouping off, the entity's group name is not touched and nothing is
            // added to _EntityGroups.
            if (_CreateLogicalGroups)
            {
                if (_UseSchemaToCreateLogicalGroups)
                {
                    entity.GroupName = t.Schema.Equals(TEXT_DBO, StringComparison.Ordinal) ? null : t.Schema;
                    // Reached only when a capacity limit is set. The entity is added to the group
                    // named after its schema, even for "dbo", so the overflow check still counts
                    // it.
                    _EntityGroups.CreateGroup(t.Schema).Items.Add(entity);
                    return; // do nothing else
                }
                // Without configured groups, the entity gets no group name and joins no group.
                if ((_TableGrouping != null) && (_TableGrouping.Count > 0))
                {
                    Group<TableViewIdentifier> matchedGroup = null;
                    foreach (Group<TableViewIdentifier> groupOfTables in _TableGrouping)
                    {
                        foreach (TableViewIdentifier idf in groupOfTables.Items)
                        {
                            if (t.Schema.Equals(idf.Schema, StringComparison.OrdinalIgnoreCase) && t.Name.Equals(idf.Name, StringComparison.OrdinalIgnoreCase))
                            {
                                matchedGroup = groupOfTables;
                                break;
                            }
                        }
                        if (matchedGroup != null)
                        {
                            break;
                        }
                    }
                    if (matchedGroup != null)
                    {
                        entity.GroupName = matchedGroup.Name;
                        _EntityGroups.CreateGroup(matchedGroup.Name).Items.Add(entity);
                    }
                }
            }
        }
        private void EnsureTableGroupMaxCapacity()
        {
            // -1 means no limit; the constructor maps any capacity below 1 to -1.
            if (_TableGroupMaxCapacity != -1)
            {
                // Every group built by AssignGroupName is checked. Items at indexes below the
                // capacity keep their current group name.
                for (int groupIdx = 0; groupIdx < _EntityGroups.Count; groupIdx++)
                {
                    Group<Entity> theGroup = _EntityGroups[groupIdx];
                    if (theGroup.Items.Count > _TableGroupMaxCapacity)
                    {
                        // The integer division puts the overflow into blocks of the capacity size.
                        // With capacity 2 and 5 items, indexes 2 and 3 get suffix 1 and index 4
                        // gets suffix 2.
                        for (int entityIdx = _TableGroupMaxCapacity; entityIdx < theGroup.Items.Count; entityIdx++)
                        {
                            Entity entity = theGroup.Items[entityIdx];
                            string overFlowGroupName = entity.GroupName == null ? TEXT_DEFAULT_OVERFLOW_GROUPNAME : entity.GroupName;
                            // Overflow names count from 1 per block of capacity: with capacity 3,
                            // items at indexes 3-5 get suffix 1 and 6-8 get suffix 2, so "Sales"
                            // becomes "Sales1", "Sales2". Ungrouped entities fall back to "Base".
                            // The item stays in its original group list; only its GroupName
                            // changes.
                            entity.GroupName = new StringBuilder(overFlowGroupName.Length + 2).Append(overFlowGroupName).Append(((entityIdx - _TableGroupMaxCapacity) / _TableGroupMaxCapacity) + 1).ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets every column's searchability from its resolved data type.
        /// </summary>
        private void SetSimpleSearchabilityValue(Table metaTable)
        {
            foreach (Column column in metaTable.Columns)
            {
                column.SimpleSearchability = DetermineSimpleSearchability(column);
            }
        }
        /// <summary>
        /// Checks run in order and the first match wins; comparisons ignore case. Xml, varbinary
        /// and image become searchable only when full-text indexed.
        /// </summary>
        private SimpleSearchabilityTypes DetermineSimpleSearchability(Column c)
        {
            #region SqlServer Data Types
            //type Description
            //int Integer (whole number) data from -2^31 (-2,147,483,648) through 2^31 - 1 (2,147,483,647).
            //tinyint Integer data from 0 through 255.
            //datetime Date and time data from January 1, 1753, through December 31, 9999, with an accuracy of 3.33 milliseconds.
            //money Monetary data values from -2^63 (-922,337,203,685,477.5808) through +2^63 - 1 (+922,337,203,685,477.5807), with accuracy to a ten-thousandth of a monetary unit.
            //decimal Fixed precision and scale numeric data from -10^38+1 through 10^38 - 1.
            //smallint Integer data from -2^15 (-32768) through 2^15 - 1 (32767).
            //float Floating precision number data from -1.79E + 308 through 1.79E + 308.
            //smalldatetime Date and time data from January 1, 1900, through June 6, 2079, with an accuracy of one minute.
            //smallmoney Monetary data values from -214,748.3648 through +214,748.3647, with accuracy to a ten-thousandth of a monetary unit.
            //numeric Fixed precision and scale numeric data from -10^38 +1 through 10^38 -1.
            //real Floating precision number data from -3.40E + 38 through 3.40E + 38.
            //bigint Integer data from -2^63 (-9,223,372,036,854,775,808) through 2^63 -1 (9,223,372,036,854,775,807).
            //uniqueidentifier Globally unique identifier (GUID).
            //bit Integer data with either a 1 or 0 value.
            #endregion
            SimpleSearchabilityTypes result = SimpleSearchabilityTypes.None;
            // Whole numbers, decimals, money and the date types listed get Range. Character types,
            // text, uniqueidentifier and sysname get ContainsLike, and bit gets Equals. An
            // unlisted type such as "date" or "datetime2" stays None. For example, "NVARCHAR"
            // matches DEFAULT_DATATYPE and gives ContainsLike.
            if (c.DataType.Equals("Int", StringComparison.OrdinalIgnoreCase))
                result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals(DEFAULT_DATATYPE, StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Char", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("nchar", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("varchar", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("tinyint", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("datetime", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Money", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("decimal", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("smallint", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Float", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("smalldatetime", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("smallmoney", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Numeric", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Real", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Bigint", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Range;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("Ntext", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("text", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("uniqueidentifier", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("bit", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.Equals;
            if (result == SimpleSearchabilityTypes.None)
                if (c.DataType.Equals("sysname", StringComparison.OrdinalIgnoreCase))
                    result = SimpleSearchabilityTypes.ContainsLike;
            // These three types have no fallback without a full-text index, so they stay None.
            if (c.IsFullTextIndexed)
            {
                if (result == SimpleSearchabilityTypes.None)
                    if (c.DataType.Equals("Xml", StringComparison.OrdinalIgnoreCase))
                        result = SimpleSearchabilityTypes.Contains;
                if (result == SimpleSearchabilityTypes.None)
                    if (c.DataType.Equals("varbinary", StringComparison.OrdinalIgnoreCase))
                        result = SimpleSearchabilityTypes.Contains;
                if (result == SimpleSearchabilityTypes.None)
                    if (c.DataType.Equals("image", StringComparison.OrdinalIgnoreCase))
                        result = SimpleSearchabilityTypes.Contains;
            }


            return result;
        }
        /// <summary>
        /// Wraps each column as an equality filter with no combiners, so all comparisons are joined
        /// by AND.
        /// </summary>
        protected StringBuilder GetWhereClause(List<Column> columns, string ParameterPostFix)
        {
            List<FilterColumn> filterColumns = columns.ConvertAll(col => { return new FilterColumn(EqualitySymbols.EQUALS_CHAR, " = ", col); });
            return GetWhereClause(filterColumns, ParameterPostFix, null);
        }
        protected StringBuilder GetWhereClause(List<FilterColumn> columns, string ParameterPostFix, List<char> combiners)
        {
            int totalColumns = columns.Count;
            List<string> parameters = new List<string>(totalColumns);
            List<string> equalities = new List<string>(totalColumns);
            // The column names come from Column.GetFullNames with a part count of 1. Those strings
            // become the left-hand sides of the comparisons.
            List<string> names = Column.GetFullNames(columns, 1);
            StringBuilder colGenerator = new StringBuilder(100);
            // With a postfix, the parameter name is "@" + alias + postfix. For example, alias "Id"
            // with "_Orig" gives "@Id_Orig". A null postfix gives "@Id".
            bool hasPostFix = ParameterPostFix != null;
            foreach (FilterColumn column in columns)
            {
                if (hasPostFix)
                {
                    // The shared builder is cleared at the end of each pass so every parameter
                    // name starts empty.
                    parameters.Add(colGenerator.Append("@").Append(column.Alias).Append(ParameterPostFix).ToString());
                }
                else
                {
                    parameters.Add('@' + column.Alias);
                }
                equalities.Add(column.EqualityText);
                colGenerator.Remove(0, colGenerator.Length);
            }
            return GetWhereClause(names, parameters, equalities, combiners);
        }
        /// <summary>
        /// When no equalities are given every comparison defaults to " = ". If a list is given it
        /// must have one entry per parameter.
        /// </summary>
        protected StringBuilder GetWhereClause(List<DBParameter> dbParams, List<string> equalities, List<char> Combiners, byte partCount)
        {
            int totalColumns = dbParams.Count;
            List<string> parameters = new List<string>(totalColumns);
            List<string> names = Column.GetFullNames(dbParams, partCount);
            // An empty list is treated the same as null. A new list replaces it, so the caller's
            // empty list is not filled in.
            bool equalityPresent = (equalities != null) && (equalities.Count > 0);

            if (!equalityPresent)
            {
                equalities = new List<string>(totalColumns);
            }
            foreach (var column in dbParams)
            {
                parameters.Add(column.ParameterName);
                if (!equalityPresent)
                {
                    equalities.Add(" = ");
                }
            }


            return GetWhereClause(names, parameters, equalities, Combiners);
        }
        /// <summary>
        /// Every comparison becomes " = " and every join becomes AND.
        /// </summary>
        protected StringBuilder GetWhereClause(List<DBParameter> dbParams, byte partCount)
        {
            return GetWhereClause(dbParams, null, null, partCount);
        }
        protected StringBuilder GetWhereClause(List<string> Columns, List<string> Parameters, List<string> Equalities, List<char> combiners)
        {
            StringBuilder sb = new StringBuilder(200);
            if (Columns.Count > 0)
            {
                // Only the first column is checked for a leading '['; all columns are assumed to
                // be quoted the same way.
                bool columnNameIsQuoted = Columns[0][0] == '[';
                sb.Append("( ");
                AppendComparison(Columns[0], Equalities[0], Parameters[0], sb, columnNameIsQuoted);
                if (Columns.Count > 1)
                {
                    //add other columns to the where clause:
                    for (int i = 1; i < Columns.Count; i++)
                    {
                        // The combiner at index i-1 joins comparison i-1 to comparison i.
                        sb.Append(GetCombinationText(i - 1, combiners));
                        AppendComparison(Columns[i], Equalities[i], Parameters[i], sb, columnNameIsQuoted);
                    }
                }
                sb.Append(" )");
            }
            return sb;
        }
        private void AppendComparison(string ColumnName, string EqualityText, string ParameterName, StringBuilder target, bool columnNameIsQuoted)
        {
            switch (EqualityText)
            {
                case " CONTAINS":
                case " FREETEXT":
                    target.Append(EqualityText).Append('(');
                    if (columnNameIsQuoted)
                    {
                        target.Append(ColumnName);
                    }
                    else
                    {
                        target.Append('[').Append(ColumnName).Append(']');
                    }
                    target.Append(',').Append(ParameterName).Append(')');
                    break;
                default:
                    if (columnNameIsQuoted)
                    {
                        target.Append(ColumnName);
                    }
                    else
                    {
                        target.Append('[').Append(ColumnName).Append(']');
                    }
                    target.Append(EqualityText).Append(ParameterName);
                    break;
            }
        }
        /// <summary>
        /// queryParameters is cleared and refilled; a Range search adds a second parameter. Returns
        /// null for columns marked None, before any clause is built.
        /// </summary>
        protected StringBuilder GetSearchClause(Column column, ref List<DBParameter> queryParameters)
        {
            List<string> equalities = new List<string>(2);
            queryParameters.Clear();
            DBParameter p1 = new DBParameter(column);
            // The parameter's type is widened before it is stored, so generated statements declare
            // the search type, not the column type.
            SetSearchDataType(p1);
            queryParameters.Add(p1);
            // When the function returns null for a None column, queryParameters still holds p1.
            switch (column.SimpleSearchability)
            {
                case SimpleSearchabilityTypes.None:
                    return null;
                case SimpleSearchabilityTypes.Range:
                    return CreateRangeWhereClause(column, queryParameters, equalities, p1);
                case SimpleSearchabilityTypes.Like:
                    equalities.Add(" LIKE ");
                    return GetWhereClause(queryParameters, equalities, null, 1);
                case SimpleSearchabilityTypes.Contains:
                    equalities.Add(" CONTAINS");
                    return GetWhereClause(queryParameters, equalities, null, 1);

                case SimpleSearchabilityTypes.Equals:
                    equalities.Add(" = ");
                    return GetWhereClause(queryParameters, equalities, null, 1);

                // A full-text indexed text column is searched with CONTAINS; any other text column
                // with LIKE.
                case SimpleSearchabilityTypes.ContainsLike:
                    if (column.IsFullTextIndexed)
                    {
                        equalities.Add(" CONTAINS");
                    }
                    else
                    {
                        equalities.Add(" LIKE ");
                    }
                    return GetWhereClause(queryParameters, equalities, null, 1);
            }
            // Reached only for an enum value that none of the cases above handles.
            throw new InvalidOperationException("specified value doesn't belong in SimpleSearchabilityTypes");
        }
        /// <summary>
        /// Large-object and fixed-length types are searched through an nvarchar parameter of at
        /// least 225 characters.
        /// </summary>
        private void SetSearchDataType(DBParameter p1)
        {
            // The switch on strings is case-sensitive, so only these exact spellings are widened.
            // For example, "ntext" in lower case keeps its type and length.
            switch (p1.DataType)
            {
                case "varbinary":
                case "image":
                case "text":
                case "Ntext":
                case "nchar":
                case "Char":
                case "Xml":
                    p1.DataType = DEFAULT_DATATYPE;
                    if (p1.MaxLength < 225)
                    {
                        p1.MaxLength = 225;
                    }
                    break;
            }

        }
        private StringBuilder CreateRangeWhereClause(Column column, List<DBParameter> queryParameters, List<string> equalities, DBParameter p1)
        {
            p1.TargetFieldName = p1.Alias;
            p1.ParameterName = p1.ParameterName.Replace("@", "@Start");
            p1.Alias = "Start" + p1.Alias;
            p1.RangeRole = RangeRoles.Start;
            StringBuilder sb;

            DBParameter p2 = new DBParameter(column);
            p2.TargetFieldName = p2.Alias;
            p2.ParameterName = p2.ParameterName.Replace("@", "@End");
            p2.Alias = "End" + p2.Alias;
            p2.RangeRole = RangeRoles.End;
            queryParameters.Add(p2);
            equalities.AddRange(new string[] { " > ", " < " });
            List<char> combiners = new List<char>(new char[] { CombinationSymbols.AND_CHAR });
            sb = GetWhereClause(queryParameters, equalities, combiners, 1);
            return sb;
        }
        /// <summary>
        /// Checks each part of the descriptor for null, and rejects an empty column list, before
        /// building. Any order other than DESC produces ASC.
        /// </summary>
        protected StringBuilder GetOrderByClause(QueryDescriptor queryDescriptior)
        {
            ExceptionGateway.CheckIsNull(queryDescriptior, "queryDescriptor");
            ExceptionGateway.CheckIsNull(queryDescriptior.OrderByClause, "queryDescriptior.OrderByClause");
            ExceptionGateway.CheckIsNull(queryDescriptior.OrderByClause.Columns, "queryDescriptior.OrderByClause.Columns");

            if (queryDescriptior.OrderByClause.Columns.Count < 1)
            {
                throw new Exception("collection is empty: queryDescriptior.OrderByClause.Columns");
            }
            // Order-by columns are always bracket-quoted here.
            return GetOrderByClause(queryDescriptior.OrderByClause.Columns.ConvertAll(c => { return c.Name; }), queryDescriptior.OrderByClause.Order == QueryDescriptor.OrderBy.OrderTypes.DESC ? TEXT_DESC : TEXT_ASC, true);
        }
        /// <summary>
        /// Each name is turned into text with ToString and then bracket-quoted.
        /// </summary>
        protected StringBuilder GetOrderByClause(List<DatabaseObjectName> columns, string order)
        {
            ExceptionGateway.CheckIsNull(columns, "columns");
            if (columns.Count < 1)
            {
                throw new Exception("collection is empty: columns");
            }
            return GetOrderByClause(columns.ConvertAll(don => { return don.ToString(); }), order, true);
        }
        /// <summary>
        /// Empty or null column lists throw. One direction is appended after all columns: "Order By
        /// [A], [B] DESC".
        /// </summary>
        protected StringBuilder GetOrderByClause(List<string> columns, string order, bool applyQuote)
        {
            ExceptionGateway.CheckIsNull(columns, "columns");
            if (columns.Count < 1)
            {
                throw new Exception("collection is empty: columns");
            }
            StringBuilder orderByClause = new StringBuilder(TEXT_ORDER_BY);
            // With applyQuote false, the names are appended exactly as given, for example names
            // that are already qualified or quoted.
            if (applyQuote)
            {
                orderByClause.Append(" ").Append('[').Append(columns[0]).Append(']');
                for (int i = 1; i < columns.Count; i++)
                {
                    orderByClause.Append(", ").Append('[').Append(columns[i]).Append(']');
                }
            }
            else
            {
                orderByClause.Append(" ").Append(columns[0]);
                for (int i = 1; i < columns.Count; i++)
                {
                    orderByClause.Append(", ").Append(columns[i]);
                }
            }
            orderByClause.Append(' ').Append(order);
            return orderByClause;
        }
        /// <summary>
        /// Combiner i joins comparison i and i+1. With no combiners every join is AND; an unknown
        /// symbol also gives AND; an index past the list returns null, which StringBuilder.Append
        /// treats as nothing, so the two comparisons run together.
        /// </summary>
        private string GetCombinationText(int currentIdx, List<char> combinerSymbols)
        {
            if ((combinerSymbols == null) || (combinerSymbols.Count == 0))// default to AND
            {
                return CombinationSymbols.AND_TEXT;
            }
            if (currentIdx < combinerSymbols.Count)
            {
                switch (combinerSymbols[currentIdx])
                {
                    case CombinationSymbols.AND_CHAR:
                        return CombinationSymbols.AND_TEXT;
                    case CombinationSymbols.OR_CHAR:
                        return CombinationSymbols.OR_TEXT;
                    default:
                        return CombinationSymbols.AND_TEXT; // default
                }
            }
            else
            {
                return null;// signifies that is the last symbol
            }
        }
        protected StringBuilder GetSETClause(List<DBParameter> dbParams)
        {
            StringBuilder sb = new StringBuilder(500);
            if (dbParams.Count > 0)
            {
                sb.Append(" ").Append('[').Append(dbParams[0].DataSourceName).Append(']')
                    .Append(" = ").Append(dbParams[0].ParameterName);
                if (dbParams.Count > 1)
                {
                    for (int i = 1; i < dbParams.Count; i++)
                    {
                        sb.Append(',').AppendLine().Append('[').Append(dbParams[i].DataSourceName).Append(']')
                            .Append(" = ").Append(dbParams[i].ParameterName);
                    }
                }
                sb.Append(" ");
            }
            return sb;
        }
        /// <summary>
        /// Appends the bracketed name to the given builder and returns that same builder, so calls
        /// can be chained.
        /// </summary>
        protected StringBuilder GetSafeName(StringBuilder sb, string DBName)
        {
            return sb.Append('[').Append(DBName).Append(']');
        }
        #endregion

        #region child relationship methods
        /// <summary>
        /// Applies the single-table overload to each table in turn.
        /// </summary>
        protected void AttachRelationshipsToMetaTable(List<Table> metaTables)
        {
            foreach (Table metaTable in metaTables)
            {
                AttachRelationshipsToMetaTable(metaTable);
            }
        }
        /// <summary>
        /// Needs the relationship maps still alive, so it works only until CreateMetaDataTables
        /// releases them. The table receives the list stored in the map itself. A table absent from
        /// a map keeps whatever relationships it already had.
        /// </summary>
        protected void AttachRelationshipsToMetaTable(Table mTable)
        {
            string key = GetFullTableName(mTable.Name, mTable.Schema);
            List<DBRelationship> _ParentRelationshipList;
            List<DBRelationship> _ChildRelationshipList;

            if (_ParentRelationships.ContainsKey(key))
            {
                _ParentRelationshipList = _ParentRelationships[key];
                if (_ParentRelationshipList != null)
                {
                    mTable.ParentRelationships = _ParentRelationshipList;
                }
            }
            if (_ChildRelationships.ContainsKey(key))
            {
                _ChildRelationshipList = _ChildRelationships[key];
                if (_ChildRelationshipList != null)
                {
                    mTable.ChildRelationships = _ChildRelationshipList;
                }
            }
        }
        /// <summary>
        /// Resolves each requested name to a cloned column wrapped as a filter, throwing when a
        /// column is missing. actualColumns is returned only when every filter is an equality;
        /// otherwise it is null.
        /// </summary>
        protected List<FilterColumn> GetColumnsFromProcessingRequests(Attribute atr, Table metaTable, out List<Column> actualColumns, out List<char> combiners)
        {
            // Each requested name may carry a comparison prefix, which is removed before the
            // column is looked up by name.
            List<string> requestedNames = GetColumnNamesFromProcessingRequests(atr, out combiners);
            actualColumns = new List<Column>(requestedNames.Count);
            List<FilterColumn> filterColumns = new List<FilterColumn>(requestedNames.Count);
            List<string> aliases = new List<string>(metaTable.Columns.Count);
            foreach (string columnName in requestedNames)
            {
                string equalityText;
                string cleanColumnName;
                char symbol = DeriveEqualitySymbol(columnName, out equalityText, out cleanColumnName);
                Column actualTableColumn = metaTable.FindColumn(cleanColumnName);
                if (actualTableColumn == null)
                {
                    // The error message leaves out the table name when the table has none.
                    if (string.IsNullOrEmpty(metaTable.Name))
                    {
                        throw new InvalidOperationException(string.Format("Filter column defined in processing instructions not found for column {0}", cleanColumnName));
                    }
                    throw new InvalidOperationException(string.Format("Filter column defined in processing instructions not found for column {0}.{1}", metaTable.Name, cleanColumnName));
                }
                if (symbol == EqualitySymbols.EQUALS_CHAR)
                {
                    actualColumns.Add(actualTableColumn);
                }
                // The filter wraps a new Column built from the table's column, so it is this new
                // object, not the table's column, whose alias is suffixed below.
                Column clone = new Column(actualTableColumn);
                FilterColumn filterColumn = new FilterColumn(symbol, equalityText, clone);
                filterColumns.Add(filterColumn);
                // Repeated aliases get a count suffix: the second "Id" becomes "Id1", the third
                // "Id2". The raw alias is recorded, not the suffixed one.
                string uniqueName = GetUniqueName(aliases, filterColumn.Alias);
                aliases.Add(filterColumn.Alias);
                filterColumn.Alias = uniqueName;
            }
            // actualColumns is also null when no names were requested at all.
            if ((actualColumns.Count != requestedNames.Count) || (actualColumns.Count == 0))
            {
                actualColumns = null;
            }
            return filterColumns;
        }
        /// <summary>
        /// Counting is case-sensitive, so "id" and "Id" are not counted together.
        /// </summary>
        private string GetUniqueName(List<string> AllNames, string candidateName)
        {
            List<string> similarAliases = AllNames.FindAll(s => { return s.Equals(candidateName, StringComparison.Ordinal); });
            return similarAliases.Count == 0 ? candidateName : candidateName + similarAliases.Count.ToString();
        }
        #endregion

        #region member properties
        /// <summary>
        /// Set by the constructor when it reads from the database. For a supplied model, it
        /// reflects whatever TargetDatabaseName attribute that model carries.
        /// </summary>
        public string ActiveDBName
        {
            get { return EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName); }
        }
        /// <summary>
        /// For example, table Sales.Order with postfix "_PK" gives "Sales.Order_PK". A null table
        /// throws ArgumentException. Subclasses may override this to change statement naming.
        /// </summary>
        public virtual StringBuilder GetObjectName(Table t, string postfix)
        {
            if (t == null)
            {
                throw new ArgumentException();
            }
            StringBuilder name = new StringBuilder(200);
            return name.Append(t.Schema).Append('.').Append(t.Name).Append(postfix);
        }
        #endregion

        #region member methods
        /// <summary>
        /// Builds tables from the database only when the model has no entities; otherwise returns
        /// the tables already in the model.
        /// </summary>
        public List<Table> GetMetaDataTables()
        {
            List<Table> metaTables;
            if (EntityModel.Entities.Count == 0)
            {
                metaTables = CreateMetaDataTables();
            }
            else
            {
                // Tables are listed entity by entity, in model order. The capacity is only a
                // starting size, since one entity can hold several tables.
                metaTables = new List<Table>(EntityModel.Entities.Count);
                foreach (Entity entity in EntityModel.Entities)
                {
                    foreach (Table table in entity.Tables)
                    {
                        metaTables.Add(table);
                    }
                }
            }
            return metaTables;
        }
        /// <summary>
        /// Returns the live model instance that the constructor built or received.
        /// </summary>
        public EntityModel GetSource()
        {
            return EntityModel;
        }
        #endregion

        #region Implementation of IPersistanceProvider
        /// <summary>
        /// The runtime type's short name, so each concrete generator reports its own name.
        /// </summary>
        public string ProviderName
        {
            get { return GetType().Name; }
        }
        public string ProviderDescription
        {
            // The assembly-qualified name of the concrete type, which fully identifies that
            // generator type.
            get { return GetType().AssemblyQualifiedName; }
        }
        /// <summary>
        /// Calls GetStatements each time, so statements are rebuilt on every request.
        /// </summary>
        public List<IPersistanceAttribute> GetPersistanceAttributes()
        {
            List<TableStatement> outPutStatemenets = GetStatements();

            // Each statement is converted through OutputStatement.GetPersistanceAttribute, keeping
            // the order of GetStatements.
            return outPutStatemenets.ConvertAll(OutputStatement.GetPersistanceAttribute);
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// A generated statement together with the metadata needed to use it: the source table,
        /// statement type, optional relationship and input parameters. Combiners, Id, Description
        /// and RelationshipResolutionInfo are set only through their properties.
        /// </summary>
        public class TableStatement : OutputStatement
        {
            #region member fields
            private DBStatementTypes _queryType;
            private Table _PrimaryTable;
            private DBRelationship _Relationship;
            private List<DBParameter> _RequiredStatementInputs;
            private TertiaryEntityRelationshipResolutionInfo _RelationshipResolutionInfo;
            private List<char> _Combiners;
            #endregion

            string _Description;
            string _Id;

            public string Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            public string Description
            {
                get { return _Description; }
                set { _Description = value; }
            }
            public List<char> Combiners
            {
                get { return _Combiners; }
                set { _Combiners = value; }
            }
            public DBRelationship Relationship
            {
                get { return _Relationship; }
                set { _Relationship = value; }
            }
            public Table PrimaryTable
            {
                get { return _PrimaryTable; }
                set { _PrimaryTable = value; }
            }
            public DBStatementTypes QueryType
            {
                get { return _queryType; }
                set { _queryType = value; }
            }
            public List<DBParameter> RequiredStatementInputs
            {
                get { return _RequiredStatementInputs; }
                set { _RequiredStatementInputs = value; }
            }
            public TertiaryEntityRelationshipResolutionInfo RelationshipResolutionInfo
            {
                get { return _RelationshipResolutionInfo; }
                set { _RelationshipResolutionInfo = value; }
            }
            /// <summary>
            /// Statement with no relationship.
            /// </summary>
            public TableStatement(StringBuilder statement, StringBuilder name, Table metaTable,
                DBStatementTypes queryType, List<DBParameter> requiredStatementInputs,
                StringBuilder persistanceName, VirtualLocation externalStore)
                : this(statement, name, metaTable, queryType, null, requiredStatementInputs, persistanceName, externalStore)
            {

            }
            /// <summary>
            /// The statement text, name, persistance name and external store go to the base. The
            /// relationship may be null, as in the overload above.
            /// </summary>
            public TableStatement(StringBuilder statement, StringBuilder name, Table metaTable,
                DBStatementTypes queryType, DBRelationship relationship, List<DBParameter> requiredStatementInputs,
                StringBuilder persistanceName, VirtualLocation externalStore)
                : base(statement, name, persistanceName, externalStore)
            {
                _PrimaryTable = metaTable;
                _queryType = queryType;
                _RequiredStatementInputs = requiredStatementInputs;
                _Relationship = relationship;
            }
        }
        #endregion
    }
}
