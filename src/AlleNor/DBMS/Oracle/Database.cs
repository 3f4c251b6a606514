/*
 * Reads schema metadata from an Oracle data dictionary through a single connection and builds an
 * XML-serializable model of the tables, views and stored procedures outside a fixed list of system
 * schemas. The constructor does all the work in a fixed order. It first records the server and
 * database name. It then loads three lookup caches: constraint names mapped to the constraints
 * they reference, per-column constraint counts, and assembled foreign keys. Tables, views and
 * procedures are built last, because their columns and keys are resolved against those caches.
 * Each query opens a reader on the shared connection, copies the rows into plain objects and
 * disposes the reader before the next query runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using System.Data;
using Oracle.DataAccess.Client;

namespace AlleNor.DBMS.Oracle
{
    [Serializable()]
    public class Database
    {
        /// <summary>
        /// Composite format with four placeholders, each filled with the same quoted schema list.
        /// It joins the referencing constraint's columns (C) to the referenced constraint's columns
        /// (CC) through ALL_CONSTRAINTS (AC). The join pairs columns by POSITION, so on a
        /// two-column key the first foreign-key column lines up with the first key column and the
        /// second with the second. The result has one row per key column.
        /// </summary>
        private const string SQL_TABLEFOREIGNKEY =
            @"
SELECT C.OWNER FKSCHEMA, CC.OWNER AS PKSCHEMA, C.TABLE_NAME AS FK_TABLE, C.COLUMN_NAME AS FK_COLUMN_NAME, C.POSITION AS FK_POSITION, CC.CONSTRAINT_NAME AS PK_CONSTRAINT_NAME, CC.TABLE_NAME AS PK_TABLE_NAME, CC.COLUMN_NAME AS PK_COLUMN_NAME, C.CONSTRAINT_NAME AS FOREIGNKEYNAME 
FROM ALL_CONS_COLUMNS C, ALL_CONS_COLUMNS CC, ALL_CONSTRAINTS AC 
WHERE 
AC.R_OWNER NOT IN ({0}) and
AC.OWNER NOT IN ({1}) and
CC.OWNER NOT IN ({2})  and 
C.OWNER NOT IN ({3}) and 
CC.CONSTRAINT_NAME = AC.R_CONSTRAINT_NAME  and
CC.OWNER = AC.R_OWNER and C.OWNER = AC.OWNER and CC.POSITION = C.POSITION and
C.CONSTRAINT_NAME =AC.CONSTRAINT_NAME
ORDER BY C.CONSTRAINT_NAME";

        /// <summary>
        /// Owners excluded by every catalog query here; GetInputForSqlIn turns this array into the
        /// quoted, comma-separated text placed inside each NOT IN.
        /// </summary>
        private string[] _SystemSchemas = new string[] { "MDSYS", "FLOWS_020100", "CTXSYS", "SYSTEM", "XDB", "SYS" };

        #region Fields
        private string _Server;
        private string _DatabaseName;
        /// <summary>
        /// Every query in this class runs on this one connection; it is kept as given and is not
        /// disposed here.
        /// </summary>
        private OracleConnection _conn;

        private List<OracleTable> _Tables;
        private List<OracleView> _Views;
        private List<OracleStoredProcedure> _StoredProcedures;

        /// <summary>
        /// Per-column constraint counts read by CheckConstraint, so it must be filled before any
        /// columns are loaded.
        /// </summary>
        private List<ColumnConstraintInfo> _ColumnConstraints;
        /// <summary>
        /// Constraint name to referenced constraint name; AggregateAndConvert iterates it to decide
        /// which foreign keys exist.
        /// </summary>
        private Dictionary<string, string> _ForeignKeyPrimaryKeyMap;
        /// <summary>
        /// Assembled foreign keys that the per-table GetTableForeignKeys looks up by constraint
        /// name.
        /// </summary>
        private List<OracleForeignKey> _TableForeignKeys;
        #endregion Fields

        #region Properties

        [XmlAttribute]
        public string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        [XmlAttribute]
        public string DatabaseName
        {
            get { return _DatabaseName; }
            set { _DatabaseName = value; }
        }

        [XmlArray()]
        [XmlArrayItem("OracleTable", typeof(OracleTable))]
        public List<OracleTable> Tables
        {
            get { return _Tables; }
            set { _Tables = value; }
        }

        [XmlArray()]
        [XmlArrayItem("OracleView", typeof(OracleView))]
        public List<OracleView> Views
        {
            get { return _Views; }
            set { _Views = value; }
        }

        [XmlArray()]
        [XmlArrayItem("StoredProcedure", typeof(OracleStoredProcedure))]
        public List<OracleStoredProcedure> StoredProcedures
        {
            get { return _StoredProcedures; }
            set { _StoredProcedures = value; }
        }


        #endregion Properties

        /// <summary>
        /// The order of these calls is required. AggregateAndConvert, inside GetTableForeignKeys,
        /// iterates _ForeignKeyPrimaryKeyMap, so the map comes first. GetTableColumns calls
        /// CheckConstraint against _ColumnConstraints. The per-table foreign-key lookup searches
        /// _TableForeignKeys. Moving any loader after GetOracleTables or GetOracleViews would leave
        /// those lookups working on null fields.
        /// </summary>
        public Database(OracleConnection conn)
        {
            _conn = conn;
            this.ResolveDatabase(conn);
            _ForeignKeyPrimaryKeyMap = this.GetForeignKeyToPrimaryKeyMap();
            _ColumnConstraints = this.GetColumnConstraints();
            _TableForeignKeys = this.GetTableForeignKeys();
            _Tables = this.GetOracleTables();
            _Views = this.GetOracleViews();
            _StoredProcedures = this.GetOracleStoredProcedures();
        }

        #region Views
        /// <summary>
        /// Builds the view list in two passes: first one shell per name, then a second loop that
        /// runs separate queries to fill each view's columns, dependencies and key list.
        /// </summary>
        private List<OracleView> GetOracleViews()
        {
            List<ObjectName> viewNames = this.GetViewNames();
            List<OracleView> viewList = new List<OracleView>();
            foreach (ObjectName viewObjName in viewNames)
            {
                viewList.Add(new OracleView(viewObjName.SchemaObject, viewObjName.Schema));
            }

            //Now we have a list of views
            foreach (OracleView oraView in viewList)
            {
                oraView.ObjectType = "VIEW";
                // Views reuse the table column loader, because ALL_TAB_COLUMNS also lists the
                // columns of views.
                oraView.Columns = this.GetTableColumns(oraView.SchemaObject, oraView.Schema);
                oraView.Dependencies = this.GetViewDependencies(oraView.SchemaObject, oraView.Schema);
                // Depends on Columns being assigned two lines above; the key list is read from the
                // IsPrimaryKey flags on those columns.
                oraView.PrimaryKeys = this.GetViewPrimaryKeys(oraView);
            }

            return viewList;
        }

        private List<ObjectName> GetViewNames()
        {
            List<ObjectName> viewNames = new List<ObjectName>();
            // The excluded owners are written into the SQL text as literals rather than bound,
            // because a NOT IN list cannot take a single bind variable for several values.
            string tableNameSql = string.Format(@"select VIEW_NAME, OWNER from ALL_VIEWS WHERE OWNER NOT IN ({0})", 
                GetInputForSqlIn(_SystemSchemas));
            OracleCommand cmd = new OracleCommand(tableNameSql, _conn);
            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                 string viewName = rdr["VIEW_NAME"].ToString();
                 string schema = rdr["OWNER"].ToString();
              
                viewNames.Add(new ObjectName(viewName, schema));
            }
            rdr.Dispose();
            return viewNames;
        }
        #endregion

        #region Store Procedures
        /// <summary>
        /// Same two-pass shape as the view loader: names first, then parameters and source text per
        /// procedure, with two queries for each one.
        /// </summary>
        private List<OracleStoredProcedure> GetOracleStoredProcedures()
        {
            List<ObjectName> procNames = this.GetProcedureNames();
            List<OracleStoredProcedure> procList = new List<OracleStoredProcedure>();
            foreach (ObjectName procObjName in procNames)
            {
                procList.Add(new OracleStoredProcedure(procObjName.SchemaObject, procObjName.Schema));
            }

            //Now we have a list of procedures
            foreach (OracleStoredProcedure oraProc in procList)
            {
                // Procedures are tagged with the PROCEDURE object type, the same value used when
                // their names are built.
                oraProc.ObjectType = ObjectName.KnownObjectTypes.PROCEDURE.ToString();
                oraProc.Parameters = this.GetProcedureParameters(oraProc.SchemaObject, oraProc.Schema);
                oraProc.Text = GetProcedureText(oraProc.SchemaObject, oraProc.Schema);
            }

            return procList;
        }

        private List<OracleProcedureParameter> GetProcedureParameters(string name, string schema)
        {
            List<OracleProcedureParameter> paramList = new List<OracleProcedureParameter>();
            // The query filters USER_ARGUMENTS by object name only; the schema argument is not
            // part of the filter and is only copied onto each parameter.
            string tableColumnsSql = @"select ARGUMENT_NAME, POSITION, TYPE_NAME, DATA_TYPE, DEFAULT_VALUE, DATA_LENGTH, IN_OUT from USER_ARGUMENTS where OBJECT_NAME = :name";
            OracleCommand cmd = new OracleCommand(tableColumnsSql, _conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("name", name);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                OracleProcedureParameter param = new OracleProcedureParameter();
                param.ProcedureName = name;
                param.Schema = schema;
                string dataLength = rdr["DATA_LENGTH"].ToString();
                // A null DATA_LENGTH comes back as DBNull, whose ToString is empty, so the length
                // is left unset instead of being converted.
                if (dataLength != "")
                {
                    param.DataLength = Convert.ToInt16(dataLength);
                }
                param.DataType = rdr["DATA_TYPE"].ToString();
                // Both Oracle collection kinds are reported as one value; for example, a VARRAY
                // argument ends up with DataType "COLLECTION".
                if (param.DataType == "TABLE" || param.DataType == "VARRAY")
                {
                    param.DataType = "COLLECTION";
                }
                param.DefaultValue = rdr["DEFAULT_VALUE"].ToString();
                param.TypeName = rdr["TYPE_NAME"].ToString();
            
                string inOut = rdr["IN_OUT"].ToString();
                // Only the exact texts IN and OUT map to their own directions; any other value,
                // including an empty one, is treated as IN_OUT.
                if (inOut == "IN")
                {
                    param.Direction = OracleParameterDirection.IN;
                }
                else if (inOut == "OUT")
                {
                    param.Direction = OracleParameterDirection.OUT;
                }
                else
                {
                    param.Direction = OracleParameterDirection.IN_OUT;
                }
                param.ParameterName = rdr["ARGUMENT_NAME"].ToString();
                // POSITION is converted with Convert.ToInt16 on its text form, so an empty value
                // would raise a FormatException here.
                param.Position =Convert.ToInt16(rdr["POSITION"].ToString());
                paramList.Add(param);
            }
            rdr.Dispose();
            return paramList;
        }

        /// <summary>
        /// Joins the source rows in LINE order and then removes every "\n". Lines therefore run
        /// together without a separator: "BEGIN\n" followed by "  NULL;\n" becomes "BEGIN  NULL;".
        /// </summary>
        private string GetProcedureText(string name, string schema)
        {
            string text = "";
            string tableColumnsSql = @"select TEXT from ALL_SOURCE where NAME = :name and OWNER = :owner ORDER BY LINE";
            OracleCommand cmd = new OracleCommand(tableColumnsSql, _conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("name", name);
            cmd.Parameters.Add("owner", schema);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                text += rdr["TEXT"].ToString();
            }
            rdr.Dispose();
            text = text.Replace("\n", "");
            return text;
        }

        private List<ObjectName> GetProcedureNames()
        {
            List<ObjectName> procNames = new List<ObjectName>();
            // ALL_SOURCE holds one row per source line, so DISTINCT is what reduces the result to
            // one row per procedure.
            string tableNameSql = string.Format(@"select distinct NAME, OWNER from ALL_SOURCE where TYPE ='PROCEDURE' and OWNER NOT IN ({0})", GetInputForSqlIn(_SystemSchemas));
            OracleCommand cmd = new OracleCommand(tableNameSql, _conn);
            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                string schema = rdr["OWNER"].ToString();
                string procName = rdr["NAME"].ToString();

                // Names are built with the PROCEDURE type tag, which is the same value
                // GetOracleStoredProcedures later assigns to ObjectType.
                procNames.Add(new ObjectName(null, null,schema, procName, null, ObjectName.KnownObjectTypes.PROCEDURE.ToString()));
            }
            rdr.Dispose();
            return procNames;
        }
        #endregion

        #region Tables
        /// <summary>
        /// Get OracleTables
        /// </summary>
        /// <returns></returns>
        private List<OracleTable> GetOracleTables()
        {
            // Two passes again: shells from ALL_TABLES names, then per-table queries. Columns must
            // be filled before PrimaryKeys, because the key list is read from the column flags.
            List<ObjectName> tableNames = this.GetTableNames();
            List<OracleTable> tableList = new List<OracleTable>();
            foreach (ObjectName tableObjName in tableNames)
            {
                tableList.Add(new OracleTable(tableObjName.SchemaObject, tableObjName.Schema));
            }

            //Now we have a list of table names
            foreach (OracleTable oraTable in tableList)
            {
                oraTable.ObjectType = "TABLE";
                oraTable.Columns = this.GetTableColumns(oraTable.SchemaObject, oraTable.Schema);
                oraTable.Constraints = this.GetTableConstraints(oraTable.SchemaObject, oraTable.Schema);
                oraTable.Dependencies = this.GetTableDependencies(oraTable.SchemaObject, oraTable.Schema);
                // Relies on Columns assigned above; it issues no query of its own.
                oraTable.PrimaryKeys = this.GetTablePrimaryKeys(oraTable, oraTable.Schema);
                // Relies on Constraints assigned above, because the foreign-key names come from
                // the table's R constraints.
                oraTable.ForeignKeys = this.GetTableForeignKeys(oraTable, oraTable.Schema);
            }

            return tableList;
        }

        /// <summary>
        /// Get Oracle Table Names
        /// </summary>
        /// <returns></returns>
        private List<ObjectName> GetTableNames()
        {
            List<ObjectName> tableNames = new List<ObjectName>();
            string tableNameSql = string.Format(@"select TABLE_NAME, OWNER from ALL_TABLES WHERE OWNER NOT IN ({0})", 
                 GetInputForSqlIn(_SystemSchemas));
            OracleCommand cmd = new OracleCommand(tableNameSql, _conn);
            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                string tableName = rdr["TABLE_NAME"].ToString();
                string schema = rdr["OWNER"].ToString();
                tableNames.Add(new ObjectName(tableName, schema));
            }
            rdr.Dispose();
            return tableNames;
        }

        /// <summary>
        /// Wraps each name in single quotes and joins them with commas. For { "SYS", "XDB" } the
        /// result is 'SYS','XDB'. The trailing comma is removed only when something was appended,
        /// so an empty array yields an empty string.
        /// </summary>
        private string GetInputForSqlIn(string[] systemSchemas)
        {
            StringBuilder rslt = new StringBuilder();
            foreach (string input in systemSchemas)
            {
                rslt.AppendFormat("'{0}',", input);
            }
            if (rslt.Length > 0)
            {//remove ,
                rslt.Remove(rslt.Length - 1, 1);
            }
            return rslt.ToString();
        }

         /// <summary>
        /// getting table columns
        /// </summary>
        /// <returns></returns>
        private List<OracleColumn> GetTableColumns(string tableName, string schema)
        {
            List<OracleColumn> colList = new List<OracleColumn>();
            // Binds both table name and owner, so a table with the same name in another schema is
            // not mixed in; columns are read by name from the selected row.
            string tableColumnsSql = @"select * from all_tab_columns where table_name = :tableName and owner = :owner";
            OracleCommand cmd = new OracleCommand(tableColumnsSql, _conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("tableName", tableName);
            cmd.Parameters.Add("owner", schema);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                OracleColumn col = new OracleColumn();
                col.ColumnName = rdr["COLUMN_NAME"].ToString();
                string dataType = rdr["DATA_TYPE"].ToString();
                // Shortens parameterised timestamp types to the bare keyword. For example,
                // "TIMESTAMP(6) WITH TIME ZONE" has '(' at index 9, just after the nine letters of
                // TIMESTAMP, so it becomes "TIMESTAMP" and the time-zone part is dropped.
                if (dataType.IndexOf("TIMESTAMP") == 0 && dataType[9] == '(')
                {
                    dataType = "TIMESTAMP";
                }
                col.DataType = dataType;
                // Only the exact text "Y" counts as nullable.
                col.IsNullable = (rdr["NULLABLE"].ToString() == "Y" ? true : false);
                col.MaxLength = Convert.ToInt32(rdr["DATA_LENGTH"].ToString());
                col.ParentTable = tableName;
                // Both key flags come from the in-memory _ColumnConstraints cache rather than from
                // a query per column; P is the primary-key type and R the foreign-key type.
                col.IsPrimaryKey = this.CheckConstraint(col.ColumnName, tableName, ConstraintType.P.ToString(), schema);
                col.IsForeignKey = this.CheckConstraint(col.ColumnName, tableName, ConstraintType.R.ToString(), schema);
                // A non-empty DATA_TYPE_OWNER marks a user-defined type. In that case the type
                // name moves to OracleUserDefinedName, and DataType is replaced by the TYPECODE
                // found in ALL_TYPES for that name in the column's schema. DataType becomes null
                // when no such type row is found.
                col.IsOracleUserDefined = (rdr["DATA_TYPE_OWNER"].ToString() != "" ? true : false);
                if (col.IsOracleUserDefined)
                {
                    col.OracleUserDefinedName = col.DataType;
                    col.DataType = checkUDTType(col.OracleUserDefinedName, schema);
                }
                col.TableSchema = schema;
                colList.Add(col);
            }
            rdr.Dispose();
            return colList;
        }

        /// <summary>
        /// Returns the TYPECODE of the named type in the given owner. ExecuteScalar yields null
        /// when no row matches and DBNull when the value is null; both cases return null.
        /// </summary>
        private string checkUDTType(string name, string schema)
        {
            string typeSql = @"select TYPECODE from ALL_TYPES where TYPE_NAME = :name and owner = :owner";
            OracleCommand typeCmd = new OracleCommand(typeSql, _conn);
            typeCmd.CommandType = CommandType.Text;
            typeCmd.Parameters.Add("name", name);
            typeCmd.Parameters.Add("owner", schema);
            object rslt = typeCmd.ExecuteScalar();

            if (rslt == null || rslt == DBNull.Value)
            {
                return null;
            }
            else
            {
                return rslt.ToString();
            }
        }

        /// <summary>
        /// checks to see if the column has the specificed constraint type
        /// </summary>
        /// <param name="columnName">column to check</param>
        /// <param name="tableName">table that contains the column</param>
        /// <param name="constrType">type of constraint</param>
        /// <returns></returns>
        private bool CheckConstraint(string columnName, string tableName, string constrType, string schema)
        {
            bool rslt;
            // Linear scan of the cached counts, matching column, table, constraint type and schema
            // without regard to case; it runs once per flag for every column loaded.
            ColumnConstraintInfo info = _ColumnConstraints.Find(delegate(ColumnConstraintInfo p)
            {
                return columnName.Equals(p.Column, StringComparison.OrdinalIgnoreCase) &&
                tableName.Equals(p.Table, StringComparison.OrdinalIgnoreCase) &&
                constrType.Equals(p.Constraint, StringComparison.OrdinalIgnoreCase) &&
                schema.Equals(p.Schema, StringComparison.OrdinalIgnoreCase);

            });

            if (info != null)
            {
                // Each cached entry comes from a GROUP BY count, which is at least 1, so any
                // matching entry makes the result true.
                rslt = info.Count > 0;
            }
            else
            {
                rslt = false;
            }

            return rslt;
        }

        /// <summary>
        /// Get column constraints
        /// </summary>
        /// <returns></returns>
        private List<ColumnConstraintInfo> GetColumnConstraints()
        {
            // Groups by owner, table, column and constraint type, giving one row per combination
            // with the number of constraints of that type on the column. For example, a column
            // used in two foreign keys yields one R row with count 2.
            string indexSql = string.Format(@"select count(*) ConstraintCount, ALL_CONSTRAINTS.table_name, column_name, constraint_type,  ALL_CONS_COLUMNS.owner from ALL_CONS_COLUMNS, ALL_CONSTRAINTS where ALL_CONS_COLUMNS.constraint_name = ALL_CONSTRAINTS.constraint_name and ALL_CONS_COLUMNS.owner NOT IN({0}) group by ALL_CONS_COLUMNS.owner,ALL_CONSTRAINTS.table_name, column_name, constraint_type", GetInputForSqlIn(_SystemSchemas));
            OracleCommand cmd = new OracleCommand(indexSql, _conn);
            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            List<ColumnConstraintInfo> rslt = new List<ColumnConstraintInfo>();
            while (rdr.Read())
            {
                ColumnConstraintInfo colCount = new ColumnConstraintInfo();
                colCount.Count = int.Parse(rdr["ConstraintCount"].ToString());
                colCount.Column = rdr["column_name"].ToString();
                colCount.Constraint = rdr["constraint_type"].ToString();
                colCount.Schema = rdr["owner"].ToString();
                colCount.Table = rdr["table_name"].ToString();
                rslt.Add(colCount);
            }
            rdr.Dispose();
            return rslt;
        }

        /// <summary>
        /// getting constraints for table
        /// </summary>
        /// <returns></returns>
        private List<OracleConstraint> GetTableConstraints(string tableName, string schema)
        {
            List<OracleConstraint> constrList = new List<OracleConstraint>();
            string constraintSql = @"select CONSTRAINT_TYPE, CONSTRAINT_NAME, SEARCH_CONDITION, STATUS from ALL_CONSTRAINTS where table_name = :tableName and owner = :owner";
            OracleCommand cmd = new OracleCommand(constraintSql, _conn);
            cmd.CommandType = CommandType.Text;
            // The table name is upper-cased before binding so that it matches the dictionary's
            // stored names, while ParentName below keeps the casing that was passed in.
            cmd.Parameters.Add("tableName", tableName.ToUpper());
            cmd.Parameters.Add("owner", schema);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                OracleConstraint constraint = new OracleConstraint();
                constraint.ParentName = tableName;
                constraint.ConstraintName = rdr["CONSTRAINT_NAME"].ToString();
                // Maps the dictionary's single-letter codes; any type other than P, R, C or U is
                // stored as None.
                switch (rdr["CONSTRAINT_TYPE"].ToString())
                {
                    case "P":
                        constraint.Type = ConstraintType.P;
                        break;
                    case "R":
                        constraint.Type = ConstraintType.R;
                        break;
                    case "C":
                        constraint.Type = ConstraintType.C;
                        break;
                    case "U":
                        constraint.Type = ConstraintType.U;
                        break;
                    default:
                        constraint.Type = ConstraintType.None;
                        break;
                }
                constraint.SearchCondition = rdr["SEARCH_CONDITION"].ToString();
                // Only the exact text ENABLED gives true; any other status gives false.
                constraint.Status = (rdr["STATUS"].ToString() == "ENABLED" ? true : false);
                constrList.Add(constraint);
            }
            rdr.Dispose();
            return constrList;
        }

        /// <summary>
        /// getting view dependencies
        /// </summary>
        /// <returns></returns>
        private List<OracleDependency> GetViewDependencies(string view, string schema)
        {
            List<OracleDependency> depList = new List<OracleDependency>();
            // Returns every object the view references, of any type, with each REFERENCED_TYPE
            // copied as it is; the view name is upper-cased before binding.
            string viewSql = @"select REFERENCED_NAME, REFERENCED_TYPE from ALL_DEPENDENCIES where NAME = :name and OWNER = :owner";
            OracleCommand cmd = new OracleCommand(viewSql, _conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("name", view.ToUpper());
            cmd.Parameters.Add("owner", schema);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                OracleDependency dep = new OracleDependency();
                dep.ParentName = view;
                dep.Name = rdr["REFERENCED_NAME"].ToString();
                dep.Dependency = DependencyType.References;
                dep.ObjectType = rdr["REFERENCED_TYPE"].ToString();

                depList.Add(dep);
            }
            rdr.Dispose();
            return depList;
        }

        private List<OracleDependency> GetTableDependencies(string tableName, string schema)
        {
            List<OracleDependency> depList = new List<OracleDependency>();
            // Uses the USER_ dictionary views, so only constraints visible as the current user's
            // are searched. Each FK constraint is joined to the constraint it references to get
            // that table. DISTINCT keeps one row per referenced table, even when several keys or
            // columns point at it.
            string tableSql = @"select distinct uc2.TABLE_NAME as REFERENCES_TABLE from USER_CONS_COLUMNS ucc, USER_CONSTRAINTS uc, USER_CONSTRAINTS uc2 where ucc.CONSTRAINT_NAME = uc.CONSTRAINT_NAME and uc.R_CONSTRAINT_NAME = uc2.CONSTRAINT_NAME and ucc.TABLE_NAME = :tableName AND uc.CONSTRAINT_TYPE = 'R' AND ucc.OWNER = :owner";
            OracleCommand cmd = new OracleCommand(tableSql, _conn);
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Add("tableName", tableName.ToUpper());
            cmd.Parameters.Add("owner", schema);
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                OracleDependency dep = new OracleDependency();
                dep.ParentName = tableName;
                dep.Name = rdr["REFERENCES_TABLE"].ToString();
                dep.Dependency = DependencyType.References;
                dep.ObjectType = "TABLE";

                depList.Add(dep);
            }
            rdr.Dispose();
            return depList;
        }

         /// <summary>
        /// Getting table primary keys
        /// </summary>
        /// <returns></returns>
        private List<string> GetTablePrimaryKeys(OracleTable oraTable, string schema)
        {
            
            // Collects the names of columns flagged IsPrimaryKey, in column order; the flags were
            // set from the constraint cache when the columns were loaded.
            List<string> pkList = new List<string>();
            foreach (OracleColumn col in oraTable.Columns)
            {
                if (col.IsPrimaryKey)
                {
                    pkList.Add(col.ColumnName);
                }
            }
            return pkList;
        }

        /// <summary>
        /// Same flag-based collection as for tables, applied to a view's columns.
        /// </summary>
        private List<string> GetViewPrimaryKeys(OracleView oraView)
        {
            List<string> pkList = new List<string>();
            foreach (OracleColumn col in oraView.Columns)
            {
                if (col.IsPrimaryKey)
                {
                    pkList.Add(col.ColumnName);
                }
            }
            return pkList;
        }        
        #endregion

        #region Foreign Keys
        /// <summary>
        /// Case-insensitive lookup by constraint name in the assembled list; List.Find returns null
        /// when no entry matches.
        /// </summary>
        private OracleForeignKey GetTableForeignKey(string fkName)
        {
            InputValidator.ArgumentNullOrEmptyCheck(fkName, "fkName");

            return _TableForeignKeys.Find(p => p.Name.Equals(fkName, StringComparison.OrdinalIgnoreCase));
        }

        
        /// <summary>
        /// Retrieves a list of foreign keys.
        /// </summary>
        /// <returns>A list of foreign keys</returns>
        private List<OracleForeignKey> GetTableForeignKeys()
        {

            List<ForeignKeyInfo> foreignKeys = new List<ForeignKeyInfo>();
            var systemSchemaInput = GetInputForSqlIn(_SystemSchemas);
            // The same quoted owner list fills all four placeholders of the template, one per
            // dictionary alias that is filtered.
            string sql = string.Format(SQL_TABLEFOREIGNKEY, systemSchemaInput, systemSchemaInput, systemSchemaInput, systemSchemaInput);
            // Replaces line breaks in the verbatim template with spaces so that the command is
            // sent as a single line.
            sql = sql.Replace(Environment.NewLine, " ").Trim();
            OracleCommand cmd = new OracleCommand(sql, _conn);

            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                // One ForeignKeyInfo is created per key column row; rows for the same constraint
                // are merged later by AggregateAndConvert.
                ForeignKeyInfo fk = new ForeignKeyInfo();
                fk.ReferencedKey = rdr["PK_CONSTRAINT_NAME"].ToString();
                fk.ReferencedTable = rdr["PK_TABLE_NAME"].ToString();
                fk.ReferencedTableSchema = rdr["PKSCHEMA"].ToString();
                fk.Name = rdr["FOREIGNKEYNAME"].ToString();
                fk.ForeignKeyColumnName = rdr["FK_COLUMN_NAME"].ToString();
                fk.PrimaryKeyColumnName = rdr["PK_COLUMN_NAME"].ToString();
                foreignKeys.Add(fk);  
            }
            rdr.Dispose();
            return AggregateAndConvert(foreignKeys);
        }

        /// <summary>
        /// Merges the per-column rows into one key per constraint. For each pair in the map, it
        /// finds the rows whose name equals the key exactly and whose referenced constraint equals
        /// the value without regard to case. The first row found becomes the result, and its
        /// Columns list is rebuilt with one entry per matching row. For example, FK_X with rows
        /// (A→ID1) and (B→ID2) becomes one key with two columns.
        /// </summary>
        private List<OracleForeignKey> AggregateAndConvert(List<ForeignKeyInfo> foreignKeys)
        {
            List<OracleForeignKey> rslt = new List<OracleForeignKey>();
            List<ForeignKeyInfo> tempFks;
            OracleForeignKey actualFkInfo;
            OracleForeignKeyColumn fkCol;
            foreach (KeyValuePair<string, string> pair in _ForeignKeyPrimaryKeyMap)
            {
                string fk = pair.Key;
                string pk = pair.Value;
                tempFks = foreignKeys.FindAll(p => pk.Equals(p.ReferencedKey, StringComparison.OrdinalIgnoreCase) &&
                    fk.Equals(p.Name));
                if (tempFks.Count > 0)
                {
                    actualFkInfo = tempFks[0];
                    // Columns is replaced, not appended to, on the row object that is returned;
                    // the other matching rows are only read for their column names.
                    actualFkInfo.Columns = new List<OracleForeignKeyColumn>();
                    foreach (ForeignKeyInfo info in tempFks)
                    {
                        fkCol = new OracleForeignKeyColumn();
                        fkCol.Name = info.ForeignKeyColumnName;
                        fkCol.ReferencedColumn = info.PrimaryKeyColumnName;
                        actualFkInfo.Columns.Add(fkCol);
                    }
                    rslt.Add(actualFkInfo);
                }
            }

            return rslt;
        }

        /// <summary>
        /// Constraint name to referenced constraint name. A constraint without a referenced owner
        /// has a null R_OWNER, and a null value fails NOT IN, so only referential constraints come
        /// back. Constraint names that repeat across schemas share one key, so the later row
        /// overwrites the earlier one.
        /// </summary>
        public Dictionary<string, string> GetForeignKeyToPrimaryKeyMap()
        {
            var systemSchemaInput = GetInputForSqlIn(_SystemSchemas);
            string sql = string.Format(
                @"select CONSTRAINT_NAME AS FKNAME, R_CONSTRAINT_NAME AS PKNAME from  ALL_CONSTRAINTS WHERE R_OWNER NOT IN ({0}) AND OWNER NOT IN ({1}) order by CONSTRAINT_NAME"
                , systemSchemaInput, systemSchemaInput);

            OracleCommand cmd = new OracleCommand(sql, _conn);

            cmd.CommandType = CommandType.Text;
            OracleDataReader rdr = cmd.ExecuteReader();
            Dictionary<string, string> rslt = new Dictionary<string, string>();
            while (rdr.Read())
            {
                rslt[rdr["FKNAME"].ToString()] = rdr["PKNAME"].ToString();                
            }
            rdr.Dispose();
            return rslt;
        }


        /// <summary>
        /// A foreign key plus the single column pair from one query row, so that aggregated rows
        /// can be returned directly as OracleForeignKey objects.
        /// </summary>
        public class ForeignKeyInfo : OracleForeignKey
        {
            private string _ForeignKeyColumnName;
            public string PrimaryKeyColumnName
            {
                get { return _PrimaryKeyColumnName; }
                set { _PrimaryKeyColumnName = value; }
            }

            private string _PrimaryKeyColumnName;
            public string ForeignKeyColumnName
            {
                get { return _ForeignKeyColumnName; }
                set { _ForeignKeyColumnName = value; }
            }
        }

        /// <summary>
        /// One grouped row from GetColumnConstraints: how many constraints of a given type cover
        /// one column of one table in one schema.
        /// </summary>
        public class ColumnConstraintInfo
        {
            private int _Count;
            private string _Schema;
            private string _Table;
            private string _Column;
            private string _Constraint;
            public int Count
            {
                get { return _Count; }
                set { _Count = value; }
            }
            public string Constraint
            {
                get { return _Constraint; }
                set { _Constraint = value; }
            }
            public string Column
            {
                get { return _Column; }
                set { _Column = value; }
            }
            public string Table
            {
                get { return _Table; }
                set { _Table = value; }
            }
            public string Schema
            {
                get { return _Schema; }
                set { _Schema = value; }
            }
        }
        /// <summary>
        /// Converts the table's R constraints into foreign keys by name lookup. The object returned
        /// by the lookup is the instance held in _TableForeignKeys, so setting Schema and Table
        /// here changes the cached entry itself.
        /// </summary>
        private List<OracleForeignKey> GetTableForeignKeys(OracleTable oraTable, string schema)
        {
            List<OracleForeignKey> fkList = new List<OracleForeignKey>();            
            List<string> fkColumns = oraTable.Constraints.FindAll(p => p.Type == ConstraintType.R).ConvertAll<string>(p => p.ConstraintName);
            OracleForeignKey fk;
            foreach(string col in fkColumns)
            {
                fk = this.GetTableForeignKey(col);
                fk.Schema = oraTable.Schema;
                fk.Table = oraTable.SchemaObject;
                fkList.Add(fk);
            }
            return fkList;

        }
        #endregion Foreign Keys

        #region Helper Methods
        /// <summary>
        /// Exact, case-sensitive comparison on both name and schema, unlike GetStoredProcedure,
        /// which ignores case.
        /// </summary>
        public bool ContainSP(string name, string schema)
        {
            bool rslt = false;
            foreach (OracleStoredProcedure search in _StoredProcedures)
            {
                if (search.SchemaObject == name && search.Schema == schema)
                {
                    rslt = true;
                    break;
                }
            }

            return rslt;
        }

        /// <summary>
        /// Case-insensitive match on name and schema; List.Find returns null when there is no
        /// match.
        /// </summary>
        public OracleStoredProcedure GetStoredProcedure(string name, string schema)
        {
            InputValidator.ArgumentNullOrEmptyCheck(name, "name");
            InputValidator.ArgumentNullOrEmptyCheck(schema, "schema");

            return _StoredProcedures.Find(p => name.Equals(p.SchemaObject, StringComparison.OrdinalIgnoreCase) &&
                schema.Equals(p.Schema, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Compares the name only, case-sensitively, and returns the first table with that name in
        /// any schema. When nothing matches, a new empty OracleTable is returned instead of null.
        /// </summary>
        public OracleTable GetTable(string name)
        {
            OracleTable foundTable = new OracleTable();
            foreach (OracleTable search in _Tables)
            {
                if (search.SchemaObject == name)
                {
                    foundTable = search;
                    break;
                }
            }
            return foundTable;
        }

        /// <summary>
        /// Opens the connection only when it is not already open, reads DataSource and
        /// DatabaseName, and closes it in finally only if this method opened it. The connection is
        /// left in the state it arrived in, even when reading the properties throws.
        /// </summary>
        private void ResolveDatabase(OracleConnection conn)
        {
            InputValidator.ArgumentNullCheck(conn, "conn");
            bool openState = false;

            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    openState = true;
                    conn.Open();
                }

                _Server = conn.DataSource;
                _DatabaseName = conn.DatabaseName;
            }
            finally
            {
                if (openState)
                {
                    conn.Close();
                }
            }
        }
        #endregion Helper Methods


        
    }
    
}
