/*
 * Extends the Oracle stored-procedure generator so that each generated statement gains GRANT
 * EXECUTE lines for the users listed in the configuration. The constructor keeps the configured
 * user list. ModifyTemplateParameters stores the package full name from the template parameters.
 * PostProcess then appends one grant per user, naming that stored package when the statement uses
 * a cursor and the statement's own name otherwise.
 */
namespace AlleNor.Modelling.Generators {
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    using System.Collections.Generic;

    using AlleNor.DBMS;
    using AlleNor.DBMS.MetaData;
    using AlleNor.Modelling.GenerationManagement;
    using AlleNor.Modelling.MetaData;

	// ********************************************
	public class OracleDBStoredProceduresWithPermissions : OracleDBStoredProcedures {
		// ==================================================
		private IList<string> _DBUsers;
		private string _PackageName;
		// ==================================================
		public OracleDBStoredProceduresWithPermissions(Configuration config, DBStatementClassifications statementClass, string entityModelXML, EntityModel entityModel) : base(config, statementClass, entityModelXML, entityModel) {
			// An empty user list means PostProcess appends no grants at all.
			_DBUsers = config.StoredProcedureUsers;
		}
		// ==================================================
		protected override void ModifyTemplateParameters(Dictionary<string, string> templateParameterValues) {
			// The dictionary indexer below throws KeyNotFoundException if the package placeholder
			// is missing after the base call.
			base.ModifyTemplateParameters(templateParameterValues);
			// A statement with a cursor is created inside this package, which its grant names.
			_PackageName = templateParameterValues[PLACEHOLDER_PK_FULLNAME];
		}
		// ==================================================
		protected override void PostProcess(TableStatement ts) {
			// Base post-processing runs first, so the grants land after whatever the base writes;
			// with users A and B and a non-cursor statement X this appends a newline plus "GRANT
			// EXECUTE ON X TO A;" and then the same for B.
			base.PostProcess(ts);
			// Each stored-procedure user may execute the procedure (or its package).
			foreach (string user in _DBUsers)
				ts.Statement.AppendLine().Append("GRANT EXECUTE ON ").Append(ts.UseCursor ? _PackageName : ts.Name.ToString()).Append(" TO ").Append(user).Append(';');
		}
		// ==================================================
		public override List<TableStatement> GetStatements() {
			// The base list is returned unchanged; grants were already added per statement by
			// PostProcess.
			List<TableStatement> result = base.GetStatements();

			return result;
		}
		// ==================================================
	}
	// ********************************************
}
