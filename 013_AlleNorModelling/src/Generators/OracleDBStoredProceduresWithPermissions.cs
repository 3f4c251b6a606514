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
		// ==================================================
		public OracleDBStoredProceduresWithPermissions(Configuration config, DBStatementClassifications statementClass, string entityModelXML, EntityModel entityModel) : base(config, statementClass, entityModelXML, entityModel) {
			// Keeps the configured stored-procedure users for this generator; the list is held as
			// given, not copied.
			_DBUsers = config.StoredProcedureUsers;
		}
		// ==================================================
		public override List<TableStatement> GetStatements() {
			// Statements come straight from the Oracle base generator, so the output matches it
			// unless entries are added between these lines.
			List<TableStatement> result = base.GetStatements();

			return result;
		}
		// ==================================================
	}
	// ********************************************
}
