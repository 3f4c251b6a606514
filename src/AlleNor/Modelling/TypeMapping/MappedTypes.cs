/*
 * Holds four type names as public strings, one for each naming scheme, all set together by the
 * constructor. Nothing here checks them or links them to each other.
 */
namespace AlleNor.Modelling.TypeMapping
{
    public class MappedTypes
    {
        public MappedTypes(string sqlDbTypeParameterType, string sqlClientType, string sqlServerDBType, string systemValueTypes)
        {
            this.SqlDbTypeParameterType = sqlDbTypeParameterType;
            this.SQLClientType = sqlClientType;
            this.SQLServerDBType = sqlServerDBType;
            this.SystemValueTypes = systemValueTypes;
        }

        public string SqlDbTypeParameterType;
        public string SQLClientType;
        public string SQLServerDBType;
        public string SystemValueTypes;
    }
}
