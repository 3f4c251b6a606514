/*
 * SQL Server form of the virtual stored-procedure generator: it fixes the type mapping to
 * SQLServerDBTypes and passes all arguments to the base class. Its PreProcess and PostProcess
 * hooks do nothing, so statements keep exactly the names and bodies the base assigns.
 */
using System.Collections.Generic;

using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.Serialization;
using AlleNor.Text;
using AlleNor.Modelling.MetaData;
using AlleNor.Diagnostics;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class SqlSrvVirtualDbSPGenerator : BaseVirtualDBStoredProcedures<SQLServerDBTypes>
    {
        public SqlSrvVirtualDbSPGenerator(List<DBStatementClassifications> statementTypes,
            EntityModel entityModel, Configuration config)
            : base(statementTypes, entityModel, config)
        {
        }
      
        protected override void PreProcess(TableStatement ts)
        {
        }
        
        protected override void PostProcess(TableStatement ts)
        {
        }
    }
}
