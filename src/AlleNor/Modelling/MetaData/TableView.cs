/*
 * Wraps a table or view description with helpers that pick subsets of its columns (primary key,
 * identity, insertable, updateable) and build simple SELECT text. Column lookups go through
 * FindColumn, which matches DataSourceName exactly. PrimaryKey holds column names that are
 * resolved through FindColumn, so a key name without a matching column is dropped from results.
 * Query descriptors are parsed from the processing requests on first use and cached.
 * GetMatchingDescriptor depends on that cache being filled by GetQueryDescriptors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    using AlleNor;
    using AlleNor.DBMS;
    using AlleNor.Serialization;
    using AlleNor.DBMS.MetaData;
    using AlleNor.Modelling.Generators;

    /// <summary>
    /// Represents a database table or view.
    /// </summary>
    [Serializable]
    public class TableView : DataView<DBMS.MetaData.DataColumn>
    {
        /// <summary>
        /// Filled by GetQueryDescriptors. It stays null while no descriptor value exists, so each
        /// later call reads the processing requests again.
        /// </summary>
        private List<QueryDescriptor> _QueryDescriptors;
        private Dictionary<string, object> _PartialProcessingInfo;
        
        /// <summary>
        /// Indexed by the table name or database.table name to
        /// class name members etc to support UPDATE statements (after SELECT ready for update)
        /// </summary>
        [XmlIgnore]        
        internal Dictionary<string, object> PartialProcessingInfo
        {
            get { return _PartialProcessingInfo; }
            set { _PartialProcessingInfo = value; }
        }

        public TableView() { }

        public TableView(string name, string schema) : base(name, schema) { }

        /// <summary>
        /// Relationships, key, requests and search definitions are assigned by reference and so are
        /// shared with dv. Columns are added one by one into this instance's Columns.
        /// </summary>
        public TableView(DataView<DBMS.MetaData.DataColumn> dv)
            : this(dv.Name, dv.Schema)
        {
            base.ChildRelationships = dv.ChildRelationships;
            base.Description = dv.Description;
            base.EnableCaching = dv.EnableCaching;
            base.Id = dv.Id;
            base.IsPrimaryKeyUpdateable = dv.IsPrimaryKeyUpdateable;
            base.ParentEntityName = dv.ParentEntityName;
            base.ParentRelationships = dv.ParentRelationships;
            base.PrimaryKey = dv.PrimaryKey;
            base.ProcessingRequests = dv.ProcessingRequests;
            base.Type = dv.Type;
            base.Value = dv.Value;
            base.SearchDefinitions = dv.SearchDefinitions;
            if (dv.Columns != null)
            {
                foreach (DBMS.MetaData.DataColumn dc in dv.Columns)
                {
                    base.Columns.Add(dc);
                }
            }
        }

        public List<QueryDescriptor> GetQueryDescriptors()
        {
            if (_QueryDescriptors == null)
            {
                // When the value is null or empty, nothing is cached and the method returns null.
                string value = ProcessingRequest.GetValue(base.ProcessingRequests, ProcessingRequest.Types.QueryDescriptors);
                if (!string.IsNullOrEmpty(value))
                {
                    _QueryDescriptors = QueryDescriptor.DeserializeList(ProcessingRequest.GetValue(base.ProcessingRequests, ProcessingRequest.Types.QueryDescriptors));
                }
            }
            return _QueryDescriptors;
        }
        public enum BasicSelectTypes
        {
            None,
            ColumnList,
            AllColumns,
            PKFilteredColumnList,
            PKFilteredAllColumns
        }
        /// <summary>
        /// Builds a basic select statement for the table.  If specified as PKFilteredColumnList or PKFilteredAllColumns
        /// then appends a WHERE clause on the primary key columns.  If there are extensions etc they would need to be added after the fact.
        /// </summary>
        public StringBuilder GetSelectStatement(BasicSelectTypes basicSelectType, string parameterPrefix)
        {
            StringBuilder sb;
            switch (basicSelectType)
            {
                case BasicSelectTypes.ColumnList:
                case BasicSelectTypes.PKFilteredColumnList:
                    List<KeyValuePair<DBMS.MetaData.DataColumn, string>> columnsList;
                    sb = DBStatementGenerator.GetColumnList(DBStatementClassifications.Query, this, out columnsList);                                        
                    // Insert at index 0 puts SELECT in front of the column text that is already in
                    // the builder.
                    sb.Insert(0, "SELECT ").Append(" FROM ").Append(GetQueryExpressionName(DBStatementClassifications.Query));
                    if (basicSelectType == BasicSelectTypes.PKFilteredColumnList)
                    {
                        WritePrimaryKeyWhereClause(sb, parameterPrefix);
                    }
                    break;
                case BasicSelectTypes.AllColumns:
                case BasicSelectTypes.PKFilteredAllColumns:
                    sb = new StringBuilder(100);
                    sb.Append("SELECT * FROM ").Append(GetQueryExpressionName(DBStatementClassifications.Query));
                    if (basicSelectType == BasicSelectTypes.PKFilteredAllColumns)
                    {
                        WritePrimaryKeyWhereClause(sb, parameterPrefix);
                    }
                    break;
                default:                    
                    // None and any undefined enum value end up here.
                    throw new InvalidOperationException("specified TableView.BasicSelectTypes is unknown or None");
            }
            return sb;
        }

        /// <summary>
        /// Builds a basic select statement listing the columns of the table.
        /// </summary>
        public StringBuilder GetSelectStatement(string parameterPrefix)
        {
            // The unfiltered column list does not use the prefix, because no WHERE clause is
            // written.
            return GetSelectStatement(BasicSelectTypes.ColumnList, parameterPrefix);
        }

        /// <summary>
        /// Checks only the key columns that resolve to real columns, and returns false when there
        /// are none.
        /// </summary>
        public bool IsIdentityInPrimary()
        {
            bool isInclude = false;
            List<DBMS.MetaData.DataColumn> pkColumns = GetPrimaryKeyColumns();
            if (pkColumns.Count > 0)
            {
                foreach (DBMS.MetaData.DataColumn dataColumn in pkColumns)
                {
                    if (dataColumn.IsIdentity)
                    {
                        isInclude = true;
                        break;
                    }
                }
            }
            return isInclude;
        }

        /// <summary>
        /// The prefix is validated even when there is no primary key to write. With key columns A
        /// and B this appends " WHERE (A = pA AND B = pB)". Each left side is the key name, and
        /// each parameter is built from that column's Alias.
        /// </summary>
        private void WritePrimaryKeyWhereClause(StringBuilder sb2, string parameterPrefix)
        {
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(parameterPrefix, "parameterPrefix");
            if (base.PrimaryKey != null && base.PrimaryKey.Count > 0)
            {
                sb2.Append(" WHERE (");
                for (int i = 0; i < base.PrimaryKey.Count; i++)
                {
                    string pkCol = base.PrimaryKey[i];
                    DBMS.MetaData.DataColumn dc = this.FindColumn(pkCol);
                    sb2.Append(pkCol).Append(" = ").Append(DBParameter.ConvertColumnNameToParameterName(dc.Alias, parameterPrefix));
                    if (i < base.PrimaryKey.Count - 1)
                    {
                        sb2.Append(" AND ");                        
                    }
                }                
                sb2.Append(")");
            }
        }

        /// <summary>
        /// Returns the first column with an IsIdentity value of true.
        /// </summary>
        public DBMS.MetaData.DataColumn GetIdentityColumn()
        {
            DBMS.MetaData.DataColumn identityColumn = null;
            if (base.Columns != null)
            {
                foreach (DBMS.MetaData.DataColumn dataColumn in base.Columns)
                {
                    if (dataColumn.IsIdentity)
                    {
                        identityColumn = dataColumn;
                        break;
                    }
                }
            }
            return identityColumn;
        }

        /// <summary>
        /// Returns a list of columns that are not marked as identity columns
        /// </summary>
        public List<DBMS.MetaData.DataColumn> GetNonIdentityColumns()
        {
            List<DBMS.MetaData.DataColumn> nonIdentityColumns;
            DBMS.MetaData.DataColumn identityColumn = GetIdentityColumn();
            if (identityColumn == null)
            {
                nonIdentityColumns = this.Columns;
            }
            else
            {
                nonIdentityColumns = new List<DBMS.MetaData.DataColumn>(this.Columns.Count - 1);
                foreach (DBMS.MetaData.DataColumn dc in base.Columns)
                {
                    // The test is by reference, so only the single column returned by
                    // GetIdentityColumn is excluded. Any further identity columns stay in the
                    // list.
                    if (!ReferenceEquals(dc, identityColumn))
                    {
                        nonIdentityColumns.Add(dc);
                    }
                }
            }
            return nonIdentityColumns;
        }

        /// <summary>
        /// The result is never null. It is empty when Columns is null, and otherwise holds the
        /// DataSourceName values in column order.
        /// </summary>
        public List<string> GetColumnNames()
        {
            List<string> columnNames = null;
            if (base.Columns != null)
            {
                columnNames = new List<string>(base.Columns.Count);                
                foreach (DBMS.MetaData.DataColumn dataColumn in base.Columns)
                {
                    columnNames.Add(dataColumn.DataSourceName);
                }
            }
            if (columnNames == null)
            {
                columnNames = new List<string>();
            }
            return columnNames;
        }

        /// <summary>
        /// The match is ordinal and case-sensitive, and the result is null when no column matches.
        /// </summary>
        public DBMS.MetaData.DataColumn FindColumn(string ColumnName)
        {
            DBMS.MetaData.DataColumn foundColumn = null;
            foreach (DBMS.MetaData.DataColumn dc in base.Columns)
            {
                if (dc.DataSourceName.Equals(ColumnName, StringComparison.Ordinal))
                {
                    foundColumn = dc;
                    break;
                }
            }
            return foundColumn;
        }

        /// <summary>
        /// Names with no matching column are skipped, so the result can be shorter than the input.
        /// Results keep the input order.
        /// </summary>
        public List<DBMS.MetaData.DataColumn> FindColumns(List<string> ColumnNames)
        {
            List<DBMS.MetaData.DataColumn> foundColumns = new List<DBMS.MetaData.DataColumn>(ColumnNames.Count);
            DBMS.MetaData.DataColumn dataColumn;
            foreach (string columnName in ColumnNames)
            {
                dataColumn = FindColumn(columnName);
                if (dataColumn != null)
                {
                    foundColumns.Add(dataColumn);
                }
            }
            return foundColumns;
        }

        /// <summary>
        /// The flag is set when the column's name appears in PrimaryKey. Only columns with no match
        /// are kept.
        /// </summary>
        public List<DBMS.MetaData.DataColumn> GetNonPrimaryKeyColumns()
        {
            List<DBMS.MetaData.DataColumn> list = new List<DBMS.MetaData.DataColumn>(base.Columns.Count);
            bool isNonPK;
            foreach (DBMS.MetaData.DataColumn dc in base.Columns)
            {
                isNonPK = false;
                foreach (string pkCol in base.PrimaryKey)
                {
                    if (dc.DataSourceName == pkCol)
                    {
                        isNonPK = true;
                        break;
                    }
                }
                if (!isNonPK)
                {
                    list.Add(dc);
                }
            }
            return list;
        }

        /// <summary>
        /// Results follow the order of PrimaryKey. Key names without a matching column are left
        /// out.
        /// </summary>
        public List<DBMS.MetaData.DataColumn> GetPrimaryKeyColumns()
        {
            List<DBMS.MetaData.DataColumn> list = new List<DBMS.MetaData.DataColumn>(base.PrimaryKey.Count);
            DBMS.MetaData.DataColumn dataColumn;
            foreach (string pkCol in base.PrimaryKey)
            {
                dataColumn = FindColumn(pkCol);
                if (dataColumn != null)
                {
                    list.Add(dataColumn);
                }
            }
            return list;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null list. Otherwise it returns one DataSourceName
        /// per item, in order.
        /// </summary>
        public static List<string> GetColumnNames<T>(List<T> columns) where T : DBMS.MetaData.DataColumn
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            List<string> names = new List<string>(columns.Count);
            DBMS.MetaData.DataColumn column;
            foreach (T item in columns)
            {
                column = item;
                names.Add(column.DataSourceName);
            }
            return names;
        }

        /// <summary>
        /// Splits on '.' and takes the last part as the name and the one before it as the schema.
        /// For example, "dbo.Orders" gives Orders and dbo, "a.b.c" gives c and b, and "Orders"
        /// gives Orders with schema null because index -1 throws and is caught.
        /// </summary>
        public static string GetNameFromTwoPartName(string twoPartName, out string schema)
        {
            schema = null;
            string name;
            if (String.IsNullOrEmpty(twoPartName))
            {
                name = string.Empty;
            }
            else
            {
                string[] parts = twoPartName.Split('.');
                name = parts[parts.Length - 1];
                try
                {
                    schema = parts[parts.Length - 2];
                }
                catch { }
            }
            return name;
        }

        /// <summary>
        /// When the argument is false, primary key columns are excluded, and when it is true they
        /// may be included. Computed and identity columns are always excluded, as are columns whose
        /// UpdateDisabled is true.
        /// </summary>
        public List<DBMS.MetaData.DataColumn> GetUpdateableColumns(bool IsPrimaryKeyUpdateable)
        {
            List<DBMS.MetaData.DataColumn> list = new List<DBMS.MetaData.DataColumn>(base.Columns.Count);
            bool isPKUpdateable;            
            foreach (DBMS.MetaData.DataColumn dc in base.Columns)
            {                
                isPKUpdateable = false;
                if (!IsPrimaryKeyUpdateable)
                {
                    foreach (string pkCol in base.PrimaryKey)
                    {
                        if (dc.DataSourceName == pkCol)
                        {
                            isPKUpdateable = true;
                            break;
                        }
                    }
                }
                if (!isPKUpdateable && !dc.IsComputed && !dc.IsIdentity)
                {
                    // UpdateDisabled is a nullable flag, and a null value counts as "update
                    // allowed".
                    if (dc.UpdateDisabled == null || dc.UpdateDisabled == false)
                    {
                        list.Add(dc);
                    }
                }
            }            
            return list;
        }

        /// <summary>
        /// Keeps columns that are neither computed nor identity and whose InsertDisabled is null or
        /// false. Primary key columns are not excluded here.
        /// </summary>
        public List<DBMS.MetaData.DataColumn> GetInsertableColumns()
        {
            List<DBMS.MetaData.DataColumn> list = new List<DBMS.MetaData.DataColumn>(base.Columns.Count);            
            foreach (DBMS.MetaData.DataColumn dc in base.Columns)
            {
                if (!dc.IsComputed && !dc.IsIdentity)
                {
                    if (dc.InsertDisabled == null || dc.InsertDisabled == false)
                    {
                        list.Add(dc);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the column's Alias, or null when no column has exactly this DataSourceName.
        /// </summary>
        public string GetFieldName(string columnName)
        {
            string fieldName = null;
            DBMS.MetaData.DataColumn dc = this.FindColumn(columnName);
            if (dc != null)
            {
                fieldName = dc.Alias;
            }
            return fieldName;
        }

        /// <summary>
        /// Calls GetQueryDescriptors first so the cache is filled before it is read. It then
        /// returns the first descriptor whose name the relationship accepts, or null.
        /// </summary>
        internal QueryDescriptor GetMatchingDescriptor(DBRelationship rel)
        {
            QueryDescriptor retVal = null;
            if (GetQueryDescriptors() != null)
            {
                foreach (QueryDescriptor qd in _QueryDescriptors)
                {
                    if (rel.IsMatchingName(qd.Name))
                    {
                        retVal = qd;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
