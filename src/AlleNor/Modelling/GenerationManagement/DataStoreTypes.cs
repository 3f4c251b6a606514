namespace AlleNor.Modelling.GenerationManagement
{
	/// <summary>
	/// Database engines sit beside non-database stores such as Interface and the entity-model
	/// servers; Unknown is the zero default.
	/// </summary>
	public enum DataStoreTypes
	{
		Unknown,
		DbmsOracle,
		DbmsSQLServer,
		DbmsMySQL,
		DbmsPostgreSQL,
		Interface,
		EntityModelProviderServer,
		EntityModelVirtualServer,
		// Stores that the statement generators name in their switches; none has a provider.
		DB2,
		SapDB,
		SQLite,
		Sybase,
		DBEngineJet,
		DBEngineACE
	}
}
