using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;

using Oracle.DataAccess.Client;
using AlleNor;
using AlleNor.Modelling;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.Oracle.Extensions;
using AlleNor.DBMS.Configuration;
using AlleNor.Collections;

namespace AlleNor.DBMS.Oracle
{
    /// <summary>
    /// Defines the names of the Oracle data types.
    /// </summary>
    public static class DataType
    {
        public const String BOOLEAN                                 = "boolean";
        public const String FLOAT                                   = "float";
        public const String OBJECT                                  = "object";
        public const String COLLECTION                              = "collection";
        
        public const String BFILE                                  = "bfile";
        public const String BINARY_DOUBLE                          = "binary_double";
        public const String BINARY_FLOAT                           = "binary_float";
        public const String BINARY_INTEGER                          = "binary_integer";
        public const String BLOB                                   = "blob";
        public const String CHAR                                   = "char";
        public const String CLOB                                   = "clob";
        public const String DATE                                   = "date";
        public const String INTERVAL_DAY_TO_SECOND                 = "interval day to second";
        public const String INTERVAL_YEAR_TO_MONTH                 = "interval year to month";
        public const String LONG                                   = "long";
        public const String LONG_RAW                               = "long raw";
        public const String NCHAR                                  = "nchar";
        public const String NCLOB                                  = "nclob";
        public const String NUMBER                                 = "number";
        public const String NVARCHAR2                              = "nvarchar2";
        public const String PLS_INTEGER                            = "pls_integer";
        public const String RAW                                    = "raw";
        public const String REF                                    = "ref";
        public const String REF_CURSOR                             = "ref cursor";
        public const String ROWID                                  = "rowid";
        public const String TIMESTAMP                              = "timestamp";
        public const String TIMESTAMP_WITH_LOCAL_TIMEZONE          = "timestamp with local time zone";
        public const String TIMESTAMP_WITH_TIME_ZONE               = "timestamp with time zone";
        public const String UROWID                                 = "urowid";
        public const String VARCHAR2                               = "varchar2";
        public const String XMLType                                = "xmltype";

        /// <summary>
        /// If typeName matches any system type, such as Blob, the property 'Type' in the result is reverted to its native name
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns>The type property in its correct case</returns>
        public static string ConfirmDBType(String typeName)
        {
            if (typeName != null)
            {
                // The constants are all lowercase, so lowering the input is what makes the match
                // case-insensitive.
                switch (typeName.ToLower())
                {
                    case DataType.OBJECT: return DataType.OBJECT;
                    case DataType.COLLECTION: return DataType.COLLECTION;
                    case DataType.BFILE: return DataType.BFILE;
                    case DataType.BINARY_DOUBLE: return DataType.BINARY_DOUBLE;
                    case DataType.BINARY_FLOAT: return DataType.BINARY_FLOAT;
                    case DataType.BLOB: return DataType.BLOB;
                    case DataType.CHAR: return DataType.CHAR;
                    case DataType.CLOB: return DataType.CLOB;
                    case DataType.DATE: return DataType.DATE;
                    case DataType.INTERVAL_DAY_TO_SECOND: return DataType.INTERVAL_DAY_TO_SECOND;
                    case DataType.INTERVAL_YEAR_TO_MONTH: return DataType.INTERVAL_YEAR_TO_MONTH;
                    case DataType.LONG: return DataType.LONG;
                    case DataType.LONG_RAW: return DataType.LONG_RAW;
                    case DataType.NCHAR: return DataType.NCHAR;
                    case DataType.NCLOB: return DataType.NCLOB;
                    case DataType.NUMBER: return DataType.NUMBER;
                    case DataType.NVARCHAR2: return DataType.NVARCHAR2;
                    case DataType.RAW: return DataType.RAW;
                    case DataType.REF: return DataType.REF;
                    case DataType.ROWID: return DataType.ROWID;
                    case DataType.TIMESTAMP: return DataType.TIMESTAMP;
                    case DataType.TIMESTAMP_WITH_LOCAL_TIMEZONE: return DataType.TIMESTAMP_WITH_LOCAL_TIMEZONE;
                    case DataType.TIMESTAMP_WITH_TIME_ZONE: return DataType.TIMESTAMP_WITH_TIME_ZONE;
                    case DataType.UROWID: return DataType.UROWID;
                    case DataType.VARCHAR2: return DataType.VARCHAR2;
                    case DataType.XMLType: return DataType.XMLType;
                    default: return typeName; 
                }
            }
            else
                return null;
        }

    }

    /// <summary>
    /// Class that inherits off IDatabaseObjectsProvider should override all methods so that it 
    /// provides the exact implementation for each member in the Database type
    /// </summary>
    public class DatabaseObjectsProvider : IDatabaseObjectsProvider, IDisposable
    {
        const Char TERMINAL_CHAR_PROCESSING_REQUEST = '~';

        #region Fields
        private bool _Disposed = false;
        private Database _DB = null;
        private OracleConnection conn;
        private string _DbStatementParameterPrefix = ":";
        private char _IdentifierQuoteOpen = '"';
        private char _IdentifierQuoteClose = '"';
        private SelectionGroup _ObjectSelectionModifier;
        private NamedGroup<DataView<DataColumn>> _VirtualViews;
        #endregion

        /// <summary>
        /// Return the name of the database factory type
        /// Examples could be Oracle. for Oracle data source
        /// </summary>
        public string DBMSProviderFactoryName
        {
            get { return "Oracle.DataAccess.Client"; }
        }

        /// <summary>
        /// Return true when the underlying DBMS supports submitting multiple
        /// statements per call.
        /// </summary>
        public bool DbmsSupportsMultipleStatementsPerCall
        {
            get 
            {
                return true;
            }
        }

        /// <summary>
        /// Get/Set the opening quote char for marking identifier names
        /// Examples for Sql server may be: "[", for MySQL "`" 
        /// &quot; .
        /// </summary>
        public char IdentifierQuoteOpen
        {
            get { return _IdentifierQuoteOpen; }
            set { _IdentifierQuoteOpen = value; }
        }



        /// <summary>
        /// Get/Set the closing quote char for marking identifier names
        /// Examples for Sql server may be: "]", for MySQL "`" 
        /// &quot; .
        /// </summary>
        public char IdentifierQuoteClose
        {
            get { return _IdentifierQuoteClose; }
            set { _IdentifierQuoteClose = value; }
        }

        /// <summary>
        /// Get/Set the statement parameter prefix
        /// Examples for Sql server may be: "@" , for MySQL in ODBC, "?"
        /// </summary>
        public String DbStatementParameterPrefix
        {
            get { return _DbStatementParameterPrefix; }
            set { _DbStatementParameterPrefix = value; }
        }

        /// <summary>
        /// Set a named group of virtual views
        /// </summary>
        public NamedGroup<DataView<DataColumn>> VirtualViews
        {
            set { _VirtualViews = value; }
        }

        /// <summary>
        /// Selection modifier
        /// </summary>
        public SelectionGroup ObjectSelectionModifier
        {
            get { return _ObjectSelectionModifier; }
            set { _ObjectSelectionModifier = value; }
        }
        /// <summary>
        /// Get the database object
        /// </summary>
        public Database DB
        {
            get { return _DB; }
        }

        /// <summary>
        /// Use it to return the current active db name, opened by the client
        /// or during migration of a database
        /// </summary>
        public string ActiveDBName
        {
            get { return _DB.DatabaseName; }
        }

        /// <summary>
        /// Use it to return the server on which the db exists, opened by the client
        /// or during migration of a database
        /// </summary>
        public string ActiveServerName
        {
            get { return _DB.Server; }
        }

        #region .ctors
        public DatabaseObjectsProvider(string dbConnectionString, NamedGroup<DataView<DataColumn>> virtualViews)
        {
            // ConnectionString is assigned before getConnection is called, so the connection
            // returned is built from this string.
            DataConnector.ConnectionString = dbConnectionString;
            conn = DataConnector.getConnection();
            // Open is called only from Closed, because calling Open on a connection that is
            // already open throws.
            if(conn.State == System.Data.ConnectionState.Closed)
                conn.Open();
            _DB = new Database(conn);
            // A null argument becomes an empty group, so GetAllVirtualViews never dereferences
            // null.
            if (virtualViews == null)
                _VirtualViews = new NamedGroup<DataView<DataColumn>>();
            else
                _VirtualViews = virtualViews;
        }
        /// <summary>
        /// This form opens no connection and leaves _DB null. Only the virtual-view members can be
        /// used here; tables, views, procedures and server names need the connection
        /// constructor.
        /// </summary>
        public DatabaseObjectsProvider(NamedGroup<DataView<DataColumn>> virtualViews)
        {
            InputValidator.ArgumentNullCheck(virtualViews, "virtualViews");
            _VirtualViews = virtualViews;
        }

        #endregion


        /// <summary>
        /// Values are appended as given, with no quoting. ("ORCL", "app", "pw") gives "DATA
        /// SOURCE=ORCL; USER ID=app;PASSWORD= pw;".
        /// </summary>
        public static String CreateConnectionString(String serverName, String user, String pwd)
        {
            StringBuilder name = new StringBuilder(100);
            name.Append("DATA SOURCE=").Append(serverName).Append("; ");
            name.Append("USER ID=").Append(user).Append(";");
            name.Append("PASSWORD= ").Append(pwd).Append(";");
            return name.ToString();
        }
        /// <summary>
        /// Get all user defined stored procedures matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleStoredProcedure objects</returns>
        public List<OracleStoredProcedure> GetUserStoredProcedures()
        {
            // A null modifier or the All flag returns every procedure. A modifier with no
            // procedure list returns an empty list rather than everything.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllStoredProcedures)
            {
                if (_ObjectSelectionModifier.StoredProcedures == null)
                    return new List<OracleStoredProcedure>(0);
                return GetStoredProceduresBySelectionGroup();
            }
            return GetAllStoredProcedures();
        }



        /// <summary>
        /// Get all user defined tables matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleTable objects</returns>
        public List<OracleTable> GetUserTables()
        {
            // A null modifier or AllTables returns every table. A modifier without a Tables list
            // selects nothing.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllTables)
            {
                if (_ObjectSelectionModifier.Tables == null)
                    return new List<OracleTable>(0);
                return GetTablesBySelectionGroup();
            }
            return GetAllUserTables();
        }



        /// <summary>
        /// Get all user defined views matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleView objects</returns>
        public List<OracleView> GetUserViews()
        {
            // A null modifier or AllViews returns every view. A modifier without a Views list
            // selects nothing.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllViews)
            {
                if (_ObjectSelectionModifier.Views == null)
                    return new List<OracleView>(0);
                return GetViewsBySelectionGroup();
            }
            return GetAllViews();
        }

        /// <summary>
        /// Get a reference to virtual views configured by the user
        /// </summary>
        /// <returns></returns>
        public List<DataView<DataColumn>> GetVirtualViews()
        {
            // GetVirtualViewsBySelectionGroup itself returns an empty list when the modifier has
            // no VirtualViews list.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllVirtualViews)
            {
                return GetVirtualViewsBySelectionGroup();
            }
            return GetAllVirtualViews();
        }

        /// <summary>
        /// Get all user defined tables for the current repository database
        /// </summary>
        /// <returns>A List of OracleTable objects</returns>
        private List<OracleTable> GetAllUserTables()
        {
            List<OracleTable> list = new List<OracleTable>(200);
            list = _DB.Tables;
            return list;
        }
        /// <summary>
        /// Get all user defined views for the current repository database
        /// </summary>
        /// <returns>A List of OracleView objects</returns>
        private List<OracleView> GetAllViews()
        {
            List<OracleView> list = new List<OracleView>(200);
            list = _DB.Views;
            return list;
        }

        /// <summary>
        /// Get all user defined stored procedures for the current repository database
        /// </summary>
        /// <returns>A List of OracleStoredProcedure objects</returns>
        private List<OracleStoredProcedure> GetAllStoredProcedures()
        {
            List<OracleStoredProcedure> list = new List<OracleStoredProcedure>(200);
            list = _DB.StoredProcedures;
            return list;
        }

        private List<DataView<DataColumn>> GetAllVirtualViews()
        {
            return (_VirtualViews.Items);
        }

        /// <summary>
        /// Returns the primary key column names of the given table or view.
        /// </summary>
        /// <param name="table">A table or view</param>
        /// <returns></returns>
        public List<String> FindPrimaryKeys(OracleTableViewBase table)
        {
            return table.PrimaryKeys;
        }

        /// <summary>
        /// End the session
        /// </summary>
        public void End()
        {
            if (conn != null && conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the input is null or empty or has no line after
        /// the header. Rows that don't have exactly 10 pipe-separated fields are skipped.
        /// </summary>
        public static List<AlleNor.DBMS.MetaData.DataView<DataColumn>> ImportVirtualViewsAsPSV(string columnData)
        {
            List<AlleNor.DBMS.MetaData.DataView<DataColumn>> views = null;
            if (!string.IsNullOrEmpty(columnData))
            {
                // Lines must end with Environment.NewLine. A file with other line endings stays
                // one line and yields null.
                string[] livCols = columnData.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (livCols.Length > 1)
                {
                    views = new List<AlleNor.DBMS.MetaData.DataView<DataColumn>>();
                    // Starts at 1 because the first line is a header.
                    for (int k = 1; k < livCols.Length; k++)
                    {
                        string[] colData = livCols[k].Split('|');
                        if (colData.Length == 10)
                        {
                            // Fields by index: 0 column name, 1 type, 2 length, 3 nullable, 4 in
                            // primary key, 6 schema, 7 custom table name, 8 parent view, 9 column
                            // alias.
                            string ColumnName = colData[0];
                            string ColDataType = DataType.ConfirmDBType(colData[1]);
                            // int.Parse and Boolean.Parse throw FormatException on a bad value and
                            // abort the whole import. Boolean.Parse accepts "True" or "False" in
                            // any case.
                            int length = int.Parse(colData[2]);
                            Boolean IsNullable = Boolean.Parse(colData[3]);
                            Boolean InPrimaryKey = Boolean.Parse(colData[4]);
                            String schema = colData[6];
                            // "ID|number|22|False|True|x|HR||EMP|" puts column ID, with alias ID,
                            // into view EMP of schema HR, and EMP becomes the custom name.
                            String customTableName = string.IsNullOrEmpty(colData[7]) ? colData[8] : colData[7];
                            string parentTable = colData[8];
                            string parentTable_columnAlias = string.IsNullOrEmpty(colData[9]) ? ColumnName : colData[9];

                            // Rows are grouped by parent view name, ignoring case. Schema and
                            // custom name come from the first row seen for that view.
                            DataView<DataColumn> foundView = views.Find(d => d.Name.Equals(parentTable, StringComparison.OrdinalIgnoreCase));
                            if (foundView == null)
                            {
                                foundView = new DataView<DataColumn>(parentTable, schema);
                                foundView.ParentEntityName = customTableName;
                                views.Add(foundView);
                            }
                            DataColumn col = new DataColumn(ColumnName, ColDataType, length, InPrimaryKey, false, IsNullable, false, parentTable_columnAlias, false,
                                false, SimpleSearchabilityTypes.None, schema, parentTable, null, null, null, false);
                            foundView.Columns.Add(col);
                        }
                    }
                }
            }
            return views;
        }
        /// <summary>
        /// dataType is matched case-sensitively. Only the timestamp cases and "XMLType" keep a
        /// resolved DataType. Every other value, including unknown ones, is queued in
        /// ColumnsWithUnresolvedDataTypes. MaxLength is set in every case.
        /// </summary>
        public  void AssignDataType<T>(List<T> ColumnsWithUnresolvedDataTypes, T metaColumn, string typeName, string dataType, int MaxLength, String schema) where T : DataColumn
        {
            metaColumn.DataType = DataType.ConfirmDBType(typeName);
            switch (dataType)
            {
                // The three timestamp kinds are flagged as computed, and their DataType stays the
                // confirmed typeName.
                case "TimeStamp":
                    metaColumn.IsComputed = true;
                    break;
                case "TimeStampLTZ":
                    metaColumn.IsComputed = true;
                    break;
                case "TimeStampTZ":
                    metaColumn.IsComputed = true;
                    break;
                // "None" leaves an empty string here, while OBJECT, COLLECTION and unknown kinds
                // leave null.
                case "None":
                    metaColumn.DataType = String.Empty;
                    ColumnsWithUnresolvedDataTypes.Add(metaColumn);
                    break;
                case "XMLType":
                    // This gives "xmltype".
                    metaColumn.DataType = DataType.ConfirmDBType(dataType);
                    break;
                case "OBJECT":
                    metaColumn.DataType = null;
                    ColumnsWithUnresolvedDataTypes.Add(metaColumn);
                    break;
                case "COLLECTION":
                    metaColumn.DataType = null;
                    ColumnsWithUnresolvedDataTypes.Add(metaColumn);
                    break;
                default:
                    //Some object relational data types are of none system type in the view ALL_TAB_COLUMNS
                    //So resolve the meta data here
                    metaColumn.DataType = null;
                    ColumnsWithUnresolvedDataTypes.Add(metaColumn);
                    break;

            }
            metaColumn.MaxLength = MaxLength;
        }
        /// <summary>
        /// Get the confirmed type name for a column and whether its data type
        /// is an object or collection type.
        /// </summary>
        /// <param name="_typeName">Original type, thru traditional checks</param>
        /// <param name="dataType">The data type</param>
        /// <param name="isUserDefined">Output parameter, to denote if the column is OUDT</param>
        /// <returns></returns>
        public static String GetDataTypeProperties(String _typeName, String dataType
            , out Boolean isUserDefined)
        {
            string typeName = DataType.ConfirmDBType(_typeName);
            isUserDefined = false;
            switch (dataType)
            {
                case "None":
                    typeName = null;
                    break;
                case "XMLType":
                    typeName = DataType.ConfirmDBType(dataType);
                    break;
                case "OBJECT":
                    isUserDefined = true;
                    break;
                case "COLLECTION":
                    isUserDefined = true;
                    break;
            }
            return typeName;
        }

        /// <summary>
        /// A null or empty schema is passed on as an empty string, so the result's Schema is never
        /// null.
        /// </summary>
        internal static DBUserDefinedType ResolvedUserDefinedType(string typeName, string dataType, String schema, DatabaseObjectsProvider dbProvider)
        {
            DBUserDefinedType resolvedType;
            if (!String.IsNullOrEmpty(schema))
                resolvedType = dbProvider.DeriveUserDefinedDataType(typeName, dataType, schema);
            else
                resolvedType = dbProvider.DeriveUserDefinedDataType(typeName, dataType, string.Empty);
            return resolvedType;
        }

        /// <summary>
        /// Without an object to inspect there are no requests, so an empty list is returned.
        /// </summary>
        public List<ProcessingRequest> DeriveProcessingRequests()
        {
            return new List<ProcessingRequest>(0);
        }

        public List<ProcessingRequest> DeriveProcessingRequests(ObjectName smoObject, ProcessingRequest.Targets target, IPropertyManager propertyManager)
        {
            return smoObject.GetConfigurationProperties(this, propertyManager).Convert(target);
        }
        public List<ProcessingRequest> DeriveProcessingRequests(OracleColumn smoObject, OracleTableViewBase parent, ProcessingRequest.Targets target, IPropertyManager propertyManager)
        {
            return smoObject.GetConfigurationProperties(parent, this, propertyManager).Convert(target);
        }
        /// <summary>
        /// Use to obtain meta data that resolves system class type to OUDT
        /// </summary>
        /// <param name="name"></param>
        /// <param name="systemType"></param>
        /// <returns></returns>
        public DBUserDefinedType DeriveUserDefinedDataType(string name, string systemType, string schema)
        {
            DBUserDefinedType userDefined = new DBUserDefinedType();
            userDefined.DbPrimitiveType = systemType;
            userDefined.Name = name;
            userDefined.Schema = schema;
            return userDefined;
        }


        /// <summary>
        /// Builds the meta data view of the columns of the supplied table or view
        /// </summary>
        /// <param name="t"></param>
        /// <param name="ColumnsWithUnresolvedDataTypes"></param>
        /// <returns></returns>
        public DataView<DataColumn> DeriveMetaData(OracleTableViewBase t,
            out List<DataColumn> ColumnsWithUnresolvedDataTypes)
        {
            DataView<DataColumn> TableSchema = new DataView<DataColumn>(t.SchemaObject, t.Schema);
            ColumnsWithUnresolvedDataTypes = new List<DataColumn>(2);
            foreach (OracleColumn column in t.Columns)
            {
                DataColumn metaColumn = new DataColumn();
                metaColumn.ParentTable = t.SchemaObject;
                metaColumn.TableSchema = t.Schema;
                metaColumn.DataSourceName = column.ColumnName;
                // AssignDataType must run first. Its DataType is overwritten on the next line, but
                // the IsComputed flag it sets for timestamps is kept by the check below.
                this.AssignDataType<DataColumn>(ColumnsWithUnresolvedDataTypes, metaColumn, column.OracleUserDefinedName, column.DataType, column.MaxLength, t.Schema);
                metaColumn.DataType = column.DataType;
                metaColumn.IsNullable = column.IsNullable;
                metaColumn.IsIdentity = column.IsIdentity;
                metaColumn.InPrimaryKey = column.IsPrimaryKey;
                metaColumn.IsForeignKey = column.IsForeignKey;
                metaColumn.IsFullTextIndexed = column.IsFullTextIndexed;
                metaColumn.Name = column.ColumnName;
                // Keeps the timestamp flag from AssignDataType. Otherwise the column's own
                // IsComputed is used.
                if (!metaColumn.IsComputed)
                    metaColumn.IsComputed = column.IsComputed;
                TableSchema.Columns.Add(metaColumn);
            }
            return TableSchema;
        }

        /// <summary>
        /// Get all user defined virtual views matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of virtual views</returns>
        public List<DataView<DataColumn>> GetVirtualViewsBySelectionGroup()
        {
            // The same rule applies to each BySelectionGroup method. The list kind is read once
            // per call. An exclusion list keeps objects not named in it, any other list keeps only
            // the named ones, and matching uses both name and schema.
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, "The selection modifier can't be null");
            List<DataView<DataColumn>> list = new List<DataView<DataColumn>>(10);
            // A modifier without a VirtualViews list selects nothing, so an empty list is
            // returned.
            if (_ObjectSelectionModifier.VirtualViews == null)
            {
                list = new List<DataView<DataColumn>>();
                return list;
            }
            bool isExclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.VirtualViews);
            // The result keeps the order of _VirtualViews.Items.
            foreach (DataView<DataColumn> oView in _VirtualViews.Items)
            {
                if (isExclusionList)
                {
                    if (SelectionGroup.NotInList(oView.Name, oView.Schema, _ObjectSelectionModifier.VirtualViews.Items))
                    {
                        list.Add(oView);
                    }
                }
                else
                {
                    if (SelectionGroup.IsInList(oView.Name, oView.Schema, _ObjectSelectionModifier.VirtualViews.Items))
                    {
                        list.Add(oView);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Get all user defined tables matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleTable objects</returns>
        public List<OracleTable> GetTablesBySelectionGroup()
        {
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, "The selection modifier can't be null");
            List<OracleTable> list = new List<OracleTable>(100);
            if (_ObjectSelectionModifier.Tables == null)
            {
                list = new List<OracleTable>();
                return list;
            }
            bool isExclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.Tables);
            // The result keeps the order of _DB.Tables.
            foreach (OracleTable t in _DB.Tables)
            {
                if (isExclusionList)
                {
                    if (SelectionGroup.NotInList(t.SchemaObject, t.Schema, _ObjectSelectionModifier.Tables.Items))
                    {
                        list.Add(t);
                    }
                }
                else
                {
                    if (SelectionGroup.IsInList(t.SchemaObject, t.Schema, _ObjectSelectionModifier.Tables.Items))
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Get all user defined stored procedures matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleStoredProcedure objects</returns>
        public List<OracleStoredProcedure> GetStoredProceduresBySelectionGroup()
        {
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, "The selection modifier can't be null");
            List<OracleStoredProcedure> list = new List<OracleStoredProcedure>(100);
            if (_ObjectSelectionModifier.StoredProcedures == null)
            {
                list = new List<OracleStoredProcedure>();
                return list;
            }
            bool isExclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.StoredProcedures);
            // The result keeps the order of _DB.StoredProcedures.
            foreach (OracleStoredProcedure p in _DB.StoredProcedures)
            {
                if (isExclusionList)
                {
                    if (SelectionGroup.NotInList(p.SchemaObject, p.Schema, _ObjectSelectionModifier.StoredProcedures.Items))
                    {
                        list.Add(p);
                    }
                }
                else
                {
                    if (SelectionGroup.IsInList(p.SchemaObject, p.Schema, _ObjectSelectionModifier.StoredProcedures.Items))
                    {
                        list.Add(p);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Get all user defined views matching the selection criteria specified if 
        /// _ObjectSelectionModifier is not null.
        /// </summary>
        /// <returns>A list of OracleView objects</returns>
        public List<OracleView> GetViewsBySelectionGroup()
        {
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, "The selection modifier can't be null");
            List<OracleView> list = new List<OracleView>(100);
            if (_ObjectSelectionModifier.Views == null)
            {
                list = new List<OracleView>();
                return list;
            }
            bool isExclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.Views);
            // The result keeps the order of _DB.Views.
            foreach (OracleView t in _DB.Views)
            {
                if (isExclusionList)
                {
                    if (SelectionGroup.NotInList(t.SchemaObject, t.Schema, _ObjectSelectionModifier.Views.Items))
                    {
                        list.Add(t);
                    }
                }
                else
                {
                    if (SelectionGroup.IsInList(t.SchemaObject, t.Schema, _ObjectSelectionModifier.Views.Items))
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Locked so concurrent Dispose calls close the connection only once. Later calls do
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if (!_Disposed)
                {
                    // The connection is closed only on an explicit Dispose. A finalizer must not
                    // touch another managed object, which may already have been finalized.
                    if (disposing)
                    {
                        End();
                    }
                }
                _Disposed = true;
            }
        }
        /// <summary>
        /// Reached only when Dispose was not called; GC.SuppressFinalize stops it otherwise.
        /// </summary>
        ~DatabaseObjectsProvider()
        {
            this.Dispose(false);
        }

        public List<DataCentricOperationTypes> GetStatementTypesThatRequireCursor()
        {
            // A new list is built on each call, so callers may change it freely.
            return new List<DataCentricOperationTypes>
                {
                    DataCentricOperationTypes.Create,
                    DataCentricOperationTypes.Alter,
                    DataCentricOperationTypes.Drop,
                    DataCentricOperationTypes.Delete,
                    DataCentricOperationTypes.Insert,
                    DataCentricOperationTypes.CustomQuery,
                    DataCentricOperationTypes.PrimaryKeyDelete,
                    DataCentricOperationTypes.PrimaryKeys,
                    DataCentricOperationTypes.GetAll,
                    DataCentricOperationTypes.ForeignKeys,
                    DataCentricOperationTypes.Update,
                    DataCentricOperationTypes.OptimisticUpdate
                };
        }

    }
}
