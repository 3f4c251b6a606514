using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.DBMS.MetaData
{
    /// <summary>
    /// Represents a Parameter that conceptually or directly represents a type/column in a database.
    /// </summary>
    [Serializable]
    [XmlRoot("DBParameter")]
    public class DBParameter : DataColumn
    {
        public const string TEXT_ORIGINAL = "_Original";

        bool _UseGenericDataTypeForCodeDefinition;
        string _TargetFieldName;
        RangeRoles _RangeRole;
        string _ParameterName;
        bool _IsOutput;
        bool _IsValueCopy;
        InstanceClassifications _InstanceClassification;
        string _ParameterPrefix;
        bool _IsDbRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="DBParameter"/> class.
        /// </summary>
        public DBParameter()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DBParameter"/> class.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="maxlength">The maxlength.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="isOutput">if set to <c>true</c> [is output].</param>
        /// <param name="isIdentity">if set to <c>true</c> [is identity].</param>
        /// <param name="inPrimaryKey">if set to <c>true</c> [in primary key].</param>
        /// <param name="isForeignKey">if set to <c>true</c> [is foreign key].</param>
        /// <param name="isNullable">if set to <c>true</c> [is nullable].</param>
        /// <param name="aliasColumn">The alias column.</param>
        /// <param name="isComputed">if set to <c>true</c> [is computed].</param>
        /// <param name="description">The description.</param>
        /// <param name="isFullTextIndexed">if set to <c>true</c> [is full text indexed].</param>
        /// <param name="simpleSearchability">The simple searchability.</param>
        /// <param name="tableSchema">The table schema.</param>
        /// <param name="parentTable">The parent table.</param>
        /// <param name="udtInfo">The UDT info.</param>
        /// <param name="precision">The precision for numeric fields.</param>
        /// <param name="scale">The scale for numeric fields.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <param name="isVersionMarker">if set to <c>true</c> [is version marker].</param>
        public DBParameter(string dataSourceName, string dataType, int maxlength, 
            string parameterName, bool isOutput, bool isIdentity, bool inPrimaryKey, bool isForeignKey, bool isNullable,
            string aliasColumn, bool isComputed, string description, bool isFullTextIndexed, SimpleSearchabilityTypes simpleSearchability,
            string tableSchema, string parentTable, DBUserDefinedType udtInfo, string precision, string scale, string parameterPrefix, bool isVersionMarker)
            : base(dataSourceName, dataType, maxlength, isNullable, isIdentity, inPrimaryKey, isForeignKey, aliasColumn, isComputed,
            isFullTextIndexed, simpleSearchability, tableSchema, parentTable, udtInfo, precision, scale, isVersionMarker)
        {
            _ParameterPrefix = parameterPrefix;
            _ParameterName = parameterName;
            _IsOutput = isOutput;
            // Every parameter made by this constructor is classified as Model; the copy
            // constructor then overwrites this with the source's value.
            _InstanceClassification = InstanceClassifications.Model;
            // Description is set after the base constructor because the base call does not take
            // it.
            base.Description = description;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DBParameter"/> class.
        /// </summary>
        /// <param name="column">The column from which to copy.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <remarks>
        /// <![CDATA[The parameter name is set to the data column alias first.
        /// The parameter does not have a parameter direction, because there is no 
        /// unique default parameter direction given the different common SQL platforms.
        /// ]]>
        /// </remarks>
        public DBParameter(DataColumn column, string parameterPrefix)
            : this(column.DataSourceName, column.DataType, column.MaxLength, ConvertColumnNameToParameterName(column.Alias, parameterPrefix), false,
                   column.IsIdentity, column.InPrimaryKey, column.IsForeignKey, column.IsNullable, column.Alias, column.IsComputed, column.Description,
                   column.IsFullTextIndexed, column.SimpleSearchability, column.TableSchema, column.ParentTable, column.DBUserDefinedTypeInfo,
                   column.Precision, column.Scale, parameterPrefix, column.IsVersionMarker)
        {
            // The base constructor does not carry the instead-of values, so they are copied here.
            // The parameter starts as input because the output flag is passed as false.
            this.InsteadOfInsert = column.InsteadOfInsert;
            this.InsteadOfSelect = column.InsteadOfSelect;
            this.InsteadOfUpdate = column.InsteadOfUpdate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DBParameter" /> class.
        /// </summary>
        /// <param name="param">The param.</param>
        /// <remarks>
        /// Clone the instance.
        /// </remarks>
        public DBParameter(DBParameter param)
            : this(param.DataSourceName, param.DataType, param.MaxLength, param.ParameterName, param.IsOutput,
                   param.IsIdentity, param.InPrimaryKey, param.IsForeignKey, param.IsNullable, param.Alias, param.IsComputed, param.Description,
                   param.IsFullTextIndexed, param.SimpleSearchability, param.TableSchema, param.ParentTable, param.DBUserDefinedTypeInfo,
                   param.Precision, param.Scale, param.ParameterPrefix, param.IsVersionMarker)
        {
            // These members are not constructor arguments and would otherwise be lost from the
            // clone.
            this.InstanceClassification = param.InstanceClassification;
            this.TargetFieldName = param.TargetFieldName;
            this.RangeRole = param.RangeRole;
            this.UseGenericDataTypeForCodeDefinition = param.UseGenericDataTypeForCodeDefinition;
            this.IsValueCopy = param.IsValueCopy;
            this.IsDbRef = param.IsDbRef;
            this.InsteadOfInsert = param.InsteadOfInsert;
            this.InsteadOfSelect = param.InsteadOfSelect;
            this.InsteadOfUpdate = param.InsteadOfUpdate;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use generic data type for code definition.
        /// </summary>
        /// <value><c>
        /// 	<c>true</c> if [use generic data type for code definition]; otherwise, <c>false</c></c>.
        /// </value>
        /// <remarks>
        /// affects how the target data type would be declared instead of its actual db-specific type name.
        /// </remarks>
        [XmlAttribute("UGDT")]
        public bool UseGenericDataTypeForCodeDefinition
        {
            get { return _UseGenericDataTypeForCodeDefinition; }
            set { _UseGenericDataTypeForCodeDefinition = value; }
        }

        /// <summary>
        /// true if this parameter type is a reference to some model (a DBReference).
        /// </summary>
        [XmlAttribute("IsDbRef")]
        public bool IsDbRef
        {
            get { return _IsDbRef; }
            set { _IsDbRef = value; }
        }

        /// <summary>
        /// Gets or sets the parameter prefix that is prepended to every parameter of a module.
        /// </summary>
        /// <value>The parameter prefix.</value>
        /// <remarks>
        ///<![CDATA[
        /// This property is not serialized but is required to aid the full expansion of parameters where name conflicts exist, i.e if
        /// the modelled parameter name ("ParameterName" property") is
        /// @AreaTitle, and the target table contains a column named "AreaTitle", then there will be a name-conflict in the 
        /// body of the procedure/statement.  In this example, the user should choose a a productive strategy like, 
        ///         setting ParameterName back to the original db column name, AreaTitle
        ///         providing a parameter prefix, @EV_4_,
        ///         setting the target column name to @EV_4_AreaTitle (see GetQuotedDataSourceName())
        /// ]]>
        /// </remarks>
        [XmlAttribute("ParameterPrefix")]
        public string ParameterPrefix
        {
            get { return _ParameterPrefix; }
            set { _ParameterPrefix = value; }
        }

        /// <summary>
        /// Gets or sets the name of the target field.
        /// </summary>
        /// <remarks>
        /// The typical case of usage is for setting update list parameters.
        /// </remarks>
        /// <value>The name of the target field.</value>
        [XmlAttribute("TargetFieldName")]
        public string TargetFieldName
        {
            get { return _TargetFieldName; }
            set { _TargetFieldName = value; }
        }

        /// <summary>
        /// Gets or sets the range role of this parameter within a set of Range Parameters.
        /// </summary>
        /// <value>The range role.</value>
        /// <remarks>
        /// Range parameters are used in RDMS statements like "between @a and @b".
        /// </remarks>
        [XmlAttribute("RangeRole")]
        public RangeRoles RangeRole
        {
            get { return _RangeRole; }
            set { _RangeRole = value; }
        }

        /// <summary>
        /// Gets or sets the name of the underlying parameter to be supplied be the application before a query.
        /// </summary>
        [XmlAttribute("ParameterName")]
        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is output.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is output; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// "Output" has meaning in the realm of statelesss database services like Stored Procedures
        /// where output parameters are declared. The boolean here is a matter of code generation for RDMS-SPECIFIC implemeters.
        /// In the case of some databases like Microsoft SQL Server, the use of the 'OUTPUT' modifier is not allowed on statement parameters
        /// that are to be used in a query predicate (i.e where clause specifiers).
        /// </remarks>
        [XmlAttribute("IsOutput")]
        public bool IsOutput
        {
            get { return _IsOutput; }
            set { _IsOutput = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a value copy of another.
        /// </summary>
        /// <value><c>true</c> if this instance is a value copy; otherwise, <c>false</c>.</value>
        [XmlAttribute("IsValueCopy")]
        public bool IsValueCopy
        {
            get { return _IsValueCopy; }
            set { _IsValueCopy = value; }
        }

        /// <summary>
        /// Gets or sets the instance classification.
        /// </summary>
        /// <value>The instance classification.</value>
        [XmlAttribute("InstanceClassification")]
        public InstanceClassifications InstanceClassification
        {
            get { return _InstanceClassification; }
            set { _InstanceClassification = value; }
        }

        /// <summary>
        /// Gets the expression to use when making a reference to this parameter in an evaluation.
        /// </summary>
        /// <param name="statementClassification">The statement classification.</param>
        /// <returns></returns>
        /// <remarks>
        /// This is one of the standard extension points that allow instead-of semantics for implementers to provide/declare
        /// instance-of values that differ from the default. This mostly is useful for DML data substitution, say in the case of 
        /// an insert statement where an Id value would be expected to be replaced by a @new identity value in an Audited scenario.
        /// </remarks>
        public string GetValueExpression(DBStatementClassifications statementClassification)
        {          
            string value = GetInsteadOfValue(statementClassification);

            // Null means no instead-of value is defined for this statement kind; an empty string
            // counts as a value and is returned as is.
            if (value == null)
            {
                return ParameterName;
            }
            return value;
        }

        /// <summary>
        /// transforms a parameter name (ie., @ColumnName) into a data source database(sql server, oracle etc.,) name (ie., ColumnName)
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <returns></returns>
        /// <remarks>
        /// typically used in mapping (For Query Parameter collections) or the Parameters to the Database Objects against which they are meant to be applied
        /// </remarks>
        public static string ConvertToColumnName(string parameterName, string parameterPrefix)
        {
            //if the parameter prefix is present, strip it out
            if (parameterName.StartsWith(parameterPrefix, StringComparison.Ordinal))
            {
                // The prefix is removed only once and only as a leading match, so prefix @ turns
                // @Name into Name. A null parameterName or parameterPrefix throws.
                parameterName = parameterName.Substring(parameterPrefix.Length);
            }
            return parameterName;
        }

        /// <summary>
        /// Values the copy name.
        /// </summary>
        /// <returns></returns>
        public string ValueCopyName()
        {
            string valuecopyname = _ParameterName;

            // Unlike ConvertToColumnName, this uses a culture-sensitive StartsWith and allows a
            // null prefix, returning the name unchanged in that case.
            if (_ParameterPrefix != null && _ParameterName.StartsWith(_ParameterPrefix))
            {
                valuecopyname = _ParameterName.Remove(0, _ParameterPrefix.Length);
            }
            return valuecopyname;
        }

        /// <summary>
        /// Gets the DB parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="col">The col.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <returns></returns>
        /// <remarks>
        ///  Utility to copy a column
        /// </remarks>
        public static DBParameter GetDBParameter<T>(T col, string parameterPrefix) where T : DataColumn
        {
            return new DBParameter(col, parameterPrefix);
        }

        /// <summary>
        /// Gets the list of DB parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cols">The cols.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <returns></returns>
        /// <remarks>
        ///  Utility to copy a list of columns
        /// </remarks>
        public static List<DBParameter> GetDBParameter<T>(List<T> cols, string parameterPrefix) where T : DataColumn
        {
            // Returns null, not an empty list, when cols is null.
            List<DBParameter> list = null;
            
            if (cols != null)
            {
                list = new List<DBParameter>(cols.Count);
                foreach (var col in cols)
                {
                    var dc = (DataColumn)col;
                    list.Add(new DBParameter(dc, parameterPrefix));
                }
            }
            return list;
        }

        /// <summary>
        /// Takes a database-friendly column name and transforms it into a well-formed parameter name.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="parameterPrefix">The parameter prefix.</param>
        /// <returns></returns>
        /// <remarks>
        /// reverse of ConvertToColumnName
        /// </remarks>
        public static string ConvertColumnNameToParameterName(string columnName, string parameterPrefix)
        {
            // string.Concat treats a null as empty, so a null prefix gives the column name
            // unchanged; prefix @ and column Id give @Id.
            return string.Concat(parameterPrefix, columnName);
        }

        /// <summary>
        /// Duplicates the database parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public static List<DBParameter> CopyDbParameters(List<DBParameter> parameters)
        {
            List<DBParameter> list;

            // A null input returns null; each item is deep-copied through the copy constructor.
            if (parameters == null)
            {
                list = null;
            }
            else
            {
                list = new List<DBParameter>(parameters.Count);

                foreach (var param in parameters)
                {
                    list.Add(new DBParameter(param));
                }
            }

            return list;
        }

        /// <summary>
        /// Creates a value copy of this parameter.
        /// </summary>
        /// <returns></returns>
        public DBParameter CreateValueCopy()
        {
            // The value copy inherits every copied field from this parameter and differs only by
            // the suffixed name and IsValueCopy being true.
            return new DBParameter(this) { ParameterName = this.ParameterName + TEXT_ORIGINAL, IsValueCopy = true};
        }
    }
}
