/*
 * Builds the output statements for the data-layer support files. Execute first adds a provider
 * base chosen by Config.DataStoreType, then seven fixed files, then eight files whose text is
 * looked up in DataLayerFiles by key through RESXSourcedGenerator. GetDbmsSpecificProvider maps
 * SQL Server and Oracle to their own texts. MySQL and PostgreSQL get a shared template with a
 * placeholder token replaced by the store name, and any other store type adds no provider. Every
 * statement is given Config.VirtualLocation and the durable path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;


namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	/// <summary>
	/// Generates discrete files used by the DataLayer service.
	/// </summary>
	public class DataLayerFilesGenerator : RuntimeStatements
	{
		/// <summary>
		/// Token searched for in the shared not-implemented provider template; each occurrence is
		/// replaced with the store name by ReplaceNotImplementedPlaceholder.
		/// </summary>
		private const string PLACEHOLDER_NOTIMPLEMENTED = "NI343199F4792C41f38D390B3BF64BF2B6";
		private const string EXTENSION_CODEFILE = ".cs";
		/// <summary>
		/// Resolves to "SpecificDataProviderBase.cs". Every store type uses this same output name,
		/// so only the resource text differs between stores.
		/// </summary>
		private const string FILENAME_SPECIFIC_DATAPROVIDER = "SpecificDataProviderBase" + EXTENSION_CODEFILE;

		/// <summary>
		/// Null goes to the first two base arguments; only the configuration drives this generator.
		/// </summary>
		public DataLayerFilesGenerator(Configuration config)
			: base(null, null, config)
		{
		}

		#region IModelGenerator Members

		/// <summary>
		/// Property unused in current implementation.
		/// </summary>
		public override bool UseClassLibrary
		{
			get { throw new NotImplementedException(); }
		}

		public override ApplicationLayers ApplicationLayer
		{
			get
			{
				return ApplicationLayers.Data;
			}
		}

		/// <summary>
		/// Returns KnownGenerators.DataLayer.
		/// </summary>
		public override KnownGenerators EngineName
		{
			get
			{
				return KnownGenerators.DataLayer;
			}
		}

		#endregion


		/// <summary>
		/// Returns an OutputStatement for each statement required to setup the DataLayer service components.
		/// </summary>
		public override List<OutputStatement> Execute()
		{
			List<OutputStatement> statementList =
				new List<OutputStatement>();

			// The provider is added first and is skipped entirely when the store type has no
			// provider text, so the seven fixed entries that follow may start at index 0 or 1.
			OutputStatement dbmsProvider = GetDbmsSpecificProvider();
			if (dbmsProvider != null)
			{
				statementList.Add(dbmsProvider);
			}
			
			statementList.Add(new OutputStatement(DataLayerFiles.MultiResultset_AlleNor_Data, "MultiResultset.cs",
				"MultiResultset.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.CommonDataProviderBase_AlleNor_Data, "CommonDataProviderBase.cs",
				"CommonDataProviderBase.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.ApplicationManager_AlleNor_Data, "ApplicationManager.cs", 
				"ApplicationManager.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.CommonDbType_AlleNor_Data, "CommonDbType.cs",
				"CommonDbType.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.VirtualStoredProcedures_AlleNor_Data, "VirtualStoredProcedures.cs",
				"VirtualStoredProcedures.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.DelegatesFile, "Delegates.cs",
				"Delegates.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(DataLayerFiles.TransactionBoundConnectionManager_AlleNor_Data, "TransactionBoundConnectionManager.cs",
				"TransactionBoundConnectionManager.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));


			// Each name is looked up in the DataLayerFiles resource manager, one call per key in
			// array order.
			string[] resKeys = new string[]{"CollectionSortInfo", "DbStatementModificationManager",
				"DbStatementModifierBase", "DbStatementResultSetInfo", "DbStatementResultSetInfoProvider",
				"DbStatementSortingModifier", "FieldSortInfo", "StatementModificationInfo" };

			AddKeyBasedStatements(statementList, resKeys);

			return statementList;
		}

		/// <summary>
		/// Because of params, callers may pass keys one by one or as an array; an empty array adds
		/// nothing.
		/// </summary>
		private void AddKeyBasedStatements(List<OutputStatement> statementList, params string[] resKeys)
		{
			foreach (string key in resKeys)
			{
				RESXSourcedGenerator.AddStringFromResource(statementList,
								DataLayerFiles.ResourceManager, key,
								TEXT_DURABLE_PATH, Config.VirtualLocation);
			}
		}

		private OutputStatement GetDbmsSpecificProvider()
		{
			OutputStatement output;
			string resourceString;

			switch (Config.DataStoreType)
			{
				case DataStoreTypes.DbmsSQLServer:
					resourceString = DataLayerFiles.SqlDataProviderBase_AlleNor_Data;
					break;
				case DataStoreTypes.DbmsOracle:
					resourceString = DataLayerFiles.OracleDataProviderBase_AlleNor_Data;
					break;
				case DataStoreTypes.DbmsMySQL:
					// MySql and PostgreSql both receive the shared not-implemented provider, naming
					// their store, still saved under the specific provider file name.
					resourceString = ReplaceNotImplementedPlaceholder(DataLayerFiles.NotImplementedDataProviderBase_AlleNor_Data, "MySQL");
					break;
				case DataStoreTypes.DbmsPostgreSQL:
					resourceString = ReplaceNotImplementedPlaceholder(DataLayerFiles.NotImplementedDataProviderBase_AlleNor_Data, "PostgreSQL");
					break;
				// Any other store type leaves resourceString null, which produces no provider
				// statement.
				default:
					resourceString = null;
					break;
			}

			// This also catches an empty resource text, so an empty resource yields no statement
			// rather than an empty file.
			if (String.IsNullOrEmpty(resourceString))
			{
				output = null;
			}
			else
			{
				// The same constant is used for both file name arguments, so each store's text
				// lands in the one specific provider file.
				output = new OutputStatement(resourceString, FILENAME_SPECIFIC_DATAPROVIDER,
					FILENAME_SPECIFIC_DATAPROVIDER, Config.VirtualLocation, TEXT_DURABLE_PATH);
			}
			return output;
		}

		private string ReplaceNotImplementedPlaceholder(string data, string dbmsName)
		{
			// StringBuilder.Replace substitutes every occurrence of the token; when the token is
			// absent the text comes back unchanged.
			return new StringBuilder(data)
				.Replace(PLACEHOLDER_NOTIMPLEMENTED, dbmsName).ToString();
		}
	}

}
