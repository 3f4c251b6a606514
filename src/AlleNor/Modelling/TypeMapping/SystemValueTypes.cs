using System;

namespace AlleNor.Modelling.TypeMapping
{
    public sealed class SystemValueTypes : StringArrayConstant
    {
        /// <summary>
        /// Represents an array of string values that may be used to map a SqlDbType enumeration value to a string.
        /// </summary>
        public static readonly string[] Values = new string[]{  "Byte[]",
        "Int64",
        "String",
        "DateTime",
        "Decimal",
        "Double",
        "Byte[]",
        "Int32",
        "Decimal",
        "String",
        "String",
        "String",
        "Decimal",
        "Single",
        "DateTime",
        "Int16",
        "Decimal",
        "Object",
        "String",
        "Byte[]",
        "Byte",
        "Byte[]",
        "String",
        "Guid",
        "Boolean",
        "String",
        "String",
        // Rows 27-40 follow CommonDbTypeEnum: DateTime2, DateTimeOffset, Time, Date, geography,
        // geometry, hierarchyid, structured, then the Oracle timestamps, row ids and ref cursor.
        "DateTime",
        "DateTimeOffset",
        "TimeSpan",
        "DateTime",
        "Object",
        "Object",
        "Object",
        "Object",
        "DateTime",
        "DateTime",
        "DateTimeOffset",
        "String",
        "String",
        "Object"};

        public override string[] GetValues()
        {
            return Values;

        }

        public SystemValueTypes(string value) : base(value) { }

        public SystemValueTypes() { }
    }
}
