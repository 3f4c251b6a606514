/*
 * Names kinds of command files for SQL scripts, compiler builds, copies, default pages, build
 * requests and web server loads; Unknown is zero.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum CommandFileTypes
	{
		Unknown,
		oSQLInsertProcedures,
		oSQLSelectProcedures,
		oSQLUpdateProcedures,
		oSQLDeleteProcedures,
		CSCBuildDataTier,
		CSCBuildBusinessTier,
		XCopyToBin,
		ExplorerDefaultPage,
		ASMXDefaultPage,
		WCFDefaultPage,
		cmdPreGenerationBuildRequests,
		cmdPostGenerationBuildRequests,
		WebServerLoadASPUI,
		WebServerLoadWCF,
		WebServerLoadASMX,
		CSCBuildWCFServiceLibrary,
		CSCBuildASPNETWebApp
	}
}
