/*
 * Builds the list of output statements that emit a fixed set of web-service support files for the
 * WCF layer. The constructor stores a configuration and a web-application-project flag. Execute
 * uses that flag to pick one code folder and checks the two REST options in the configuration to
 * decide whether three extra files are added. Each statement pairs a WSFiles member with a file
 * name, the configured virtual location and the chosen folder, so eleven statements are returned
 * without REST and fourteen with it.
 */
using System.Collections.Generic;

using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	public class WSFilesGenerator : RuntimeStatements
	{
		#region Fields

		/// <summary>
		/// Set once in the constructor; it selects the output folder in Execute and is also the
		/// value UseClassLibrary returns.
		/// </summary>
		private bool _UseWebAppProject;

		#endregion

		#region Constructors

		/// <summary>
		/// Only the configuration reaches the base class with a value; the two leading base
		/// arguments are null, and Execute reads only Config and the flag.
		/// </summary>
		public WSFilesGenerator(Configuration config, bool useWebAppProject)
			: base(null, null, config)
		{
			_UseWebAppProject = useWebAppProject;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reports the web-application-project flag as its class-library setting.
		/// </summary>
		public override bool UseClassLibrary
		{
			get { return _UseWebAppProject; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Identifies this engine as the web-service files generator.
		/// </summary>
		public override KnownGenerators EngineName
		{
			get { return KnownGenerators.WSFilesGenerator; }
		}

		/// <summary>
		/// Every file from this generator belongs to the WCF layer, whichever folder the flag
		/// selects.
		/// </summary>
		public override ApplicationLayers ApplicationLayer
		{
			get { return ApplicationLayers.WCFLayer; }
		}

		/// <summary>
		/// Produces one output statement per web-service support file, all written to a single code
		/// folder.
		/// </summary>
		public override List<OutputStatement> Execute()
		{
			// The initial capacity of 10 is only a hint; up to 14 statements are added.
			List<OutputStatement> outStatements = new List<OutputStatement>(10);

			// Assigned in both branches below, so it is set before any statement is built.
			string outLocation;
			// A web application project places the files under the durable path; otherwise they go
			// under the web durable path.
			if(_UseWebAppProject)
			{
				outLocation = GetCodeFolder(new string[] { TEXT_DURABLE_PATH });
			}
			else
			{
				outLocation = GetCodeFolder(new string[] { TEXT_WEB_DURABLE_PATH });
			}

			// The file name is passed as both the second and third arguments; every statement
			// below repeats that pattern with the same virtual location and folder.
			outStatements.Add(new OutputStatement(WSFiles.ApplicationManager_AlleNor_WS, "ApplicationManager.cs",
				"ApplicationManager.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ExceptionUtil_AlleNor_WS, "ExceptionUtil.cs",
				"ExceptionUtil.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ObjectReader_AlleNor_WS, "ObjectReader.cs",
				"ObjectReader.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceAttribute_AlleNor_WS, "ServiceAttribute.cs",
				"ServiceAttribute.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceAttributes_AlleNor_WS, "ServiceAttributes.cs",
				"ServiceAttributes.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceMessage_AlleNor_WS, "ServiceMessage.cs",
				"ServiceMessage.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceMessageFault_AlleNor_WS, "ServiceMessageFault.cs",
				"ServiceMessageFault.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceMessageHeader_AlleNor_WS, "ServiceMessageHeader.cs",
				"ServiceMessageHeader.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceRequest_AlleNor_WS, "ServiceRequest.cs",
				"ServiceRequest.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.ServiceResponse_AlleNor_WS, "ServiceResponse.cs",
				"ServiceResponse.cs", Config.VirtualLocation, outLocation));

			outStatements.Add(new OutputStatement(WSFiles.QueryResult_AlleNor_WS, "QueryResult.cs",
				"QueryResult.cs", Config.VirtualLocation, outLocation));

			// The operation types, HTTP mapping and key-name provider files are emitted only when
			// either REST option is on.
			if(Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
			{
				// With GenerateWcfRest false and GenerateWcfRestCustomSerialization true, these
				// three are still added, giving fourteen statements.
				outStatements.Add(new OutputStatement(WSFiles.OperationTypes_AlleNor_WS, "OperationTypes.cs",
					"OperationTypes.cs", Config.VirtualLocation, outLocation));

				outStatements.Add(new OutputStatement(WSFiles.HttpServiceMapper_AlleNor_WS, "HttpServiceMapper.cs",
					"HttpServiceMapper.cs", Config.VirtualLocation, outLocation));

				outStatements.Add(new OutputStatement(WSFiles.IKeyNamesProvider_AlleNor_WS, "IKeyNamesProvider.cs",
					"IKeyNamesProvider.cs", Config.VirtualLocation, outLocation));
			}

			// Statements come back in insertion order, so ApplicationManager.cs is first and the
			// REST files, when present, are last.
			return outStatements;
		}

		#endregion
	}
}
