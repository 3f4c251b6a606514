using System;

using AlleNor.Modelling;

namespace AlleNor.DBMS.SqlServer
{
	#region Shared Contants

	/// <summary>
	/// Represents the Design time and Run Time Data type mapping for Sql Server
	/// </summary>
	public sealed class SQLServerDBTypes : StringArrayConstant	
    {
		#region values array
        /// <summary>
        /// Each entry pairs by index with the entry at the same position in SQLClientTypes.Values,
        /// so both arrays must keep the same length and order. Inserting or removing a name here
        /// without doing the same there shifts every later mapping.
        /// </summary>
        public static readonly string[] Values = 
        {
			"binary",
			"Bigint",
			"char",
			"datetime",
			"decimal",
			"float",
			"image",
			"int",
			"money",
			"nchar",
			"ntext",
			"nvarchar",
			"numeric",
			"real",
			"smalldatetime",
			"smallint",
			"smallmoney",
			"sql_variant",
			"text",
			"timestamp",
			"tinyint",
			"varbinary",
			"varchar",
			"uniqueidentifier",
			"bit",
			"sysname",
			"xml",
			"datetime2",
			"datetimeoffset",
			"time",
			"date",
			"geography",
			"geometry",
			"hierarchyid",
			"tablevaluedparameter",
			"3c9e245737324c649df253660f15a62c",
			"3c9e245737324c649df253660f15a62c",
			"3c9e245737324c649df253660f15a62c",
			"3c9e245737324c649df253660f15a62c",
			"3c9e245737324c649df253660f15a62c",
			"3c9e245737324c649df253660f15a62c"
		};
		#endregion

        #region Data related members
		/// <summary>
		/// Returns the shared static array itself, so a caller that writes into it changes the list
		/// for every instance.
		/// </summary>
		public override string[] GetValues()
        {
			return Values;
        }
		#endregion

		#region CTors
		/// <summary>
		/// The value is handed to the base constructor, which does any checking against GetValues.
		/// </summary>
		public SQLServerDBTypes(string value) : base(value) { /* do nothing here*/}
		
		public SQLServerDBTypes() {} // do nothing C Tor
		#endregion

	} // end class

    /// <summary>
    /// Represents the Design time and Run Time Data type mapping for SQL Client
    /// </summary>
    public sealed class SQLClientTypes : StringArrayConstant
    {
		#region values array
        /// <summary>
        /// The list of types
        /// </summary>
        public static readonly string[] Values = 
		{
			"SqlBinary",
			"SqlInt64",
			"SqlString",
			"SqlDateTime",
			"SqlDecimal",
			"SqlDouble",
			"SqlBinary",
			"SqlInt32",
			"SqlMoney",
			"SqlString",
			"SqlString",
			"SqlString",
			"SqlDecimal",
			"SqlSingle",
			"SqlDateTime",
			"SqlInt16",
			"SqlMoney",
			"Object",
			"SqlString",
			"SqlBinary",
			"SqlByte",
			"SqlBinary",
			"SqlString",
			"SqlGuid",
			"SqlBoolean",
			"SqlString",
			"SqlString",
			"SqlDateTime",
			"Object",
			"Object",
			"SqlDateTime",
			"SqlGeography",
			"SqlGeometry",
			"SqlHierarchyId",
			"Object",
			"Object",
			"Object",
			"Object",
			"Object",
			"Object",
			"Object"
		};
		#endregion

        #region Data related members
        /// <summary>
        /// Returns the shared static array itself; callers must not modify it.
        /// </summary>
        public override string[] GetValues()
        {
            return Values;
        }
        #endregion

		#region CTors
		/// <summary>
		/// Each client type name sits at the index of its server type in SQLServerDBTypes.Values.
		/// For example, index 7 pairs "int" with "SqlInt32".
		/// </summary>
		public SQLClientTypes(string value) : base(value) { /* do nothing here*/}

		public SQLClientTypes() { } // do nothing C Tor
        #endregion

    } // end class
	#endregion
} 
