/*
 * Builds the list of output statements for the business-layer support files, each pairing a text
 * from BusinessLayerFiles with a file name, Config.VirtualLocation and a target path constant.
 * Execute always emits three core files under the durable path. When Config.IncludeBusinessContext
 * is true it adds eight more: six under the diagnostics path and two under the durable path. The
 * constructor passes only the configuration to the base, so Config is the only state Execute
 * reads.
 */
using System;
using System.Collections.Generic;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;


namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	/// <summary>
	/// Generates discrete files used by the BusinessLayer service.
	/// </summary>
	public class BusinessLayerFilesGenerator : RuntimeStatements
	{
		/// <summary>
		/// Property unused in current implementation.
		/// </summary>
		public override bool UseClassLibrary
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// The two leading base arguments are null, so this generator works only from the
		/// configuration that Execute later reads through Config.
		/// </summary>
		public BusinessLayerFilesGenerator(Configuration config)
			: base(null, null, config)
		{
		}


		#region IModelGenerator Members

		/// <summary>
		/// Returns KnownGenerators.BusinessLayer.
		/// </summary>
		public override KnownGenerators EngineName
		{
			get
			{
				return KnownGenerators.BusinessLayer;
			}
		}

		public override ApplicationLayers ApplicationLayer
		{
			get
			{
				return ApplicationLayers.Business;
			}
		}


		/// <summary>
		/// Returns an OutputStatement for each statement required to setup the BusinessLayer service components.
		/// </summary>
		public override List<OutputStatement> Execute()
		{
			// A capacity of 12 covers the eleven statements added when business context is
			// included; without it only three are added and the list never grows.
			List<OutputStatement> statementList = new List<OutputStatement>(12);

			// Each statement gives the same file name twice, followed by the virtual location and
			// the path constant. The three files added here do not depend on configuration.
			statementList.Add(new OutputStatement(BusinessLayerFiles.ApplicationManager_AlleNor_Business,
				"ApplicationManager.cs", "ApplicationManager.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(BusinessLayerFiles.DelegatesFile, "Delegates.cs",
				"Delegates.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

			statementList.Add(new OutputStatement(BusinessLayerFiles.IVersionMarker_AlleNor,
				"IVersionMarker.cs", "IVersionMarker.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));


			#region Define Diagnostics classes
			// With IncludeBusinessContext false, the returned list holds just the three entries
			// above: ApplicationManager, Delegates and IVersionMarker.
			if (Config.IncludeBusinessContext)
			{
				statementList.Add(new OutputStatement(BusinessLayerFiles.AppTrace_AlleNor_Business,
					"AppTrace.cs", "AppTrace.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.DataCategories_AlleNor_Business_Diagnostics,
					"DataCategories.cs", "DataCategories.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.ExecutionTraceManager_AlleNor_Business_Diagnostics,
					"ExecutionTraceManager.cs", "ExecutionTraceManager.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.InputValidator_AlleNor,
					"InputValidator.cs", "InputValidator.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.ObjectReader_AlleNor,
					"ObjectReader.cs", "ObjectReader.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.TraceExtensions_AlleNor_Business_Diagnostics,
					"TraceExtensions.cs", "TraceExtensions.cs", Config.VirtualLocation, TEXT_DURABLE_DIAGNOSTICS_PATH));

				// This entry and the next go to TEXT_DURABLE_PATH rather than the diagnostics
				// path, even though they are emitted only together with the diagnostics classes.
				statementList.Add(new OutputStatement(BusinessLayerFiles.BusinessServiceBase_AlleNor_Business,
							"BusinessServiceBase.cs", "BusinessServiceBase.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));

				statementList.Add(new OutputStatement(BusinessLayerFiles.ServiceExecutionContext_AlleNor_Business,
					"ServiceExecutionContext.cs", "ServiceExecutionContext.cs", Config.VirtualLocation, TEXT_DURABLE_PATH));
			}
			#endregion

			return statementList;
		}

		#endregion
	}
}
