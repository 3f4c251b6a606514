/*
 * Names the known generators and, from SqlEntityModelGenerator on, further names they use; None,
 * the first member, is the zero default.
 */
namespace AlleNor.Modelling
{
	/// <summary>
	/// Members take their numbers from their position, so inserting one before the end renumbers
	/// every later member.
	/// </summary>
	public enum KnownGenerators
	{
		None,
		ASPObjectDataSourceModelViewGenerator,
		ASPApplicationFilesGenerator,
		ASPContentPageGenerator,
		ASPSiteMapGenerator,
		ASMXGenerator,
		BusinessEntityClassGenerator,
		BusinessLayerFilesGenerator,
		BusinessServicesGenerator,
		CacheManagementFilesGenerator,
		CachingProviderFileGenerator,
		ChangeNotificationWatchGenerator,
		ClassInterfaceGenerator,
		DataEntityClassGenerator,
		DataProviderClassGenerator,
		DataLayerFilesGenerator,
		DBDeleteStatements,
		DBInsertStatements,
		DBSelectStatements,
		DBStoredProcedures,
		DBStoredProceduresWithPermissions,
		DBUpdateStatements,
		OracleDBDeleteStatements,
		OracleDBInsertStatements,
		OracleDBSelectStatements,
		OracleDBStoredProcedures,
		OracleDBStoredProceduresWithPermissions,
		OracleDBUpdateStatements,
		OracleEntityModelGenerator,
		/// <summary>
		/// SQLEntityModelGenerator and SqlEntityModelGenerator below differ only in letter case, so
		/// a case-insensitive name lookup cannot tell them apart.
		/// </summary>
		SQLEntityModelGenerator,
		SQLServerConfigurationStatementGenerator,
		SQLStatementGenerator,
		UIFilesGenerator,
		OracleVirtualDbSPGenerator,
		SqlSrvVirtualDbSPGenerator,
		WCFGenerator,
		WSFilesGenerator,
		// Names the generators use: their EngineName values and attribute groups.
		SqlEntityModelGenerator,
		OracleTableGroupsDesigner,
		Stored_Procedures,
		DBSelectAgent,
		ClassInterface,
		GenASMX,
		WCFPublicationEngine,
		ASPUI,
		ASPSiteMap,
		AspCodeBehind,
		AspNetUI40,
		CachingProvider,
		SpecificDataProviderEngine,
		BLL,
		EntityClassGenerator,
		DataLayer,
		BusinessLayer
	}
}
