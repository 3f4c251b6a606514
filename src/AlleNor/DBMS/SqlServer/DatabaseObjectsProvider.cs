/*
 * Reads SQL Server schema metadata through SMO and turns it into the metadata model's DataView,
 * DataColumn, DBParameter and DBUserDefinedType objects. The connecting constructor opens a
 * ServerConnection, wraps it in a Server and attaches to the database named in the connection
 * string; every method that touches _DB or _DBServer depends on that having happened. Table, view
 * and stored-procedure listings go through the optional SelectionGroup in
 * _ObjectSelectionModifier, which either returns everything, excludes listed objects, or looks up
 * only listed ones, while virtual views come from an in-memory group instead of the database. Type
 * translation runs AssignDataType, then the public ResolveUserDefinedType, then
 * GetDataTypeProperties, then the internal ResolveUserDefinedType, which calls the Get* lookups
 * and DeriveUserDefinedDataType overloads. The prefetch helpers change SMO default init fields on
 * the shared Server before collections are enumerated, and Dispose or End closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using AlleNor;
using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.DBMS.SqlServer.Extensions;
using AlleNor.Modelling;
using SMO = Microsoft.SqlServer.Management.Smo;
using DataColumn = AlleNor.DBMS.MetaData.DataColumn;

namespace AlleNor.DBMS.SqlServer
{
    /// <summary>
    /// SQL Server DB Entities Provider, an object to retrieve database metadata
    /// </summary>
    public class DatabaseObjectsProvider : IDatabaseObjectsProvider, IDisposable
    {
        /// <summary>
        /// Fallback type name that AssignDataType writes when SMO reports SqlDataType.None for a
        /// column or parameter type.
        /// </summary>
        public const string DEFAULT_DATATYPE = @"nvarchar";

        #region Fields
        /// <summary>
        /// Set only by the connecting constructor, from the attached database's own name; the full
        /// names built for user-defined CLR types include it.
        /// </summary>
        string _ActiveDBName;
        /// <summary>
        /// Server name reported by the opened ServerConnection; stays null when the provider is
        /// built without a connection string.
        /// </summary>
        string _TrueServerName;
        /// <summary>
        /// Set to true on the first Dispose call, so a later Dispose or the finalizer does not run
        /// End again.
        /// </summary>
        bool _Disposed = false;

        /// <summary>
        /// SMO server shared by every lookup and prefetch; its default init fields are changed by
        /// the Set*Prefetch helpers and stay changed for later loads.
        /// </summary>
        Server _DBServer;
        /// <summary>
        /// Database that every table, view, procedure and type lookup reads from; assigned by
        /// ConnectToDB.
        /// </summary>
        Database _DB;
        /// <summary>
        /// Connection opened in the connecting constructor and closed by End.
        /// </summary>
        ServerConnection _ServerConnection;
        /// <summary>
        /// Passed into every DBParameter built by CreateDBParameter. Name conversion in that method
        /// uses a literal "@" instead of this value.
        /// </summary>
        string _DbStatementParameterPrefix = "@";
        /// <summary>
        /// Identifier quote characters default to SQL Server's bracket pair and can be replaced
        /// through the properties below.
        /// </summary>
        private char _IdentifierQuoteOpen = '[';
        private char _IdentifierQuoteClose = ']';

        // Flagging certain columns
        SelectionGroup _ObjectSelectionModifier;
        /// <summary>
        /// Group of in-memory views that GetVirtualViews returns or filters. The connecting
        /// constructor never leaves it null, and the other constructor rejects null.
        /// </summary>
        NamedGroup<DataView<DataColumn>> _VirtualViews;

        #endregion Fields

        #region Properties

        /// <summary>
        /// ADO.NET provider invariant name for the SQL Server client, returned as a constant.
        /// </summary>
        public string DBMSProviderFactoryName
        {
            get
            {
                return "System.Data.SqlClient";
            }
        }

        /// <summary>
        /// Always true for this provider: several statements may be sent in one call.
        /// </summary>
        public bool DbmsSupportsMultipleStatementsPerCall
        {
            get
            {
                return true;
            }
        }

        public char IdentifierQuoteOpen
        {
            get
            {
                return _IdentifierQuoteOpen;
            }
            set
            {
                _IdentifierQuoteOpen = value;
            }
        }

        public char IdentifierQuoteClose
        {
            get
            {
                return _IdentifierQuoteClose;
            }
            set
            {
                _IdentifierQuoteClose = value;
            }
        }

        public string DbStatementParameterPrefix
        {
            get
            {
                return _DbStatementParameterPrefix;
            }

            set
            {
                _DbStatementParameterPrefix = value;
            }
        }

        /// <summary>
        /// Null until the connecting constructor has run.
        /// </summary>
        public string TrueServerName
        {
            get
            {
                return _TrueServerName;
            }
        }

        /// <summary>
        /// Sets a set of fake objects that will appear as database entities. Sets a reference
        /// to DataView list.
        /// </summary>
        public NamedGroup<DataView<DataColumn>> VirtualViews
        {
            // Stores the caller's group reference rather than a copy, so later changes to that
            // group show up in GetVirtualViews.
            set
            {
                _VirtualViews = value;
            }
        }

        /// <summary>
        /// Null means no filtering: the GetUser* and GetVirtualViews methods then return every
        /// non-system object. When it is set, its All* flags and per-kind lists decide the result.
        /// </summary>
        public SelectionGroup ObjectSelectionModifier
        {
            get
            {
                return _ObjectSelectionModifier;
            }
            set
            {
                _ObjectSelectionModifier = value;
            }
        }

        public Server DBServer
        {
            get
            {
                return _DBServer;
            }
        }


        /// <summary>
        /// SMO database attached by ConnectToDB; null when the provider was built without a
        /// connection string.
        /// </summary>
        public Microsoft.SqlServer.Management.Smo.Database DB
        {
            get
            {
                return _DB;
            }
        }

        public string ActiveDBName
        {
            get
            {
                return _ActiveDBName;
            }
        }

        /// <summary>
        /// Returns the same field as TrueServerName.
        /// </summary>
        public string ActiveServerName
        {
            get
            {
                return _TrueServerName;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Connecting constructor. The steps must stay in this order: the connection is opened
        /// before TrueName and the database name are read, and the database is attached before its
        /// name is copied into _ActiveDBName.
        /// </summary>
        public DatabaseObjectsProvider(string dbConnectionString, NamedGroup<DataView<DataColumn>> virtualViews)
        {
            // Stores the connection string on DataConnector. The SqlConnection below is then built
            // from the stored value rather than from the parameter.
            DataConnector.ConnectionString = dbConnectionString;
            // SMO's Connect() below opens the connection, so it is handed over unopened.
            _ServerConnection = new ServerConnection(new System.Data.SqlClient.SqlConnection(DataConnector.ConnectionString));
            // The Server object uses this same ServerConnection, so opening the connection on the
            // next line serves every SMO call made through _DBServer.
            _DBServer = new Server(_ServerConnection);
            _ServerConnection.Connect();

            // Trusted servername
            _TrueServerName = _ServerConnection.TrueName;

            // Connect to database specified via connection string
            ConnectToDB(_ServerConnection.DatabaseName);
            // _DB must already be set by ConnectToDB here. The database name comes from the
            // connection string's catalog.
            _ActiveDBName = _DB.Name;

            // A null group is replaced with an empty one, so GetVirtualViews returns an empty list
            // instead of dereferencing null.
            if (virtualViews == null)
            {
                _VirtualViews = new NamedGroup<DataView<DataColumn>>();
            }
            else
            {
                _VirtualViews = virtualViews;
            }
        }

        /// <summary>
        /// Builds a provider with no server, connection or database. Only the static helpers, the
        /// virtual-view methods and End (which checks for a connection) can be used without those.
        /// Unlike the connecting constructor, a null group is rejected here.
        /// </summary>
        public DatabaseObjectsProvider(NamedGroup<DataView<DataColumn>> virtualViews)
        {
            InputValidator.ArgumentNullCheck(virtualViews, "virtualViews");
            _VirtualViews = virtualViews;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates a connection string used in creating a SQL Server Database connection
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="databaseName"></param>
        /// <param name="isWinAuth"></param>
        /// <returns>Connecting string for SQL Server database and server</returns>
        public static string CreateConnectionString(string serverName, string databaseName, bool isWinAuth)
        {
            // Only Windows authentication is supported. For example, ("srv", "db", true) gives
            // "Data Source=srv;Initial Catalog=db;Integrated Security=True;" followed by the fixed
            // timeout and type-system settings.
            StringBuilder connectionString = new StringBuilder(100);

            if (isWinAuth)
            {
                connectionString.Append("Data Source=").Append(serverName).Append(";Initial Catalog=").Append(databaseName).Append(";Integrated Security=True;Connect Timeout=30;Type System Version=SQL Server 2008");
            }
            else
            {
                // Any request with isWinAuth false throws, whatever the server and database names
                // are.
                throw new NotImplementedException("Only integrated security connection strings was implemented.");
            }

            return connectionString.ToString();
        }

        /// <summary>
        /// Builds a DBParameter and tries to resolve dataTypeName to an SMO type. It returns true
        /// only when the name matches a built-in SqlDataType name or a user-defined table type,
        /// data type or CLR type in the attached database. The out parameter is assigned in both
        /// cases.
        /// </summary>
        public bool CreateDBParameter(string parameterName, string dataTypeName, int maxLength, string schema, bool isOutput, bool isNullable, out DBParameter dbParameter, string precision, string scale)
        {
            InputValidator.ArgumentNullOrEmptyCheck(parameterName, "parameterName");
            InputValidator.ArgumentNullOrEmptyCheck(dataTypeName, "dataTypeName");

            // Derives the relational name from parameterName using the "@" prefix. The result is
            // passed in two argument positions, and the raw parameterName is passed separately.
            string paramNameRel = DBParameter.ConvertToColumnName(parameterName, "@");
            // Constructed before type resolution with the caller's schema. When the method returns
            // false, this object has no type details from AssignDataType.
            dbParameter = new DBParameter(
                                                paramNameRel,
                                                dataTypeName,
                                                maxLength,
                                                parameterName,
                                                isOutput,
                                                false,
                                                false,
                                                false,
                                                isNullable,
                                                paramNameRel,
                                                false,
                                                null,
                                                false,
                                                SimpleSearchabilityTypes.NotConstrained,
                                                schema,
                                                null,
                                                null,
                                                precision,
                                                scale,
                                                DbStatementParameterPrefix,
                                                false
                                            );
            // Resolution order: built-in enum name first, then table type, then data type, then
            // CLR type; the first match wins. Each IsUserDefined* call that succeeds replaces the
            // local schema with the found type's schema, and GetSmoDataType then uses that schema.
            bool isSupported = false;
            SqlDataType smoType;

            // First try and parse the type into acceptable parameters.
            if (ConvertToSmoType(dataTypeName, out smoType))
            {
                isSupported = true;
            }
            else if (IsUserDefinedTableType(dataTypeName, ref schema))
            {
                smoType = SqlDataType.UserDefinedTableType;
                isSupported = true;
            }
            else if (IsUserDefinedDataType(dataTypeName, ref schema))
            {
                smoType = SqlDataType.UserDefinedDataType;
                isSupported = true;
            }
            else if (IsUserDefinedType(dataTypeName, ref schema))
            {
                smoType = SqlDataType.UserDefinedType;
                isSupported = true;
            }

            if (isSupported)
            {
                // maxLength matters only for the length-bearing types (Binary, Char, NChar,
                // NVarChar, VarBinary, VarChar). The other cases ignore it.
                SMO.DataType dataType = GetSmoDataType(dataTypeName, maxLength, schema, smoType);
                // Overwrites the parameter's data type, precision, scale, user-defined type info
                // and max length from the resolved SMO type.
                AssignDataType<DBParameter>(dbParameter, dataType);
            }

            return isSupported;
        }

        /// <summary>
        /// Gets an SMO data type
        /// </summary>
        /// <param name="dataTypeName">Primary data source data type name</param>
        /// <param name="maxLength">Length of the data type</param>
        /// <param name="schema">The schema associated to the data source object</param>
        /// <param name="smoTypeEnum">The associated SMO enumeration type</param>
        /// <returns>An SMO data type equivalent.</returns>
        public static SMO.DataType GetSmoDataType(string dataTypeName, int maxLength, string schema, SqlDataType smoTypeEnum)
        {
            // Maps an SqlDataType value to an SMO DataType instance. A null result is never
            // returned: unlisted values throw.
            SMO.DataType dataType = null;

            switch (smoTypeEnum)
            {
                case SqlDataType.BigInt:
                    dataType = SMO.DataType.BigInt;
                    break;
                case SqlDataType.Binary:
                    dataType = SMO.DataType.Binary(maxLength);
                    break;
                case SqlDataType.Bit:
                    dataType = SMO.DataType.Bit;
                    break;
                case SqlDataType.Char:
                    dataType = SMO.DataType.Char(maxLength);
                    break;
                case SqlDataType.Date:
                    dataType = SMO.DataType.Date;
                    break;
                case SqlDataType.DateTime:
                    // DateTime, DateTime2, DateTimeOffset, Decimal, Numeric, Time and Xml are
                    // created with only SqlDataType set; no precision, scale or length is passed
                    // for them here.
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.DateTime };
                    break;
                case SqlDataType.DateTime2:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.DateTime2 };
                    break;
                case SqlDataType.DateTimeOffset:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.DateTimeOffset };
                    break;
                case SqlDataType.Decimal:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.Decimal };
                    break;
                case SqlDataType.Float:
                    dataType = SMO.DataType.Float;
                    break;
                case SqlDataType.Geography:
                    dataType = SMO.DataType.Geography;
                    break;
                case SqlDataType.Geometry:
                    dataType = SMO.DataType.Geometry;
                    break;
                case SqlDataType.HierarchyId:
                    dataType = SMO.DataType.HierarchyId;
                    break;
                case SqlDataType.Image:
                    dataType = SMO.DataType.Image;
                    break;
                case SqlDataType.Int:
                    dataType = SMO.DataType.Int;
                    break;
                case SqlDataType.Money:
                    dataType = SMO.DataType.Money;
                    break;
                case SqlDataType.NChar:
                    dataType = SMO.DataType.NChar(maxLength);
                    break;
                case SqlDataType.NText:
                    dataType = SMO.DataType.NText;
                    break;
                case SqlDataType.NVarChar:
                    dataType = SMO.DataType.NVarChar(maxLength);
                    break;
                case SqlDataType.NVarCharMax:
                    dataType = SMO.DataType.NVarCharMax;
                    break;
                case SqlDataType.Numeric:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.Numeric };
                    break;
                case SqlDataType.Real:
                    dataType = SMO.DataType.Real;
                    break;
                case SqlDataType.SmallDateTime:
                    dataType = SMO.DataType.SmallDateTime;
                    break;
                case SqlDataType.SmallInt:
                    dataType = SMO.DataType.SmallInt;
                    break;
                case SqlDataType.SmallMoney:
                    dataType = SMO.DataType.SmallMoney;
                    break;
                case SqlDataType.SysName:
                    dataType = SMO.DataType.SysName;
                    break;
                case SqlDataType.Text:
                    dataType = SMO.DataType.Text;
                    break;
                case SqlDataType.Time:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.Time };
                    break;
                case SqlDataType.Timestamp:
                    dataType = SMO.DataType.Timestamp;
                    break;
                case SqlDataType.TinyInt:
                    dataType = SMO.DataType.TinyInt;
                    break;
                case SqlDataType.UniqueIdentifier:
                    dataType = SMO.DataType.UniqueIdentifier;
                    break;
                case SqlDataType.UserDefinedDataType:
                    // User-defined data types and table types are built from the name plus the
                    // schema, which may have been replaced during lookup.
                    dataType = SMO.DataType.UserDefinedDataType(dataTypeName, schema);
                    break;
                case SqlDataType.UserDefinedTableType:
                    dataType = SMO.DataType.UserDefinedTableType(dataTypeName, schema);
                    break;
                case SqlDataType.UserDefinedType:
                    // User-defined CLR types are built from the name alone; the schema argument is
                    // not used for them.
                    dataType = SMO.DataType.UserDefinedType(dataTypeName);
                    break;
                case SqlDataType.VarBinary:
                    dataType = SMO.DataType.VarBinary(maxLength);
                    break;
                case SqlDataType.VarBinaryMax:
                    dataType = SMO.DataType.VarBinaryMax;
                    break;
                case SqlDataType.VarChar:
                    dataType = SMO.DataType.VarChar(maxLength);
                    break;
                case SqlDataType.VarCharMax:
                    dataType = SMO.DataType.VarCharMax;
                    break;
                case SqlDataType.Variant:
                    dataType = SMO.DataType.Variant;
                    break;
                case SqlDataType.Xml:
                    dataType = new SMO.DataType { SqlDataType = SqlDataType.Xml };
                    break;
                // SqlDataType.None, and any enum value without its own case, throws
                // ArgumentException naming the value.
                case SqlDataType.None:
                default:
                    throw new ArgumentException(string.Format("Type not supported. Type was '{0}'", smoTypeEnum));
            }

            return dataType;
        }

        /// <summary>
        /// The Contains check makes the lookup return null for a missing type. The name-only
        /// overload below searches the collection by name without a schema. These lookups need an
        /// attached database.
        /// </summary>
        public UserDefinedDataType GetUserDefinedDataType(string typeName, string schema)
        {
            return _DB.UserDefinedDataTypes.Contains(typeName, schema)
                        ? _DB.UserDefinedDataTypes[typeName, schema]
                        : null;
        }

        public UserDefinedDataType GetUserDefinedDataType(string typeName)
        {
            return _DB.UserDefinedDataTypes.Contains(typeName)
                        ? _DB.UserDefinedDataTypes[typeName]
                        : null;
        }

        /// <summary>
        /// Returns null when no table type with this name and schema exists.
        /// </summary>
        public UserDefinedTableType GetUserDefinedTableType(string typeName, string schema)
        {
            return _DB.UserDefinedTableTypes.Contains(typeName, schema)
                        ? _DB.UserDefinedTableTypes[typeName, schema]
                        : null;
        }

        public UserDefinedTableType GetUserDefinedTableType(string typeName)
        {
            return _DB.UserDefinedTableTypes.Contains(typeName)
                        ? _DB.UserDefinedTableTypes[typeName]
                        : null;
        }

        /// <summary>
        /// Returns null when no CLR type with this name and schema exists.
        /// </summary>
        public UserDefinedType GetUserDefinedType(string typeName, string schema)
        {
            return _DB.UserDefinedTypes.Contains(typeName, schema)
                        ? _DB.UserDefinedTypes[typeName, schema]
                        : null;
        }

        public UserDefinedType GetUserDefinedType(string typeName)
        {
            return _DB.UserDefinedTypes.Contains(typeName)
                        ? _DB.UserDefinedTypes[typeName]
                        : null;
        }

        /// <summary>
        /// Get a list of user stored procedures that conform 
        /// to the DBentitySelection object
        /// </summary>
        public List<StoredProcedure> GetUserStoredProcedures()
        {
            // Defaults to prefetching.
            return GetUserStoredProcedures(true);
        }
        /// <summary>
        /// Gets a list of user stored procedures that conform to the DBentitySelection object
        /// </summary>
        /// <param name="prefetch">Indicates if the objects should be prefetch or not. The default is true.</param>
        public List<StoredProcedure> GetUserStoredProcedures(bool prefetch)
        {
            // Without a modifier, or with AllStoredProcedures set, every non-system procedure is
            // returned and always prefetched; the prefetch argument affects only the filtered
            // path. A modifier with a null procedure list gives an empty list.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllStoredProcedures)
            {
                if (_ObjectSelectionModifier.StoredProcedures == null)
                {
                    return new List<StoredProcedure>(0);
                }

                return GetStoredProceduresBySelectionGroup(prefetch);
            }

            return GetAllStoredProcedures();
        }

        /// <summary>
        /// Get a list of user tables that conform to the selection object
        /// </summary>
        public List<Table> GetUserTables()
        {
            // Defaults to prefetching.
            return GetUserTables(true);
        }

        /// <summary>
        /// Gets a list of user tables that conform to the selection object
        /// </summary>
        /// <param name="prefetch">Indicates if the objects should be prefetch or not. The default is true.</param>
        public List<Table> GetUserTables(bool prefetch)
        {
            // Same rules as for stored procedures: no modifier or AllTables gives all non-system
            // tables with prefetch, and a null Tables list gives an empty list.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllTables)
            {
                if (_ObjectSelectionModifier.Tables == null)
                {
                    return new List<Table>(0);
                }

                return GetTablesBySelectionGroup(prefetch); // go with partial filter
            }

            // Get all tables
            return GetAllUserTables();
        }

        /// <summary>
        /// Get a list of user views
        /// </summary>
        public List<SMO.View> GetUserViews()
        {
            // Defaults to prefetching.
            return GetUserViews(true);
        }

        /// <summary>
        /// Gets a list of user views
        /// </summary>
        /// <param name="prefetch">Indicates if the objects should be prefetch or not. The default is true.</param>
        public List<SMO.View> GetUserViews(bool prefetch)
        {
            // Same rules as for tables, applied to views through AllViews and Views.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllViews)
            {
                if (_ObjectSelectionModifier.Views == null)
                {
                    return new List<View>(0);
                }

                return GetViewsBySelectionGroup(prefetch); // go with partial filter
            }

            // Get all views
            return GetAllViews();
        }


        /// <summary>
        /// Gets the list of virtual views that match the selection group.
        /// </summary>
        /// <returns>A list of virtual view data views</returns>
        public List<DataView<DataColumn>> GetVirtualViews()
        {
            // Unlike the other listings, there is no null-list shortcut here;
            // GetVirtualViewsBySelectionGroup returns an empty list itself when the modifier's
            // virtual-view list is null.
            if (_ObjectSelectionModifier != null && !_ObjectSelectionModifier.AllVirtualViews)
            {
                return GetVirtualViewsBySelectionGroup();
            }

            return GetAllVirtualViews();
        }

        /// <summary>
        /// Connect programme to a database and initialise DB object model
        /// </summary>
        /// <param name="DBName">database name</param>
        public void ConnectToDB(string DBName)
        {
            // Attach to a database
            _DB = DBServer.Databases[DBName];
        }

        /// <summary>
        /// Discover all primary keys on a database table.
        /// </summary>
        /// <param name="table">Table or view to find primary keys for.</param>
        /// <returns></returns>
        public List<string> FindPrimaryKeys(TableViewBase table)
        {
            // Collects column names from every index whose key type is DriPrimaryKey, in the order
            // the index lists them. A table or view without a primary key gives an empty list; a
            // composite key gives several names.
            var pKeyList = new List<string>(2);

            // Identify primary key(s) on the table.
            foreach (Index index in table.Indexes)
            {
                if (index.IndexKeyType == IndexKeyType.DriPrimaryKey)
                {
                    foreach (IndexedColumn ic in index.IndexedColumns)
                    {
                        pKeyList.Add(ic.Name);
                    }
                }
            }

            return pKeyList;
        }

        /// <summary>
        /// End session and clean up database connections.
        /// </summary>
        public void End()
        {
            // Both checks let End run on a provider built without a connection and skip the
            // disconnect when the connection is not open.
            if (_ServerConnection != null && _ServerConnection.IsOpen)
            {
                _ServerConnection.Disconnect();
            }
        }

        /// <summary>
        /// Imports definitions of virtual views. Expects one pipe separated line of ten fields per column,
        /// the first line being a header.
        /// </summary>
        /// <param name="columnData">Virtual view definition columns</param>
        /// <returns>A list of virtual views.</returns>
        public static List<DataView<DataColumn>> ImportVirtualViewsAsPSV(string columnData)
        {
            // Returns null, not an empty list, for null or empty input and for input with only a
            // header line. Lines are split on Environment.NewLine only, so text using other line
            // endings stays a single line and also yields null.
            List<DataView<DataColumn>> views = null;

            if (!string.IsNullOrEmpty(columnData))
            {
                string[] lines = columnData.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                // Expects the first line to be the header
                if (lines.Length > 1)
                {
                    views = new List<DataView<DataColumn>>();

                    // The loop starts at 1 to skip the header. Lines that do not split into
                    // exactly ten pipe-separated fields, including blank lines, are skipped
                    // without error.
                    for (int c = 1; c < lines.Length; c++)
                    {
                        string[] columnDef = lines[c].Split('|');

                        if (columnDef.Length == 10)
                        {
                            string viewName = columnDef[0],
                                dataTypeName = DataType.ConfirmDBType(columnDef[1]),
                                colName;
                            // int.Parse and Boolean.Parse throw a FormatException on a malformed
                            // field, which stops the whole import. Field 5 is never read.
                            int maxLength = int.Parse(columnDef[2]);
                            // Field 4 is the primary-key flag and field 3 the foreign-key flag.
                            bool isPrimaryKey = Boolean.Parse(columnDef[4]),
                                 isForeignKey = Boolean.Parse(columnDef[3]);
                            string description = columnDef[6];
                            // Field 7 is used as the parent entity name, with field 8 as the
                            // fallback. For example, the line "Id|int|4|False|True|x|Customer
                            // key|Customer|CustomerView|" has ten fields. It creates view
                            // "CustomerView" with entity "Customer" and a column whose first
                            // argument and name are both "Id", with length 4, primary key true and
                            // foreign key false.
                            string entityTypeName = string.IsNullOrEmpty(columnDef[7]) ? columnDef[8] : columnDef[7];
                            string parentTable = columnDef[8];

                            // An empty field 9 falls back to field 0.
                            colName = string.IsNullOrEmpty(columnDef[9]) ? viewName : columnDef[9];

                            // Columns are grouped into views by field 8, ignoring case. The view's
                            // description comes from field 6 of the first line that creates it;
                            // later lines' descriptions go only to their columns.
                            DataView<DataColumn> existingView = views.Find((d) => { return d.Name.Equals(parentTable, StringComparison.OrdinalIgnoreCase); });

                            // The view isn't in the list, then create a new one.
                            if (existingView == null)
                            {
                                existingView = new DataView<DataColumn>(parentTable, description);
                                existingView.ParentEntityName = entityTypeName;
                                views.Add(existingView);
                            }

                            DataColumn newColumn = new DataColumn(
                                            viewName,
                                            dataTypeName,
                                            maxLength,
                                            isPrimaryKey,
                                            false, // Not computed
                                            isForeignKey,
                                            false, // Not full text indexed
                                            colName,
                                            false, // Not nullable
                                            false,
                                            SimpleSearchabilityTypes.NotConstrained, // Not searcheable
                                            description,
                                            parentTable,
                                            null,
                                            null,
                                            null,
                                            false);
                            
                            existingView.Columns.Add(newColumn);
                        }
                    }
                }
            }

            return views;
        }

        /// <summary>
        /// Convert a User Defined Data Type Object to an CO.Core equivalent.
        /// </summary>
        public DBUserDefinedType DeriveUserDefinedDataType(UserDefinedDataType udt, string schema, SqlDataType udtGroup)
        {
            // Returns null when udt is null. Otherwise the primitive type is the UDT's SystemType
            // and the group is stored as the enum name, such as "UserDefinedDataType".
            DBUserDefinedType t = null;

            if (udt != null)
            {
                t = new DBUserDefinedType(udt.Name, udt.SystemType, udtGroup.ToString());
                t.Schema = schema;
            }

            return t;
        }

        /// <summary>
        /// Convert a User Defined Type Object to an CO.Core equivalent.
        /// </summary>
        public DBUserDefinedType DeriveUserDefinedDataType(UserDefinedType udt, string schema, SqlDataType udtGroup)
        {
            // Null in gives null out. The primitive type of a CLR type is always recorded as
            // "sql_variant".
            DBUserDefinedType t = null;

            if (udt != null)
            {
                t = new DBUserDefinedType(udt.Name, "sql_variant", udtGroup.ToString());
                t.Schema = schema;
            }

            return t;
        }


        /// <summary>
        /// Convert a User Defined Type Object to an CO.Core equivalent.
        /// </summary>
        public DBUserDefinedType DeriveUserDefinedDataType(UserDefinedTableType udt, string schema, SqlDataType udtGroup)
        {
            // Null in gives null out. The primitive type of a table type is always recorded as
            // "tablevaluedparameter".
            DBUserDefinedType t = null;

            if (udt != null)
            {
                t = new DBUserDefinedType(udt.Name, "tablevaluedparameter", udtGroup.ToString());
                t.Schema = schema;
            }

            return t;
        }

        /// <summary>
        /// Extracts the data source entity description from an extended properties collection.
        /// </summary>
        /// <param name="extendedProperties">An SMO extended properties collection.</param>
        /// <returns>The Data source entity description if available.</returns>
        public static string GetDescription(ExtendedPropertyCollection extendedProperties)
        {
            // Reads the "MS_Description" extended property and returns null when the collection
            // has no such entry.
            if (extendedProperties.Contains("MS_Description"))
                return (string)extendedProperties["MS_Description"].Value;

            return null;
        }

        /// <summary>
        /// Assigns a data type to the metaColumn
        /// </summary>
        /// <typeparam name="T">An inherited type of a data column</typeparam>
        /// <param name="metaColumn">A data column that will have its data type property set</param>
        /// <param name="colSmoDataType">An SMO data type</param>
        public void AssignDataType<T>(T metaColumn, Microsoft.SqlServer.Management.Smo.DataType colSmoDataType) where T : DataColumn
        {
            // The SMO type name is set first and then overridden by the switch for special groups.
            // MaxLength is taken from SMO at the end in every case, including the overridden ones.
            metaColumn.DataType = DataType.ConfirmDBType(colSmoDataType.Name);

            SqlDbType providerType;
            int length;
            DBUserDefinedType udt;

            switch (colSmoDataType.SqlDataType)
            {
                case SqlDataType.Decimal:
                case SqlDataType.Float:
                case SqlDataType.Money:
                case SqlDataType.Real:
                case SqlDataType.Numeric:
                    // Precision and scale are stored as strings only for these numeric groups;
                    // other types leave them unchanged.
                    metaColumn.Precision = colSmoDataType.NumericPrecision.ToString();
                    metaColumn.Scale = colSmoDataType.NumericScale.ToString();
                    break;
                case SqlDataType.None:
                    // When SMO reports no type, the column gets the "nvarchar" fallback.
                    metaColumn.DataType = DEFAULT_DATATYPE;
                    break;
                case SqlDataType.Xml:
                    // Xml takes its name from the enum value rather than from the SMO type name.
                    metaColumn.DataType = DataType.ConfirmDBType(colSmoDataType.SqlDataType.ToString());
                    break;
                case SqlDataType.UserDefinedDataType:
                case SqlDataType.UserDefinedType:
                case SqlDataType.UserDefinedTableType:
                case SqlDataType.HierarchyId:
                case SqlDataType.Geometry:
                case SqlDataType.Geography:
                    // These six groups go through the shared resolver. If it returns null, the
                    // name set at the start stays; otherwise the column takes the resolved
                    // primitive type and the user-defined type details.
                    udt = ResolveUserDefinedType(this, colSmoDataType, out providerType, out length);
                    if (udt != null)
                    {
                        metaColumn.DataType = udt.DbPrimitiveType;
                        metaColumn.DBUserDefinedTypeInfo = udt;
                    }
                    break;
                case SqlDataType.Timestamp:
                    // Timestamp columns are marked computed and as version markers.
                    // DeriveMetaDataColumnsFromSmoColumns calls this before copying SMO's Computed
                    // flag, so the flag is kept.
                    metaColumn.IsComputed = true;
                    metaColumn.IsVersionMarker = true;
                    break;
            }

            metaColumn.MaxLength = colSmoDataType.MaximumLength;
        }

        /// <summary>
        /// Extracts the datatype properties of an SMO data type.
        /// </summary>
        /// <param name="colSmoDataType">SMO data type enumeration</param>
        /// <param name="length">The length of the data type.</param>
        /// <param name="isUserDefined">Flag the data type as being a user defined data type.</param>
        /// <param name="udtGroup">The associated data type group</param>
        /// <returns>The extracted data types.</returns>
        public static string GetDataTypeProperties(SMO.DataType colSmoDataType, out int length, out bool isUserDefined, out SqlDataType udtGroup)
        {
            // Returns the type name, with null for SqlDataType.None. It also reports whether the
            // type belongs to one of the six user-defined-type groups, and outputs the SMO group
            // and maximum length.
            string dataTypeName = DataType.ConfirmDBType(colSmoDataType.Name);
            isUserDefined = false;
            udtGroup = colSmoDataType.SqlDataType;

            switch (colSmoDataType.SqlDataType)
            {
                case SqlDataType.None:
                    dataTypeName = null;
                    break;
                case SqlDataType.Xml:
                    // Xml uses the enum name, matching AssignDataType.
                    dataTypeName = DataType.ConfirmDBType(colSmoDataType.SqlDataType.ToString());
                    break;
                case SqlDataType.UserDefinedDataType:
                case SqlDataType.UserDefinedType:
                case SqlDataType.UserDefinedTableType:
                case SqlDataType.HierarchyId:
                case SqlDataType.Geometry:
                case SqlDataType.Geography:
                    // HierarchyId, Geometry and Geography count as user-defined here together with
                    // the three user-defined-type groups.
                    isUserDefined = true;
                    break;
            }

            length = colSmoDataType.MaximumLength;
            return dataTypeName;
        }

        /// <summary>
        /// Translate a custom type name to a qualified host UDT datasource
        /// </summary>
        public static DBUserDefinedType ResolveUserDefinedType(DatabaseObjectsProvider dbObjectsProvider, SMO.DataType dataType, out SqlDbType sqlDbType, out int length)
        {
            // SqlDbType.Char is the "not resolved" value of the out parameter; it stays Char when
            // the type is not user-defined and null is returned.
            DBUserDefinedType udt = null;
            sqlDbType = SqlDbType.Char;
            bool isUdt;
            SqlDataType udtGroup;
            string typeName = GetDataTypeProperties(dataType, out length, out isUdt, out udtGroup);

            if (isUdt)
            {
                // Only the six groups flagged by GetDataTypeProperties reach the lookup; every
                // other type returns null with length still set.
                udt = ResolveUserDefinedType(dataType, typeName, dbObjectsProvider, udtGroup, out sqlDbType);
            }

            return udt;
        }

        internal static DBUserDefinedType ResolveUserDefinedType(SMO.DataType smoDataType, string typeName, DatabaseObjectsProvider dbProvider, SqlDataType udtGroup, out SqlDbType dbType)
        {
            DBUserDefinedType udt;
            // An empty or null schema on the SMO type selects the name-only lookups and an empty
            // schema on the result.
            string schema = smoDataType.Schema;
            dbType = SqlDbType.Char;

            switch (udtGroup)
            {
                case SqlDataType.UserDefinedDataType:
                    if (!string.IsNullOrEmpty(schema))
                    {
                        // The type is looked up in the attached database. The SqlDbType comes from
                        // parsing its primitive name ignoring case: for example, "nvarchar" gives
                        // SqlDbType.NVarChar, and a name that does not parse gives Variant.
                        udt = dbProvider.DeriveUserDefinedDataType(dbProvider.GetUserDefinedDataType(typeName, schema), schema, udtGroup);
                    }
                    else
                    {
                        udt = dbProvider.DeriveUserDefinedDataType(dbProvider.GetUserDefinedDataType(typeName), string.Empty, udtGroup);
                    }
                    try
                    {
                        dbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), udt.DbPrimitiveType, true);
                    }
                    catch
                    {
                        dbType = SqlDbType.Variant;
                    }
                    // Marks the type to be treated as its underlying primitive type.
                    udt.HandleAsDbPrimitive = true;
                    break;
                case SqlDataType.UserDefinedTableType:
                    // Table types are always reported as Structured, with or without a schema.
                    dbType = SqlDbType.Structured;

                    if (!string.IsNullOrEmpty(schema))
                    {
                        // We want to prefetch the internal columns.
                        dbProvider.SetUserDefinedTableTypePrefetch(true);

                        var smoTableType = dbProvider.GetUserDefinedTableType(typeName, schema);

                        udt = dbProvider.DeriveUserDefinedDataType(smoTableType, schema, udtGroup);

                        // Derive internal columns.
                        udt.InternalColumns = GetInternalColumns(smoTableType, dbProvider);

                        udt.FullName = new ObjectName(null, null, schema, typeName, null, null).ToString();
                    }
                    else
                    {
                        udt = dbProvider.DeriveUserDefinedDataType(dbProvider.GetUserDefinedTableType(typeName), string.Empty, udtGroup);
                        udt.FullName = typeName;
                    }
                    break;
                case SqlDataType.HierarchyId:
                case SqlDataType.Geometry:
                case SqlDataType.Geography:
                    // Spatial and hierarchy types are reported as Udt without a database lookup.
                    // The name is the group, such as "Geography", and the full name is SMO's type
                    // name in lower case.
                    dbType = SqlDbType.Udt;
                    udt = new DBUserDefinedType(udtGroup.ToString(), smoDataType.Name, udtGroup.ToString());
                    udt.FullName = smoDataType.Name.ToLower();
                    break;
                case SqlDataType.UserDefinedType:
                    // CLR user-defined types are reported as Variant. With a schema, the full name
                    // also includes the active database name; without one, it is the bare type
                    // name.
                    dbType = SqlDbType.Variant;
                    if (!string.IsNullOrEmpty(schema))
                    {
                        udt = dbProvider.DeriveUserDefinedDataType(dbProvider.GetUserDefinedType(typeName, schema), schema, udtGroup);
                        udt.FullName = new ObjectName(null, dbProvider.ActiveDBName, schema, typeName, null, null).ToString();
                    }
                    else
                    {
                        udt = dbProvider.DeriveUserDefinedDataType(dbProvider.GetUserDefinedType(typeName), string.Empty, udtGroup);
                        udt.FullName = typeName;
                    }
                    break;
                default:
                    udt = null;
                    break;
            }

            // Classifications are written only when dbType moved off the Char sentinel. A
            // user-defined data type whose primitive name parses to SqlDbType.Char therefore
            // leaves both classifications unset.
            if (udt != null && dbType != SqlDbType.Char)
            {
                udt.ProviderTypeClassification = dbType.ToString();
                udt.DbTypeClassification = udtGroup.ToString();
            }

            return udt;
        }

        public List<ProcessingRequest> DeriveProcessingRequests(ExtendedPropertyCollection extendedProperties, ProcessingRequest.Targets target)
        {
            List<ProcessingRequest> processingRequests;

            // A null or empty collection gives an empty list.
            if (extendedProperties != null && extendedProperties.Count > 0)
            {
                processingRequests = new List<ProcessingRequest>(extendedProperties.Count);

                foreach (ExtendedProperty dbEP in extendedProperties)
                {

                    // Each property name is normalised first; a null or empty result means the
                    // property is not a processing request and is skipped.
                    string propName = ProcessingRequest.ProcessExtendedPropertyName(dbEP.Name);
                    if (!string.IsNullOrEmpty(propName))
                    {
                        ProcessingRequest.Types requestType = ProcessingRequest.GetType(propName);
                        // The value is cast to string and passed twice: once converted through
                        // GetExtendedPropertyValueAsString and once raw.
                        processingRequests.Add(new ProcessingRequest(propName, GetExtendedPropertyValueAsString(dbEP), (string)dbEP.Value, target, requestType));
                    }
                }
            }
            else
            {
                processingRequests = new List<ProcessingRequest>(0);
            }

            return processingRequests;
        }

        public List<ProcessingRequest> DeriveProcessingRequests(ScriptSchemaObjectBase smoObject, ProcessingRequest.Targets target, IPropertyManager propertyManager)
        {
            // Reads configuration properties through the SMO extension method with this provider
            // and the property manager, then converts them for the given target.
            return smoObject.GetConfigurationProperties(this, propertyManager).Convert(target);
        }

        public List<ProcessingRequest> DeriveProcessingRequests(Column smoObject, TableViewBase parent, ProcessingRequest.Targets target, IPropertyManager propertyManager)
        {
            // Column variant of the above; the parent table or view is passed so the extension can
            // resolve the column in context.
            return smoObject.GetConfigurationProperties(parent, this, propertyManager).Convert(target);
        }

        /// <summary>
        /// Converts a SMO Table or View into an CO.Core DataView. Sets caller column(s) as primary key.
        /// </summary>
        /// <param name="t">A SQL Server TableView object</param>
        /// <returns>A DataView that represents the entity that was passed in.</returns>
        public DataView<DataColumn> DeriveMetaData(TableViewBase t)
        {
            // The view takes the SMO object's name and schema, and its description comes from
            // MS_Description, which may be null.
            DataView<DataColumn> de = new DataView<DataColumn>(t.Name, t.Schema);
            de.Description = DatabaseObjectsProvider.GetDescription(t.ExtendedProperties);

            ColumnCollection originalColumns = t.Columns;
            List<DataColumn> metaColumns = new List<DataColumn>(originalColumns.Count);

            // Translate dbcolumns into meta columns
            DeriveMetaDataColumnsFromSmoColumns(t, originalColumns, metaColumns);

            de.Columns = metaColumns;
            return de;
        }

        List<Table> GetAllUserTables()
        {
            // Capacity 200 is only an initial size. Prefetch is always requested here regardless
            // of any caller flag.
            List<Table> tables = new List<Table>(200);

            SetTablePrefetch(true);
            foreach (Table t in _DB.Tables)
            {
                // System tables are dropped; every other table in the database is returned.
                if (!t.IsSystemObject)
                {
                    tables.Add(t);
                }
            }
            return tables;
        }


        List<View> GetAllViews()
        {
            // Same pattern as GetAllUserTables, applied to views.
            List<View> views = new List<View>(200);

            SetViewPrefetch(true);
            foreach (View v in _DB.Views)
            {
                if (!v.IsSystemObject)
                {
                    views.Add(v);
                }
            }
            return views;
        }

        List<StoredProcedure> GetAllStoredProcedures()
        {
            // Same pattern as GetAllUserTables, applied to stored procedures.
            List<StoredProcedure> storedProcedures = new List<StoredProcedure>(200);

            SetStoredProcedurePrefetch(true);
            foreach (StoredProcedure sp in _DB.StoredProcedures)
            {
                if (!sp.IsSystemObject)
                {
                    storedProcedures.Add(sp);
                }
            }
            return storedProcedures;
        }

        /// <summary>
        /// Gets the list of virtual views that belong to this provider.
        /// </summary>
        /// <returns>List of virtual views DataViews</returns>
        List<DataView<DataColumn>> GetAllVirtualViews()
        {
            // Returns the group's Items as exposed by NamedGroup, with no filtering.
            return _VirtualViews.Items;
        }

        /// <summary>
        /// Derives user defined type information as a list of DataColumn instances.
        /// </summary>
        static List<DataColumn> GetInternalColumns(UserDefinedTableType smoTableType, DatabaseObjectsProvider dbProvider)
        {
            // Returns null rather than an empty list when the type or its column collection is
            // null.
            List<DataColumn> metaColumns;

            if (smoTableType == null || smoTableType.Columns == null)
            {
                metaColumns = null;
            }
            else
            {
                metaColumns = new List<DataColumn>(smoTableType.Columns.Count);
                dbProvider.DeriveMetaDataColumnsFromSmoColumns(smoTableType, smoTableType.Columns, metaColumns);
            }

            return metaColumns;
        }

        /// <summary>
        /// Extracts an extended property value as a string.
        /// </summary>
        /// <param name="DBep">Data Base extended property</param>
        /// <returns>Value of the property as a string.</returns>
        static string GetExtendedPropertyValueAsString(ExtendedProperty DBep)
        {
            // The value is cast to string before ProcessingRequest converts it.
            return ProcessingRequest.GetExtendedPropertyValueAsString((string)DBep.Value);
        }

        bool IsUserDefinedType(string dataTypeName, ref string schema)
        {
            // On success, schema is replaced with the schema of the found type, so
            // CreateDBParameter later builds the SMO type with it. For example, an empty schema
            // with a type found in "dbo" becomes "dbo".
            bool isUDT;
            UserDefinedType smoType;

            if (string.IsNullOrEmpty(schema))
            {
                // An empty schema selects the name-only lookup.
                smoType = GetUserDefinedType(dataTypeName);
            }
            else
            {
                smoType = GetUserDefinedType(dataTypeName, schema);
            }

            if (smoType != null)
            {
                isUDT = true;
                schema = smoType.Schema;
            }
            else
            {
                isUDT = false;
            }

            return isUDT;
        }

        /// <summary>
        /// Same pattern as IsUserDefinedType, searching user-defined data types.
        /// </summary>
        bool IsUserDefinedDataType(string dataTypeName, ref string schema)
        {
            bool isUDT;
            UserDefinedDataType smoType;

            if (string.IsNullOrEmpty(schema))
            {
                smoType = GetUserDefinedDataType(dataTypeName);
            }
            else
            {
                smoType = GetUserDefinedDataType(dataTypeName, schema);
            }

            if (smoType != null)
            {
                isUDT = true;
                schema = smoType.Schema;
            }
            else
            {
                isUDT = false;
            }

            return isUDT;
        }

        /// <summary>
        /// Same pattern as IsUserDefinedType, searching user-defined table types.
        /// </summary>
        bool IsUserDefinedTableType(string dataTypeName, ref string schema)
        {
            bool isUDT;
            UserDefinedTableType smoType;

            if (string.IsNullOrEmpty(schema))
            {
                smoType = GetUserDefinedTableType(dataTypeName);
            }
            else
            {
                smoType = GetUserDefinedTableType(dataTypeName, schema);
            }

            if (smoType != null)
            {
                isUDT = true;
                schema = smoType.Schema;
            }
            else
            {
                isUDT = false;
            }

            return isUDT;
        }

        private bool ConvertToSmoType(string dataTypeName, out SqlDataType smoType)
        {
            SqlDataType dbType;
            bool isFromEnum = false;

            try
            {
                // Enum.Parse ignores case and also accepts a numeric string, which maps to the
                // enum value with that number. Any parse failure is caught and reported as false.
                dbType = (SqlDataType)Enum.Parse(typeof(SqlDataType), dataTypeName, true);
                isFromEnum = true;
            }
            catch
            {
                // Char is a placeholder; callers must use the return value, not smoType, to know
                // whether parsing succeeded.
                dbType = SqlDataType.Char;
            }

            smoType = dbType;
            return isFromEnum;
        }

        /// <summary>
        /// Derives a list of metadata columns from their equivalent processing database smo objects.
        /// </summary>
        /// <param name="t">A table or view smo object</param>
        /// <param name="smoColumns">A list of smo columns</param>
        /// <param name="metaColumns">A list that will hold the data columns</param>
        void DeriveMetaDataColumnsFromSmoColumns(ScriptSchemaObjectBase t, ColumnCollection smoColumns, List<DataColumn> metaColumns)
        {
            // Appends one DataColumn per SMO column to the caller's list. A null t is accepted and
            // leaves ParentTable and TableSchema unset.
            DataColumn dc;
            SMO.DataType dataType;

            foreach (Column c in smoColumns)
            {
                dc = new DataColumn();
                if (t != null)
                {
                    dc.ParentTable = t.Name;
                    dc.TableSchema = t.Schema;
                }
                dc.DataSourceName = c.Name;
                dataType = c.DataType;
                // Assign data type, due to complex resolving logic
                AssignDataType(dc, dataType);
                dc.IsNullable = c.Nullable;
                dc.IsIdentity = c.Identity;
                dc.InPrimaryKey = c.InPrimaryKey;
                dc.IsForeignKey = c.IsForeignKey;
                dc.IsFullTextIndexed = c.IsFullTextIndexed;

                // Only turns IsComputed on; a column already marked computed by its type stays
                // computed when SMO reports false.
                if (!dc.IsComputed)
                {
                    dc.IsComputed = c.Computed;
                }

                dc.Description = GetDescription(c.ExtendedProperties);

                // Add column, PLACE HERE for clarity, since reference will be lost.
                metaColumns.Add(dc);
            }
        }

        #region Seleciton Group modifiers

        /// <summary>
        /// Gets virtual views by a certain selection group. 
        /// </summary>
        /// <returns>A list of virtual views that match the criteria of the selection group for this provider.</returns>
        public List<DataView<DataColumn>> GetVirtualViewsBySelectionGroup()
        {
            // Requires a modifier. It filters the in-memory virtual views by name and schema and
            // keeps the order of _VirtualViews.
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, @"The selection modifier can't be null");
            List<DataView<DataColumn>> viewList = new List<DataView<DataColumn>>(10);

            // A null virtual-view list in the modifier gives an empty result.
            if (_ObjectSelectionModifier.VirtualViews == null)
            {
                viewList = new List<DataView<DataColumn>>();
            }
            else
            {
                // The modifier's list decides the mode: as an exclusion list, views not named in
                // it are kept; otherwise only views named in it are kept.
                bool exclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.VirtualViews);

                foreach (var view in _VirtualViews.Items)
                {
                    if (exclusionList)
                    {
                        // Exclude from list
                        if (SelectionGroup.NotInList(view.Name, view.Schema, _ObjectSelectionModifier.VirtualViews.Items))
                        {
                            viewList.Add(view);
                        }
                    }
                    else
                    {
                        // Include in list
                        if (SelectionGroup.IsInList(view.Name, view.Schema, _ObjectSelectionModifier.VirtualViews.Items))
                        {
                            viewList.Add(view);
                        }
                    }
                }
            }

            return viewList;
        }

        /// <summary>
        /// gets tables by a certain selection group. 
        /// </summary>
        public List<Table> GetTablesBySelectionGroup()
        {
            // Defaults to prefetching.
            return GetTablesBySelectionGroup(true);
        }
        /// <summary>
        /// Gets tables by a certain selection group. 
        /// </summary>
        /// <param name="prefetch">Default is true.</param>
        public List<Table> GetTablesBySelectionGroup(bool prefetch)
        {
            // Requires a modifier. Prefetch runs before any enumeration so that names, schemas and
            // system flags are already loaded.
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, @"The selection modifier can't be null");
            SetTablePrefetch(prefetch);
            List<Table> tableList = new List<Table>(100);

            if (_ObjectSelectionModifier.Tables == null)
            {
                tableList = new List<Table>();
            }
            else
            {
                bool exclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.Tables);

                // Exclusion mode walks every table in the database, skips system tables and keeps
                // those not named in the list.
                if (exclusionList)
                {
                    // Exclude from list
                    foreach (Table table in _DB.Tables)
                    {
                        if (!table.IsSystemObject)
                            if (SelectionGroup.NotInList(((NamedSmoObject)table).Name, table.Schema, _ObjectSelectionModifier.Tables.Items))
                            {
                                tableList.Add(table);
                            }
                    }
                }
                else
                {
                    // Include in list
                    Table t;
                    // Inclusion mode looks up each listed name and schema directly. Missing tables
                    // are skipped and the result follows the list's order. This path does not
                    // check IsSystemObject, and a name listed twice appears twice.
                    foreach (var i in _ObjectSelectionModifier.Tables.Items)
                    {
                        t = _DB.Tables[i.Name.SchemaObject, i.Name.Schema];
                        if (t != null)
                        {
                            tableList.Add(t);
                        }
                    }
                }
            }

            return tableList;
        }


        /// <summary>
        /// Gets stored procedures by a certain selection group. 
        /// </summary>
        public List<StoredProcedure> GetStoredProceduresBySelectionGroup()
        {
            // Defaults to prefetching.
            return GetStoredProceduresBySelectionGroup(true);
        }

        /// <summary>
        /// Gets stored procedures by a certain selection group. 
        /// </summary>
        /// <param name="prefetch">Default is true.</param>
        public List<StoredProcedure> GetStoredProceduresBySelectionGroup(bool prefetch)
        {
            // Same modes as GetTablesBySelectionGroup, applied to stored procedures.
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, @"The selection modifier can't be null");
            SetStoredProcedurePrefetch(prefetch);
            List<StoredProcedure> storedProcedureList = new List<StoredProcedure>(100);

            if (_ObjectSelectionModifier.StoredProcedures == null)
            {
                storedProcedureList = new List<StoredProcedure>();
            }
            else
            {
                bool exclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.StoredProcedures);

                if (exclusionList)
                {
                    // Exclude from list
                    foreach (StoredProcedure storedProcedure in _DB.StoredProcedures)
                    {
                        // Exclusion mode skips system procedures before checking the list.
                        if (!storedProcedure.IsSystemObject)
                            if (SelectionGroup.NotInList(((NamedSmoObject)storedProcedure).Name, storedProcedure.Schema, _ObjectSelectionModifier.StoredProcedures.Items))
                            {
                                storedProcedureList.Add(storedProcedure);
                            }
                    }
                }
                else
                {
                    // Include in list
                    StoredProcedure sp;
                    // Inclusion mode follows the list's order and skips names that are not found.
                    foreach (var i in _ObjectSelectionModifier.StoredProcedures.Items)
                    {
                        sp = _DB.StoredProcedures[i.Name.SchemaObject, i.Name.Schema];
                        if (sp != null)
                        {
                            storedProcedureList.Add(sp);
                        }
                    }
                }
            }

            return storedProcedureList;
        }


        /// <summary>
        /// Gets views by a certain selection group. 
        /// </summary>
        public List<View> GetViewsBySelectionGroup()
        {
            // Defaults to prefetching.
            return GetViewsBySelectionGroup(true);
        }
        /// <summary>
        /// Gets views by a certain selection group. 
        /// </summary>
        /// <param name="prefetch">Default is true.</param>
        public List<View> GetViewsBySelectionGroup(bool prefetch)
        {
            // Same modes as GetTablesBySelectionGroup, applied to views.
            InputValidator.InvalidOperationIfNullCheck(_ObjectSelectionModifier, @"The selection modifier can't be null");
            SetViewPrefetch(prefetch);
            List<View> viewList = new List<View>(100);

            if (_ObjectSelectionModifier.Views == null)
            {
                viewList = new List<View>();
            }
            else
            {
                bool exclusionList = SelectionGroup.IsExclusionList(_ObjectSelectionModifier.Views);

                if (exclusionList)
                {
                    // Exclude from list
                    foreach (View view in _DB.Views)
                    {
                        if (!view.IsSystemObject)
                            if (SelectionGroup.NotInList(((NamedSmoObject)view).Name, view.Schema, _ObjectSelectionModifier.Views.Items))
                            {
                                viewList.Add(view);
                            }
                    }
                }
                else
                {
                    // Include in list
                    View v;
                    // Inclusion mode looks up each listed view directly and skips missing ones.
                    foreach (var i in _ObjectSelectionModifier.Views.Items)
                    {
                        v = _DB.Views[i.Name.SchemaObject, i.Name.Schema];
                        if (v != null)
                        {
                            viewList.Add(v);
                        }
                    }
                }
            }

            return viewList;
        }

        void SetViewPrefetch(bool prefetchObjects)
        {
            // With false, nothing is changed and any earlier init fields and prefetched data
            // remain in effect.
            if (prefetchObjects)
            {
                // Default init fields are set on the shared server, so they apply to every later
                // View load through it, not only to this call.
                _DBServer.SetDefaultInitFields(typeof(View),
                    "IsSystemObject", "Name", "Schema", "ExtendedProperties");

                // Pre-fetch will allow us to later iterate over the 
                // View collection without an extra trip to the database.
                ScriptingOptions options = new ScriptingOptions();
                options.DriAll = true;
                options.ExtendedProperties = true;
                options.WithDependencies = true;
                options.AllowSystemObjects = false;

                // Loads all views with the chosen properties in one batch, ahead of the
                // enumeration.
                _DB.PrefetchObjects(typeof(View), options);
            }
        }

        void SetTablePrefetch(bool prefetchObjects)
        {
            if (prefetchObjects)
            {
                // Pre-fetch will allow us to later iterate over the 
                // Table collection without an extra trip to the database.
                _DBServer.SetDefaultInitFields(typeof(Table),
                    "IsSystemObject",
                    "Name",
                    "Schema",
                    "ExtendedProperties");

                // Column init fields are shared with SetUserDefinedTableTypePrefetch, which sets a
                // shorter list. Whichever of the two ran last decides which column properties are
                // preloaded.
                _DBServer.SetDefaultInitFields(typeof(Column),
                    "Name", "DataType",
                    "Nullable",
                    "Identity",
                    "InPrimaryKey",
                    "IsForeignKey",
                    "ExtendedProperties");

                ScriptingOptions options = new ScriptingOptions();
                options.DriAll = true;
                options.ExtendedProperties = true;
                options.NoIdentities = false; // We want all columns.
                options.AllowSystemObjects = false;

                // Loads every table, with the scripting options above, before the caller
                // enumerates _DB.Tables.
                _DB.PrefetchObjects(typeof(Table), options);
            }
        }

        void SetStoredProcedurePrefetch(bool prefetchObjects)
        {
            if (prefetchObjects)
            {
                // Pre-fetch will allow us to later iterate over the 
                // StoredProcedure collection without an extra trip to the database.
                _DBServer.SetDefaultInitFields(typeof(StoredProcedure),
                    "IsSystemObject",
                    "Name",
                    "Schema",
                    "ExtendedProperties",
                    "Parameters",
                    "MethodName");

                // Procedure prefetch turns off statistics and leaves out the Dri option that table
                // and view prefetch set.
                ScriptingOptions options = new ScriptingOptions();
                options.ExtendedProperties = true;
                options.Statistics = false;
                options.AllowSystemObjects = false;

                _DB.PrefetchObjects(typeof(StoredProcedure), options);
            }
        }

        void SetUserDefinedTableTypePrefetch(bool prefetchObjects)
        {
            if (prefetchObjects)
            {
                // Only name and schema are preloaded for table types, and only name, type and
                // nullability for columns.
                _DBServer.SetDefaultInitFields(typeof(UserDefinedTableType), "Name", "Schema");
                _DBServer.SetDefaultInitFields(typeof(Column), "Name", "DataType", "Nullable");

                ScriptingOptions options = new ScriptingOptions();
                options.DriAll = true;
                options.ExtendedProperties = true;
                options.NoIdentities = false; // We want all columns.
                options.AllowSystemObjects = false;

                // Prefetches the Table collection using the narrower column init fields set above.
                _DB.PrefetchObjects(typeof(Table), options);
            }
        }
        #endregion Seleciton Group modifiers

        #region IDisposable Members

        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from calling Dispose(false) after an explicit
            // dispose.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Locks on the instance so two concurrent Dispose calls cannot both run End.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Dispose is always called right before waiting for the GC to collect and is the only
            // way to make sure finalizer overhead is minimised.
            lock (this)
            {
                if (!_Disposed)
                {
                    // End runs only on an explicit Dispose. The finalizer path does nothing,
                    // because the connection objects may already have been finalized.
                    if (disposing)
                    {
                        // Cannot call any objects if this is invoked from the finalizer
                        End();
                    }
                }
                // Set even when nothing was disposed, so a finalizer running after an explicit
                // Dispose skips the work.
                _Disposed = true;
            }
        }

        ~DatabaseObjectsProvider()
        {
            Dispose(false);
        }
        #endregion IDisposable Members
        #endregion Methods

        internal static string GetSchemaQualifiedName(ScriptSchemaObjectBase dbObject)
        {
            // Null gives null. Otherwise the result is schema and name joined by a dot without
            // quoting: for example, schema "dbo" and name "Orders" give "dbo.Orders".
            return (dbObject == null) ? null : string.Format(@"{0}.{1}", dbObject.Schema, ((NamedSmoObject)dbObject).Name);
        }


        public List<DataCentricOperationTypes> GetStatementTypesThatRequireCursor()
        {
            // A new empty list on every call: no statement type needs a cursor for this provider.
            return new List<DataCentricOperationTypes>(0);
        }
    }
}
