/*
 * Extends the base stored-procedure generator so that each generated procedure script is followed
 * by a batch separator and one GRANT EXECUTE statement for each configured database user. The
 * constructor takes the user list from the configuration. GetStatements then changes, in place,
 * the statements that the base class returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Data;
using AlleNor.DBMS;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    #region DBStoredProceduresWithPermissions
    public class DBStoredProceduresWithPermissions : SqlDBStoredProcedures
    {
        private const string TEXT_GRANT_EXECUTE = "GRANT EXECUTE ON ";
        private const string TEXT_TO = " TO ";
        private const string TEXT_GO = " GO ";
        private IList<string> _DBUsers;

        public DBStoredProceduresWithPermissions(Configuration config, DBStatementClassifications statementClass, string entityModelXML, EntityModel entityModel)
            :
            base(config, statementClass, entityModelXML, entityModel)
        {
            // A null user list is rejected at construction. An empty list is accepted and simply
            // produces no grants.
            if (config.StoredProcedureUsers == null)
            {
                throw new ArgumentException("config.StoredProcedureUsers is a null reference.");
            }

            _DBUsers = config.StoredProcedureUsers;
        }

        /// <summary>
        /// Get the stored procedures along with permissions.
        /// </summary>
        /// <returns></returns>
        public override List<TableStatement> GetStatements()
        {
            // 1. For each stored procedure statement, add permission statements for each database user
            List<TableStatement> sprocs = base.GetStatements();

            StringBuilder sb;

            // Text is appended to each statement's own builder, so the returned TableStatement
            // objects are the ones the base call produced, now extended. For a procedure P and
            // users A and B, the appended lines are GO, GRANT EXECUTE ON P TO A, GO, GRANT EXECUTE
            // ON P TO B, GO.
            foreach (TableStatement ts in sprocs)
            {
                sb = ts.Statement;                
                // The separator ends the procedure's batch before the first GRANT, because in
                // T-SQL a CREATE PROCEDURE must be the only statement in its batch.
                sb.Append(Environment.NewLine).Append(TEXT_GO);

                for (int i = 0; i < _DBUsers.Count; i++)
                {
                    sb.Append(Environment.NewLine).Append(TEXT_GRANT_EXECUTE).Append(ts.Name).Append(TEXT_TO).Append(_DBUsers[i])
                        .Append(Environment.NewLine).Append(TEXT_GO);
                }
            }

            return sprocs;
        }
    }
    #endregion
}
