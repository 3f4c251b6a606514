/*
 * Converts database type names between a common nomenclature and SQL Server, Oracle, SQL client
 * and system value types through static StringTypesMapper instances. Each conversion first looks
 * in a static dictionary keyed by the input name; on a miss it maps the name and stores the
 * result, so repeated names skip the mapper. Conversion to a system type goes through SQL Server:
 * the common type is mapped to its SQL Server type, which is then mapped to a system value type.
 * The caches live for the process and are never cleared here.
 */
using System.Collections.Generic;

using AlleNor;
using AlleNor.Modelling.TypeMapping;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS;
using AlleNor.DBMS.SqlServer;
using AlleNor.DBMS.Oracle;

namespace AlleNor.Modelling.TypeMapping
{
	public static class TypeMapper
	{
        public enum TypeNomenclatureTypes
        {
            Unknown,
            Common,
            SqlServer,
            Oracle,
            System
        }

        /// <summary>
        /// Mappers between two nomenclatures. MapType is called with a value of either side; for
        /// example, passing a SQLServerDBTypes value gives the common name.
        /// </summary>
        private static StringTypesMapper<SystemValueTypes, SQLServerDBTypes> _SQLServerDBTypes_SystemValueTypes = new StringTypesMapper<SystemValueTypes, SQLServerDBTypes>();

        private static StringTypesMapper<CommonDbTypeEnum, SQLServerDBTypes> _CommonDbTypes_SQLServerDBTypes = new StringTypesMapper<CommonDbTypeEnum, SQLServerDBTypes>();

        private static StringTypesMapper<CommonDbTypeEnum, SQLClientTypes> _CommonDbTypes_SQLClientTypes = new StringTypesMapper<CommonDbTypeEnum, SQLClientTypes>();

        private static StringTypesMapper<CommonDbTypeEnum, SystemValueTypes> _CommonDbTypes_SystemValueTypes = new StringTypesMapper<CommonDbTypeEnum, SystemValueTypes>();

        private static StringTypesMapper<SystemValueTypes, OracleServerDBTypes> _OracleServerDBTypes_SystemValueTypes = new StringTypesMapper<SystemValueTypes, OracleServerDBTypes>();

        private static StringTypesMapper<CommonDbTypeEnum, OracleServerDBTypes> _CommonDbTypes_OracleServerDBTypes = new StringTypesMapper<CommonDbTypeEnum, OracleServerDBTypes>();

        private static StringTypesMapper<CommonDbTypeEnum, OracleClientTypes> _CommonDbTypes_OracleClientTypes = new StringTypesMapper<CommonDbTypeEnum, OracleClientTypes>();

        /// <summary>
        /// Result caches keyed by input type name. _CommonDbTypeEnumObjects holds common-to-SQL
        /// Server results and is shared by CommonDBTypeToSQLServerDBType and
        /// CommonDBTypeToSystemType, so both see the same first mapping.
        /// </summary>
        private static Dictionary<string, string> _CommonDbTypeEnumObjects = new Dictionary<string, string>(50);
        private static Dictionary<string, string> _CommonDbTypeToOracleServerObjects = new Dictionary<string, string>(50);
        private static Dictionary<string, string> _CommonDbTypeToSQLClientObjects = new Dictionary<string, string>(50);
        private static Dictionary<string, string> _SQLServerDBTypesObjects = new Dictionary<string, string>(50);
        private static Dictionary<string, string> _OracleServerDBTypesObjects = new Dictionary<string, string>(50);

        // *****************************
        // * Internal Methods Follow *
        // *****************************

        internal static string CommonDBTypeToSQLServerDBType(string commonDbType)
        {
            string dbTypeToReturn;
            // A null name makes ContainsKey throw ArgumentNullException. A name not yet seen is
            // mapped once and cached, including a null result if the mapper returns one.
            if (_CommonDbTypeEnumObjects.ContainsKey(commonDbType))
            {
                dbTypeToReturn = _CommonDbTypeEnumObjects[commonDbType];
            }
            else
            {
                dbTypeToReturn = _CommonDbTypes_SQLServerDBTypes.MapType(new CommonDbTypeEnum(commonDbType));
                _CommonDbTypeEnumObjects.Add(commonDbType, dbTypeToReturn);
            }

            return dbTypeToReturn;
        }

        internal static string CommonDBTypeToOracleServerDBType(string commonDbType)
        {
            string dbTypeToReturn;
            if (_CommonDbTypeToOracleServerObjects.ContainsKey(commonDbType))
            {
                dbTypeToReturn = _CommonDbTypeToOracleServerObjects[commonDbType];
            }
            else
            {
                // Uses the same look-up-then-cache pattern as the SQL Server conversion, with its
                // own Oracle cache.
                dbTypeToReturn = _CommonDbTypes_OracleServerDBTypes.MapType(new CommonDbTypeEnum(commonDbType));
                _CommonDbTypeToOracleServerObjects.Add(commonDbType, dbTypeToReturn);
            }

            return dbTypeToReturn;
        }

        internal static string CommonDBTypeToSQLClientType(string commonDbType)
        {
            string dbTypeToReturn;
            if (_CommonDbTypeToSQLClientObjects.ContainsKey(commonDbType))
            {
                dbTypeToReturn = _CommonDbTypeToSQLClientObjects[commonDbType];
            }
            else
            {
                // SQL client results have their own cache, so they never mix with the SQL Server
                // names stored for the same key.
                dbTypeToReturn = _CommonDbTypes_SQLClientTypes.MapType(new CommonDbTypeEnum(commonDbType));
                _CommonDbTypeToSQLClientObjects.Add(commonDbType, dbTypeToReturn);
            }

            return dbTypeToReturn;
        }

        internal static string CommonDBTypeToSystemType(string commonDbType)
        {
            string sqlServerDBType;
            if (_CommonDbTypeEnumObjects.ContainsKey(commonDbType))
            {
                sqlServerDBType = _CommonDbTypeEnumObjects[commonDbType];
            }
            else
            {
                // The first step fills the shared common-to-SQL Server cache.
                sqlServerDBType = _CommonDbTypes_SQLServerDBTypes.MapType(new CommonDbTypeEnum(commonDbType));
                _CommonDbTypeEnumObjects.Add(commonDbType, sqlServerDBType);
            }

            // The second step, from SQL Server to system value type, runs the mapper on every call
            // and is not cached. For example, a common name first resolves to its SQL Server name,
            // which is then passed to the system mapper.
            return _SQLServerDBTypes_SystemValueTypes.MapType(new SQLServerDBTypes(sqlServerDBType));
        }

        internal static string SQLServerDBTypeToCommonDBType(string sqlServerDBType)
        {
            string commonDBType;
            if (_SQLServerDBTypesObjects.ContainsKey(sqlServerDBType))
            {
                commonDBType = _SQLServerDBTypesObjects[sqlServerDBType];
            }
            else
            {
                // Uses the common-to-SQL Server mapper in reverse, with its own cache keyed by the
                // SQL Server name.
                commonDBType = _CommonDbTypes_SQLServerDBTypes.MapType(new SQLServerDBTypes(sqlServerDBType));
                _SQLServerDBTypesObjects.Add(sqlServerDBType, commonDBType);
            }

            return commonDBType;
        }

        internal static string OracleServerDBTypeToCommonDBType(string sqlServerDBType)
        {
            string commonDBType;
            if (_OracleServerDBTypesObjects.ContainsKey(sqlServerDBType))
            {
                commonDBType = _OracleServerDBTypesObjects[sqlServerDBType];
            }
            else
            {
                // The argument holds an Oracle server type name here. It is mapped back through
                // the common-to-Oracle mapper and cached separately from the SQL Server reverse
                // results.
                commonDBType = _CommonDbTypes_OracleServerDBTypes.MapType(new OracleServerDBTypes(sqlServerDBType));
                _OracleServerDBTypesObjects.Add(sqlServerDBType, commonDBType);
            }

            return commonDBType;
        }
	}
}
