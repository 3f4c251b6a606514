/*
 * Carries one type name from each of the four mapping tables for a single mapping reference:
 * SqlDbType parameter, SqlClient, SQL Server and system value type.
 */
namespace AlleNor.Modelling.TypeMapping
{
    public class MappedTypes
    {
        public string SqlDbTypeParameterType;
        public string SQLClientType;
        public string SQLServerDBType;
        public string SystemValueTypes;

        public MappedTypes(string sqlDbTypeParameterType, string sqlClientType, string sqlServerDBType, string systemValueTypes)
        {
            this.SqlDbTypeParameterType = sqlDbTypeParameterType;
            this.SQLClientType = sqlClientType;
            this.SQLServerDBType = sqlServerDBType;
            this.SystemValueTypes = systemValueTypes;

        }
    }
}
