/*
 * Holds SQL Server data type names as string constants, one per type. Because they are const, each
 * value is compiled into the assemblies that use it, so changing one means rebuilding those
 * assemblies.
 */
namespace AlleNor.Modelling
{
    public static class SQLServerMetaType
    {
        public const string BINARY = "binary";
        /// <summary>
        /// Capitalised unlike BINARY. Default .NET string equality is case-sensitive, so "Bigint"
        /// and "bigint" are not equal unless the comparison ignores case.
        /// </summary>
        public const string BIGINT = "Bigint";
        public const string CHAR = "Char";
        public const string DATETIME = "datetime";
        public const string DECIMAL = "decimal";
        public const string FLOAT = "Float";
        public const string IMAGE = "image";
        public const string INT = "Int";
        public const string MONEY = "Money";
        public const string NCHAR = "nchar";
        public const string NTEXT = "Ntext";
        public const string NVARCHAR = "nvarchar";
        public const string NUMERIC = "Numeric";
        public const string REAL = "Real";
        public const string SMALLDATETIME = "smalldatetime";
        public const string SMALLINT = "smallint";
        public const string SMALLMONEY = "smallmoney";
        public const string SQL_VARIANT = "sql_variant";
        public const string TEXT = "text";
        /// <summary>
        /// In SQL Server, timestamp is a row version number, not a date or time.
        /// </summary>
        public const string TIMESTAMP = "timestamp";
        public const string TINYINT = "tinyint";
        public const string VARBINARY = "varbinary";
        public const string VARCHAR = "varchar";
        public const string UNIQUEIDENTIFIER = "uniqueidentifier";
        public const string BIT = "bit";
        /// <summary>
        /// sysname is the SQL Server built-in alias for nvarchar(128).
        /// </summary>
        public const string SYSNAME = "sysname";
        public const string XML = "Xml";

    }
}
