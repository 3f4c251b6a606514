/*
 * Discovers the shape of the result sets a SQL Server stored procedure returns by running it.
 * ResolveResultSetSchema takes the procedure's SMO definition. GetParameters and CreateParameter
 * turn each parameter into a SqlParameter that carries a placeholder value suited to its type, and
 * the procedure is then run with CommandBehavior.KeyInfo inside a TransactionScope. Each result
 * set's schema table goes to ProcessSchemaTable, which builds one DataView per result through
 * GetDataColumn, GetDataColumnName and GetDataType. The shapes found also decide whether a reader,
 * an XML reader or a non-query execution suits the procedure. The static helpers name result views
 * and turn metadata columns into System.Data columns, using type mappers shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Microsoft.SqlServer.Management.Smo;
using System.Transactions;
using AlleNor.Collections;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.Modelling.TypeMapping;
using DataColumn = AlleNor.DBMS.MetaData.DataColumn;

namespace AlleNor.DBMS.SqlServer
{
    /// <summary>
    /// A string constant limited to the names in Values. GetSqlDbType maps database type names into
    /// this set and parses the mapped name as a SqlDbType, so an entry that isn't a SqlDbType
    /// member name makes that parse fail.
    /// </summary>
    public sealed class SQLTypeEnum : StringArrayConstant
    {

        public static readonly string[] Values = 
        {
            "Binary",
            "BigInt",
            "Char",
            "DateTime",
            "Decimal",
            "Float",
            "Image",
            "Int",
            "Money",
            "NChar",
            "NText",
            "NVarChar",
            "Decimal",
            "Real",
            "SmallDateTime",
            "SmallInt",
            "SmallMoney",
            "Variant",
            "Text",
            "Timestamp",
            "TinyInt",
            "VarBinary",
            "VarChar",
            "UniqueIdentifier",
            "Bit",
            "NVarChar",
            "NVarChar",
            "DateTime2",
            "DateTimeOffset",
            "Time",
            "Date",
            "Udt",
            "Udt",
            "Udt",
            "Structured"
        };

        public override string[] GetValues()
        {
            return Values;
        }

        public SQLTypeEnum(string value)
            :
            base(value)
        {
        }

        public SQLTypeEnum()
        {
        }
    }

    /// <summary>
    /// Each instance is bound to one database: the SMO Database and the object provider both come
    /// from the connection string given to the constructor, and the three instance mappers serve
    /// parameter typing and schema reading.
    /// </summary>
    public class DBQueryResultResolver : DbQueryResultResolverBase
    {
        /// <summary>
        /// Suffix added to a procedure name to name its result views;
        /// Transform1stResultNameToFunctionName strips it off again.
        /// </summary>
        public const string SUFFIX_EXECUTIONRESULT = "Result";

        private string _ConnectionString;
        private DatabaseObjectsProvider _DBObjectsProvider;
        private Database _ActiveDB;
        private StringTypesMapper<SQLServerDBTypes, SQLTypeEnum> _SqlTypeEnumMapper;
        private StringTypesMapper<SQLServerDBTypes, SystemValueTypes> _SystemTypeMapper;
        private StringTypesMapper<SQLClientTypes, SQLServerDBTypes> _SqlDbTypeMapper;
     
        /// <summary>
        /// Static mappers for the static Convert method, which cannot reach the instance mappers.
        /// </summary>
        private static StringTypesMapper<SQLServerDBTypes, SystemValueTypes> _SqlDBTypesToSystem;
        private static StringTypesMapper<CommonDbTypeEnum, SystemValueTypes> _CommonTypesToSystem;
  
        static DBQueryResultResolver()
        {
            // A failure while building either shared mapper is rethrown wrapped in a
            // TypeInitializationException, after which the runtime refuses any further use of this
            // type.
            try
            {
                _SqlDBTypesToSystem = new StringTypesMapper<SQLServerDBTypes, SystemValueTypes>();
                _CommonTypesToSystem = new StringTypesMapper<CommonDbTypeEnum, SystemValueTypes>();
                
            }
            catch(Exception ex)
            {
                throw new TypeInitializationException("AlleNor.DBMS.SqlServer.DatabaseObjectsProvider", ex);
            }

        }

        public DBQueryResultResolver(string connectionString)
        {
            InputValidator.ArgumentNullOrEmptyCheck(connectionString, "connectionString");

            _ConnectionString = connectionString;
                
            // The provider opens the SMO view of the database. _ActiveDB is read from it once and
            // serves every later stored procedure lookup.
            _DBObjectsProvider = new DatabaseObjectsProvider(connectionString, null);
            _ActiveDB = _DBObjectsProvider.DB;
            _SqlTypeEnumMapper = new StringTypesMapper<SQLServerDBTypes, SQLTypeEnum>();
            _SystemTypeMapper = new StringTypesMapper<SQLServerDBTypes, SystemValueTypes>();
            _SqlDbTypeMapper = new StringTypesMapper<SQLClientTypes, SQLServerDBTypes>();
        }

        /// <summary>
        /// Returns the SMO stored procedure that matches the name's schema and object, or null when
        /// the active database has no procedure by that name.
        /// </summary>
        public StoredProcedure GetStoredProcedure(ObjectName spName)
        {
            StoredProcedure sp = null;

            if(_ActiveDB.StoredProcedures.Contains(spName.SchemaObject, spName.Schema))
            {
                sp = _ActiveDB.StoredProcedures[spName.SchemaObject, spName.Schema];
            }

            return sp;

        }
   
        public override List<DataView<DataColumn>> ResolveResultSetSchema(StoredProcedureInfo sp, out CommandExecutionTypes preferredExecutionType)
        {

            // Starts as ExecuteReader. Each processed result set may overwrite it, and the check
            // after the connection is closed may switch it to ExecuteNonQuery.
            preferredExecutionType = CommandExecutionTypes.ExecuteReader;

            List<DataView<DataColumn>> schemaTables = new List<DataView<DataColumn>>(5);
               

            SqlConnection  connection = DataConnector.getConnection(_ConnectionString);

            // Uses the SMO object the caller already attached when there is one; otherwise the
            // procedure is looked up again in the active database by schema and name.
            StoredProcedure remoteSP = (StoredProcedure)sp.ActualStoredProcedure;

            if (remoteSP == null)
            {
                remoteSP = _ActiveDB.StoredProcedures[sp.Name.SchemaObject, sp.Name.Schema];

            }
        
            ObjectName origSPName = sp.Name;

            List<SqlParameter> dbParams = null;
            // The procedure runs only when every parameter got a type and a placeholder value.
            // Otherwise nothing is executed, no schema is collected and the preferred execution
            // type becomes ExecuteNonQuery.
            if (GetParameters(remoteSP , out dbParams ))
            {
                
                // Complete is never called on the scope, so any work enlisted in its ambient
                // transaction is rolled back when the block ends.
                using(TransactionScope spIntrospectionTransaction = new TransactionScope(TransactionScopeOption.Required))
                {

                    try
                    {
                       
                        SqlDataReader reader = null;
                        // KeyInfo asks the provider for key information, so the schema tables
                        // carry the IsKey values that become primary key membership below.
                        reader = DataConnector.GetData(connection, null, origSPName.ToString(), dbParams.ToArray(), CommandBehavior.KeyInfo);
                        

                        int resultCount = 0;
                        if(!reader.IsClosed)
                        {
                            // Walks every result set. resultCount also counts result sets that
                            // have no schema table, so each view name keeps its result's position:
                            // if the second result has no schema, the third view is still named
                            // with index 2.
                            do
                            {
                                DataTable schemaTable = reader.GetSchemaTable();
                                if(schemaTable != null)
                                {
                                    // preferredExecutionType is overwritten for each result set,
                                    // so after the loop it holds the value from the last result
                                    // that had a schema table.
                                    DataView<DataColumn> resultSchema = ProcessSchemaTable(schemaTable, origSPName, resultCount, out preferredExecutionType);

                                    if (resultSchema != null)
                                        schemaTables.Add(resultSchema);

                                }
                                resultCount++;

                            }while(reader.NextResult());

                        }


                        if (!reader.IsClosed)
                        {
                            reader.Close();
                        }
                    
                    }
                    catch(Exception ex)
                    {
                        // Any failure while running the procedure or reading schemas ends the
                        // loop, and the views collected up to that point are still returned.
                        string msg = ex.Message;
                        
                    }
                
                }
            
            }

            if ( connection.State != ConnectionState.Closed )
                connection.Close();   

            // With no result set, or a single one with no columns, there are no rows to read, so
            // ExecuteNonQuery is preferred.
            if(schemaTables.Count == 0 || (schemaTables.Count == 1 && schemaTables[0].Columns.Count == 0))
            {
                preferredExecutionType = CommandExecutionTypes.ExecuteNonQuery;
            }

            return schemaTables;

        }

        /// <summary>
        /// Names result views by position. For a procedure named GetOrders, index 0 gives
        /// GetOrdersResult and index 2 gives GetOrdersResult2.
        /// </summary>
        public static string GetExecutionCallResultName(ObjectName spName, int resultIndex)
        {
           
            switch(resultIndex)
            {
                case 0:
                {
                    return string.Format("{0}{1}", spName.SchemaObject , DBQueryResultResolver.SUFFIX_EXECUTIONRESULT);  

                }
                
                default:
                {
                    return string.Format("{0}{1}{2}", spName.SchemaObject, DBQueryResultResolver.SUFFIX_EXECUTIONRESULT, resultIndex.ToString());  
                

                }
            }
         

        }

        /// <summary>
        /// Cuts the name at the last occurrence of the result suffix, so GetOrdersResult and
        /// GetOrdersResult2 both give GetOrders. A name without the suffix, a name that starts with
        /// it (such as Result) and null or empty input all come back unchanged.
        /// </summary>
        public static string Transform1stResultNameToFunctionName(string name)
        {
            string safeName = name;

            if (!string.IsNullOrEmpty(name))
            {
               
                try
                {
                    int idx = name.LastIndexOf(DBQueryResultResolver.SUFFIX_EXECUTIONRESULT);
                    if (idx > 0)
                        safeName = name.Substring(0, idx);

                }
                catch 
                {
                    
                }
            }

            return safeName;

        }
      
        /// <summary>
        /// Strips braces, hyphens and spaces so the name can serve as an identifier; for example,
        /// {Order Id} becomes OrderId. Only when something was removed does it replace
        /// candidateName and return true; otherwise it returns false and leaves the name as passed.
        /// </summary>
        public static bool GetSafeCodeName(ref string candidateName)
        {
            
            StringBuilder guidStripper = new StringBuilder(candidateName);
            string safeName = guidStripper.Replace("{", "").Replace("-", "").Replace("}", "").Replace(" ", "").ToString();

            if (!candidateName.Equals(safeName, StringComparison.Ordinal))
            {
                candidateName = safeName;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Builds a System.Data column named after the metadata column's Alias. DataType is read as
        /// a CommonDbTypeEnum name when TypeNomenclature says so and as a SQL Server type name
        /// otherwise, mapped to a CLR type name and resolved by GetSystemType. Null input returns
        /// null.
        /// </summary>
        public static System.Data.DataColumn Convert(DataColumn column)
        {
            if (column != null)
            {
                string name = null;

                if (column.TypeNomenclature != null && column.TypeNomenclature.Equals("CommonDbTypeEnum"))
                {
                    name = _CommonTypesToSystem.MapType(new CommonDbTypeEnum(column.DataType));
                }
                else
                {
                    name = _SqlDBTypesToSystem.MapType(new SQLServerDBTypes(column.DataType));
                }

                Type type = GetSystemType(name);

                return new System.Data.DataColumn(column.Alias, type);

            }

            return null;
        }

        /// <summary>
        /// Works out a parameter's SqlDbType, its length and a placeholder value to pass when the
        /// procedure is run to read its schema. Returns false when no type name is found, or when
        /// the name can't be mapped and no user-defined type was resolved; sqlDbType then keeps its
        /// BigInt starting value.
        /// </summary>
        private bool GetSqlDbType(StoredProcedureParameter spParam, Microsoft.SqlServer.Management.Smo.DataType dataType,  out int length, out SqlDbType sqlDbType, out object defaultValue, out DBUserDefinedType udt)
        {
         

            sqlDbType = SqlDbType.BigInt;
            bool success = false;

            defaultValue = null;

            bool isUDT;
            SqlDataType preciseDataType;
            string dataTypeName = DatabaseObjectsProvider.GetDataTypeProperties(dataType, out length, out isUDT, out preciseDataType);

            if (isUDT)
            {
                // For a user-defined type the provider supplies sqlDbType and length, and the
                // type's primitive name replaces dataTypeName. success is already true here, so a
                // later failed mapping still lets a resolved UDT through.
                udt = DatabaseObjectsProvider.ResolveUserDefinedType(_DBObjectsProvider, dataType, out sqlDbType, out length); 
                               
                if (udt != null)
                {
                    // Since the property GetDataTypeProperties.SqlDataType never returns 
                    // SqlDataType.UserDefinedType for UDT we employ another way
                    // to obtain SqlDbType here
                    dataTypeName = udt.DbPrimitiveType;
                    success = true;                                                  
                }
             
            }
            else
            {
                udt = null;
            }

            if (!string.IsNullOrEmpty(dataTypeName))
            {
                // Placeholder text for string parameters, cut to the parameter's length so that
                // the value fits.
                const string RANDOM_GUID = "A9AE4D3B66AA47b4A3D430615F6B0E2B";

                string sqlTypeName = null;

                try
                {
                    // Maps the type name to a SqlDbType member name and parses it. On success this
                    // replaces any sqlDbType set during UDT resolution. Any failure leaves
                    // sqlTypeName null, so no placeholder value is chosen.
                    sqlTypeName = _SqlTypeEnumMapper.MapType(new SQLServerDBTypes(dataTypeName));
                    sqlDbType = (SqlDbType)Enum.Parse(typeof(SqlDbType), sqlTypeName);
                    success = true;
                }
                catch
                {
                    sqlTypeName = null;
                }

                if (!string.IsNullOrEmpty(sqlTypeName))
                {
                    string systemTypeName = _SystemTypeMapper.MapType(new SQLServerDBTypes(dataTypeName));

                    if (MetaType.IsString(systemTypeName))
                    {
                        // A length of -1, or one longer than the constant, takes the whole
                        // constant; a length of 10 takes its first 10 characters.
                        if (length > RANDOM_GUID.Length || length == -1)
                        {
                            defaultValue = RANDOM_GUID;
                        }
                        else
                        {
                            defaultValue = RANDOM_GUID.Substring(0, length);
                        }
                    }
                    else if (MetaType.IsDateTime(systemTypeName))
                    {
                        // 1900-01-01 lies inside the ranges of both datetime and smalldatetime.
                        defaultValue = new DateTime(1900, 1, 1);
                    }
                    else
                    {
                        defaultValue = MetaType.GetDefaultAsObject(systemTypeName);
                    }

                }
            }
            else
            {
                success = false;
            }
            
            return success;
        }

        /// <summary>
        /// Turns a CLR type name from the type mappers into a Type through MetaType. Object and any
        /// name not listed resolve to the Object type.
        /// </summary>
        private static Type GetSystemType(string systemType)
        {
            switch (systemType)
            {
                case "Boolean":
                {
                    return MetaType.GetBoolean().GetSystemType();
                }
                case "Byte":
                {
                    return MetaType.GetByte().GetSystemType();
                }
                case "Byte[]":
                {
                    return MetaType.GetByteArray().GetSystemType();
                }
                case "DateTime":
                {
                    return MetaType.GetDatetime().GetSystemType();
                }
                case "DateTimeOffset":
                {
                    return MetaType.GetDatetimeOffset().GetSystemType();
                }
                case "Decimal":
                {
                    return MetaType.GetDecimal().GetSystemType();
                }
                case "Double":
                {
                    return MetaType.GetDouble().GetSystemType();
                }
                case "Guid":
                {
                    return MetaType.GetGuid().GetSystemType();
                }
                case "Int16":
                {
                    return MetaType.GetInt16().GetSystemType();
                }
                case "Int32":
                {
                    return MetaType.GetInt32().GetSystemType();
                }
                case "Int64":
                {
                    return MetaType.GetInt64().GetSystemType();
                }
                case "Object":
                {
                    return MetaType.GetObject().GetSystemType();
                }
                case "Single":
                {
                    return MetaType.GetSingle().GetSystemType();
                }
                case "String":
                {
                    return MetaType.GetString().GetSystemType();
                }
                case "TimeSpan":
                {
                    return MetaType.GetTimespan().GetSystemType();
                }
                case "XmlDocument":
                {
                    return MetaType.GetXmlDocument().GetSystemType();
                }
                case "XmlReader":
                {
                    return MetaType.GetXmlReader().GetSystemType();
                }
                default:
                {
                    return MetaType.GetObject().GetSystemType();
                }
            
            }
        }

        /// <summary>
        /// Builds the view for one result set from its schema table, which has one row per column.
        /// The name managers are created anew on each call, so names and aliases are kept unique
        /// within a single result set only.
        /// </summary>
        private DataView<DataColumn> ProcessSchemaTable(DataTable dataTable, ObjectName spName, int idx, out CommandExecutionTypes preferredExecutionType)
        {
            preferredExecutionType = CommandExecutionTypes.ExecuteReader;

            DataView<DataColumn> ds = new DataView<DataColumn>();

            MemberSignatureManager columnNameManager = new MemberSignatureManager();
            MemberSignatureManager columnAliasManager = new MemberSignatureManager();
           
            ds.Name = DBQueryResultResolver.GetExecutionCallResultName(spName, idx);
            ds.Schema = spName.Schema;
                        
            bool isXmlColumn = false ;
            bool ordinal_not_required = true;
            int rowCount = 0;

            foreach (DataRow row in dataTable.Rows)
            {
                bool isHidden;
                // A missing or non-boolean IsHidden value counts as visible.
                try
                {
                    isHidden = ((bool)row["IsHidden"]);
                }
                catch
                {
                    isHidden = false;
                }
             
                // Hidden columns are left out and don't advance rowCount, so fallback names such
                // as Column2 or XmlData2 count visible columns only.
                if (!isHidden)
                {
                                     
                    bool isOrdinalRequired;
                    DataColumn dc = GetDataColumn(dataTable, row, rowCount, columnNameManager, columnAliasManager, out isXmlColumn, out isOrdinalRequired);

                    // ColumnOrdinal is the column's position in the result set. It is kept only if
                    // some column turns out to need ordinal binding.
                    int ordinal = ((int)row["ColumnOrdinal"]);
                    

                    if (dc != null)
                    {
                        ds.Columns.Add(dc);
                        dc.Ordinal = ordinal;
                    }

                    // If any single column needs its ordinal, every column in the view keeps its
                    // ordinal.
                    if (isOrdinalRequired)
                        ordinal_not_required = false;

                    rowCount++;
                }

            }
            
            //Set the column ordinals to the DataView
            foreach (DataColumn dc in ds.Columns)
            {
                // When every name was present and unique, columns are bound by name and every
                // ordinal becomes -1.
                if(ordinal_not_required)
                    dc.Ordinal = -1;
                
                if (dc.InPrimaryKey)
                {
                    // Primary key entries use the final column name, which may have been renamed.
                    ds.PrimaryKey.Add(dc.Name);
                }
            }

            //check for a scenario where the sp is just returning an XML columns which is
            //not helpful to the consumers who need a non XML column to get what they want
            if (ds.Columns.Count == 1)
            {
                // isXmlColumn holds the flag from the last visible column, and with a single
                // column that is the column itself.
                if (isXmlColumn == true)
                {
                    preferredExecutionType = CommandExecutionTypes.ExecuteXmlReader;
                }
 

            }

         

            return ds;

        }

        /// <summary>
        /// Fills a metadata column from one schema-table row. Null cells fall back to defaults:
        /// size 256, not a key, not nullable and not an identity. Any exception stops the filling,
        /// and the partly filled column is still returned rather than null.
        /// </summary>
        private DataColumn GetDataColumn(DataTable dt, DataRow row, int rowCount, MemberSignatureManager columnNameManager, MemberSignatureManager columnAliasManager, out bool isXmlColumn, out bool isOrdinalRequired)
        {
            isOrdinalRequired = false;
            DataColumn val = null;
            isXmlColumn = false;

            try
            {

                val = new DataColumn();
                GetDataColumnName(dt, row, rowCount, columnNameManager, columnAliasManager, out isXmlColumn, out isOrdinalRequired, val);

                if (!row.IsNull(dt.Columns["ColumnSize"]))
                {
                    object o = row["ColumnSize"];
                    val.MaxLength = ((int)o);
                    // A size of Int32.MaxValue is stored as -1, the value GetSqlDbType treats as
                    // unbounded.
                    if (val.MaxLength == Int32.MaxValue)
                    {
                        val.MaxLength = -1;
                    }
                }
                else
                {
                    val.MaxLength = 256;
                }

                if (!row.IsNull(dt.Columns["IsKey"]))
                {
                    object o = row["IsKey"];
                    val.InPrimaryKey = ((bool)o);
                }
                else
                {
                    val.InPrimaryKey = false;
                }

                string dataTypeVal = GetDataType(row);

                val.DataType = dataTypeVal;

                if (!row.IsNull(dt.Columns["AllowDBNull"]))
                {
                    object o = row["AllowDBNull"];
                    val.IsNullable = ((bool)o); 
                }
                else
                {
                    val.IsNullable = false;
                }

                if (!row.IsNull(dt.Columns["IsIdentity"]))
                {
                    object o = row["IsIdentity"];
                    val.IsIdentity = ((bool)o); ;
                }
                else
                {
                    val.IsIdentity = false;
                }

                if (!row.IsNull(dt.Columns["IsRowVersion"]))
                {
                    object o = row["IsRowVersion"];
                    // The row-version flag is stored as IsComputed. When the cell is null,
                    // IsComputed keeps whatever the new column started with.
                    val.IsComputed = ((bool)o); ;
                }
            }
            catch
            {

            }

            return val;

        }

        /// <summary>
        /// Sets Name and, where needed, Alias for one column. An empty name becomes Column plus the
        /// visible-column index and requires ordinals. A column with the fixed XML marker name
        /// keeps that name, gets the alias XmlData plus the index and is flagged as XML. Any other
        /// name that GetSafeCodeName changes gets the cleaned form as its alias; for example,
        /// {Order Id} gets the alias OrderId.
        /// </summary>
        private static void GetDataColumnName(DataTable dt, DataRow row, int rowCount, MemberSignatureManager columnNameManager, MemberSignatureManager columnAliasManager, out bool isXmlColumn, out bool isOrdinalRequired, DataColumn val)
        {
            string signature = (string)row["ColumnName"];
            val.Name = signature;

            isOrdinalRequired = false;
            isXmlColumn = false;

            if (string.IsNullOrEmpty(val.Name))
            {
                val.Name = "Column" + rowCount;
                isOrdinalRequired = true;
            }
            else if (val.Name.Equals("XML_F52E2B61-18A1-11d1-B105-00805F49916B", StringComparison.OrdinalIgnoreCase))
            {
                val.Alias = "XmlData" + rowCount;
                isXmlColumn = true;
            }
            else if (DBQueryResultResolver.GetSafeCodeName(ref signature))
            {
                val.Alias = signature;
            }

            // If the name manager hands back a different signature, the column takes it as its
            // name and needs ordinal binding, because its name no longer matches the result set.
            string signatureStr = columnNameManager.GetUniqueSignature(val.Name).ToString();

            if (!signatureStr.Equals(val.Name, StringComparison.Ordinal))
            {
                isOrdinalRequired = true;
                val.Name = signatureStr;
            }

            if (!string.IsNullOrEmpty(val.Alias))
            {
                // Aliases are made unique through their own manager, separate from names, and a
                // changed alias doesn't force ordinals.
                string aliasSignatureStr = columnAliasManager.GetUniqueSignature(val.Alias).ToString();
                if (!aliasSignatureStr.Equals(val.Alias, StringComparison.Ordinal))
                {
                    val.Alias = aliasSignatureStr;
                }
            }
        }

        /// <summary>
        /// Picks the column's database type name. DataTypeName is used when present, normalized
        /// through DataType.EnsureDBType or stripped of a tempdb.sys. prefix. Otherwise
        /// ProviderSpecificDataType is mapped through the client-type mapper, and nvarchar is used
        /// when both give nothing.
        /// </summary>
        private string GetDataType(DataRow row)
        {
            string dataTypeVal = null;
            dataTypeVal = (string)row["DataTypeName"];
                      
            if(string.IsNullOrEmpty(dataTypeVal))
            {
                dataTypeVal = (string)row["ProviderSpecificDataType"];
                if(!string.IsNullOrEmpty(dataTypeVal))
                {
                    dataTypeVal = _SqlDbTypeMapper.MapType(new SQLServerDBTypes(dataTypeVal));   
                }
            }
            else
            {
                string dummy;
              
                if(DataType.EnsureDBType(dataTypeVal, out dummy))
                {
                    dataTypeVal = dummy;
                }
                else if (dataTypeVal.ToLower().Contains("tempdb.sys."))
                {
                    //remove temp db schema and object appended by .NET
                    dataTypeVal = dataTypeVal.Replace("tempdb.sys.", "");
                }
            
            }

            if (string.IsNullOrEmpty(dataTypeVal))
            {
                dataTypeVal = "nvarchar";
            }
            return dataTypeVal;
        }

        /// <summary>
        /// Creates one SqlParameter per SMO parameter, in declaration order. It stops at the first
        /// parameter whose type can't be resolved and returns false, leaving dbParams with only the
        /// parameters before it.
        /// </summary>
        private bool GetParameters(StoredProcedure sp, out List<SqlParameter> dbParams)
        {
            bool success = true;
            

            dbParams = new List<SqlParameter>(sp.Parameters.Count);

            foreach (StoredProcedureParameter param in sp.Parameters)
            {
                SqlParameter p = CreateParameter(param);
                if (p != null)
                {
                    dbParams.Add(p);
                }
                else
                {
                    success = false;
                    break;
                }
            }

            return success;

        }

        /// <summary>
        /// Returns null when GetSqlDbType fails. Output parameters get Direction Output but keep
        /// their placeholder value.
        /// </summary>
        private SqlParameter CreateParameter(StoredProcedureParameter spParam)
        {
            SqlParameter param = null;

            SqlDbType sqlDbType;
            int length;
            object defaultValue;
            DBUserDefinedType udt;

            bool getSqlDbTypeResult = GetSqlDbType(spParam, spParam.DataType, out length, out sqlDbType, out defaultValue, out udt);    
            if (getSqlDbTypeResult)
            {
                param = new SqlParameter(spParam.Name, sqlDbType, length);
                param.Value = defaultValue;
                if (spParam.IsOutputParameter)
                {
                    param.Direction = ParameterDirection.Output;
                }

                if (udt != null)
                {
                    switch (sqlDbType)
                    {
                        // A table-valued parameter gets the type's full name, and its value is an
                        // empty DataTable shaped like the type's columns.
                        case SqlDbType.Structured:
                        {
                            param.TypeName = udt.FullName;
                            param.Value = this.CreateDataTable(udt, true);
                            break;
                        }
                        case SqlDbType.Udt:
                        {
                            param.UdtTypeName = udt.FullName;
                            break;
                        }
                        default:
                        {
                            // A UDT whose resolved SqlDbType is neither Structured nor Udt is
                            // accepted only when it is handled as a primitive. The exception
                            // otherwise passes out through GetParameters and
                            // ResolveResultSetSchema, whose calls here lie outside the try block.
                            if (!udt.HandleAsDbPrimitive)
                            {
                                throw new InvalidOperationException(string.Format("Unhandled UDT type: {0}", sqlDbType));
                            }
                            break;
                        }
                    }
                }
            }
            
            return param;
        }

        /// <summary>
        /// Builds a DataTable with one column, made by Convert, for each internal column of the
        /// type. Returns null when there is no type or it has no internal column list.
        /// </summary>
        private System.Data.DataTable CreateDataTable(DBUserDefinedType udt, bool isEmpty)
        {
            if (udt != null && udt.InternalColumns != null)
            {
                System.Data.DataTable tt = new System.Data.DataTable();
                foreach(DataColumn internalColuumn in udt.InternalColumns)
                {
                    tt.Columns.Add(Convert(internalColuumn));
                }
                return tt;
 
            }

            return null;
        }
    }
}
