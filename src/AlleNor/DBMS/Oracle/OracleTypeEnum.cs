/*
 * StringArrayConstant subtype whose allowed values come from Values, which the base class obtains
 * by calling GetValues.
 */
using AlleNor.Modelling;
using SD = System.Diagnostics;

namespace AlleNor.DBMS.Oracle
{
	public sealed class OracleTypeEnum : StringArrayConstant
	{
		#region Private Fields

        /// <summary>
        /// The array has 40 entries. Every type name in it sits at the same index in
        /// OracleServerDBTypes.Values, which holds more names and adds "ref cursor" at index 40.
        /// readonly fixes the field but not its elements, and GetValues returns this same array.
        /// </summary>
        public static readonly string[] Values = new string[] {
            "raw", "3c9e245737324c649df253660f15a62c", "varchar2", "date", "number", "float",
            "3c9e245737324c649df253660f15a62c", "pls_integer", "3c9e245737324c649df253660f15a62c", "nchar",
            "3c9e245737324c649df253660f15a62c", "nvarchar2", "3c9e245737324c649df253660f15a62c",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "clob",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "blob", "char",
            "3c9e245737324c649df253660f15a62c", "boolean", "nclob", "xmltype",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "interval day to second",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c",
            "timestamp", "timestamp with local time zone", "timestamp with time zone", "urowid", "rowid"
        };

		public override string[] GetValues()
		{
			return OracleTypeEnum.Values;
		}
		#endregion

		#region Constructors

		public OracleTypeEnum(string value)
			: base(value)
		{

		}

		public OracleTypeEnum()
			: base()
		{
		}
		#endregion
	}
}
