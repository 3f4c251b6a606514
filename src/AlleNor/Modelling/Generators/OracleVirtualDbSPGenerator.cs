/*
 * Ties the shared virtual stored-procedure generation of BaseVirtualDBStoredProcedures to
 * OracleServerDBTypes; all statement building stays in the base class, and this class supplies
 * only the type argument and the hooks.
 */
using System.Collections.Generic;

using AlleNor.DBMS;
using AlleNor.DBMS.Oracle;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Oracle version with no extra steps before or after each statement is named.
    /// </summary>
    public class OracleVirtualDbSPGenerator : BaseVirtualDBStoredProcedures<OracleServerDBTypes>
    {
        public OracleVirtualDbSPGenerator(List<DBStatementClassifications> statementTypes,
            EntityModel entityModel, Configuration config)
            : base(statementTypes, entityModel, config)
        {
        }

        /// <summary>
        /// Both hooks are empty, so each TableStatement passes through the base steps unchanged.
        /// </summary>
        protected override void PreProcess(TableStatement ts)
        {
        }

        protected override void PostProcess(TableStatement ts)
        {
        }
    }
}
