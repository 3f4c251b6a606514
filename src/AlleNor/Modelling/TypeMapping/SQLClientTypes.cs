using System;

namespace AlleNor.Modelling.TypeMapping
{
    /// <summary>
    /// Represents an array of string values that may be used to map a SqlDbType enumeration value to a string.
    /// </summary>
    public sealed class SQLClientTypes : StringArrayConstant
    {
        /// <summary>
        /// Position is meaningful: index i lines up with index i of the other type arrays (27
        /// entries). Removing a duplicate shifts every later row. readonly guards only the
        /// reference, and GetValues returns this same array.
        /// </summary>
        public static readonly string[] Values = new string[]{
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
        "SqlString"};

        public override string[] GetValues()
        {
            return Values;
        }

        public SQLClientTypes(string value) : base(value) { }
    }
}
