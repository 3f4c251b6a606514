/*
 * Runs whole generation sessions end to end on sample data placed in a temporary exchange folder.
 * NewExchangeFolder reads a sample configuration, points its output, history and connection string
 * into a fresh temporary root, and writes it into the exchange folder. Each test then writes the
 * operations to run, opens a GenerationSession on that folder, and checks the results and the
 * files written. The tests cover a full run with compilation of its output, build steps,
 * properties kept on a service, the DbmsOracle store type, batches with an override, generator
 * attributes, progress events, stopping and publication history.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using Microsoft.CSharp;
using AlleNor.Collections;
using AlleNor.DBMS.Configuration;
using AlleNor.Modelling;
using AlleNor.MetaDataOperations;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators.Sessions;
using AlleNor.Modelling.InputManagement;
using AlleNor.Modelling.OutputManagement;
using AlleNor.Modelling.OutputManagement.Publication;
using AlleNor.XMove.ActivityService;
using FenveRel.Configuration.Services;
using Xunit;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, because GenerationManager.ActiveManager
	/// is static.
	/// </summary>
	[Collection("GenerationManager")]
	public class GenerationTests
	{
		private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

		/// <summary>A data-exchange folder made from the sample in Data/Generation, with its own output folder.</summary>
		private static ObjectReaderWriter NewExchangeFolder(out Configuration config, string sample = "Generation")
		{
			// Every call gets its own root, so tests never share output. The exchange folder holds
			// what the session reads.
			string root = Path.Combine(Path.GetTempPath(), "generation-" + Guid.NewGuid().ToString("N"));
			string exchange = Path.Combine(root, "exchange");
			Directory.CreateDirectory(exchange);
			// DynamicConstantsInfo always comes from the Generation sample, even when another
			// sample supplies the configuration.
			File.Copy(Path.Combine(Data, "Generation", "DynamicConstantsInfo"), Path.Combine(exchange, "DynamicConstantsInfo"));
			config = new ObjectReaderWriter(Path.Combine(Data, sample)).ReadConfiguration();
			// Output and history go under the root, and the connection string names the
			// Data/SqlServer folder, so no path points back into the sample.
			config.OutputFolder = Directory.CreateDirectory(Path.Combine(root, "output")).FullName;
			config.PublicationHistoryFolderPath = Path.Combine(root, "history");
			config.DBConnectionString = "Data Source=" + Path.Combine(Data, "SqlServer") + ";Initial Catalog=Shop;Integrated Security=True";
			ObjectReaderWriter readerWriter = new ObjectReaderWriter(exchange);
			// The session reads the configuration from the exchange folder, so tests that change
			// config afterwards write it again.
			readerWriter.WriteConfiguration(config);
			return readerWriter;
		}

		/// <summary>
		/// Gives the description and exception of each result that did not succeed, one per line,
		/// as the assertion message. It is empty when every result succeeded.
		/// </summary>
		private static string Failures(List<OperationResult> results)
		{
			return string.Join("\n", results.Where(r => r.Status != OperationResult.StatusType.Success).Select(r => r.Operation.Description + ": " + r.Exception));
		}

		/// <summary>Writes the known operations whose Action is listed as the folder's operations.</summary>
		private static void WriteKnownOperations(ObjectReaderWriter readerWriter, Configuration config, params string[] actions)
		{
			// Keeps the known operations whose Action is listed, in their known order.
			readerWriter.WriteDefaultGenerationOperations(GenerationSession.GetKnownOperations(true, config).FindAll(op => actions.Contains(op.Action)));
		}

		/// <summary>Output files of every layer that a run on the sample writes (the Shop database's Customer table is the entity Client).</summary>
		private static readonly string[] SampleOutputs =
		{
			"DataEntityClasses/Generated.VirtualStoredProcedures.resx",
			"DataEntityClasses/Generated/Client.cs", "DataEntityClasses/Generated/DataProvider.cs", "BusinessEntityClasses/Generated/Client.CodeGen.cs",
			"BusinessEntityClasses/Generated/BusinessService.CodeGen.cs", "BusinessEntityClasses/Generated/Durable/CachingProvider.cs",
			"ASMX/ServiceInterface.asmx", "WCF/Generated/ServiceInterface.cs", "AspNetUI/UngroupedForms/Client/Client.aspx", "AspNetUI/StartWebServer.cmd",
			"GeneratorOutput/DataEntityClassGeneratorMessages.Xml", "DataEntityClasses/MetaDataOutput.xml"
		};

		[Fact]
		public void A_run_on_the_SQL_Server_sample_writes_every_layer_and_backs_up_earlier_output()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			// as apps/Generator writes them for the sample's External storage: the in-database procedure steps left out
			readerWriter.WriteDefaultGenerationOperations(GenerationSession.GetKnownOperations(true, config, OperationCategoryTypes.DbStatementsPersistanceInDB.ToString()));
			// A file left over from an earlier run, which the session is expected to move into
			// __Backup/_backup.
			File.WriteAllText(Path.Combine(config.OutputFolder, "earlier.txt"), "earlier output");
			List<OperationResult> results;
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				Assert.True(session.Execute(true, out results), Failures(results));
			}
			Assert.Equal(55, results.Count);
			Assert.All(SampleOutputs, f => Assert.True(File.Exists(Path.Combine(config.OutputFolder, f)), f));
			Assert.True(File.Exists(Path.Combine(config.OutputFolder, "__Backup", "_backup", "earlier.txt")));
			// With the in-database steps excluded, StoredProcedures holds no files and BuildOutput
			// stays empty.
			Assert.False(Directory.EnumerateFiles(Path.Combine(config.OutputFolder, "StoredProcedures")).Any());
			Assert.Empty(Directory.GetFiles(Path.Combine(config.OutputFolder, "BuildOutput")));
			// The paged select for Client is kept as a resource entry named after its procedure.
			// Rows are numbered by Id in descending order and filtered by the two row-number
			// parameters.
			XElement paged = XDocument.Load(Path.Combine(config.OutputFolder, SampleOutputs[0])).Root.Elements("data").Single(d => (string)d.Attribute("name") == "[dbo].[usp_GetClient_All_Paged]");
			Assert.StartsWith("SELECT * FROM (SELECT [Customer].[Id], [Customer].[Name], [Customer].[Phone], ROW_NUMBER() OVER (ORDER BY [Customer].[Id] DESC)", paged.Value);
			Assert.Contains("WHERE row_number BETWEEN @StartingRowNumber AND @EndingRowNumber;", paged.Value);
			// DataEntityClasses compiles as its Run.cmd asks: every .cs below it, one library
			string data = Path.Combine(config.OutputFolder, "DataEntityClasses");
			// References the framework assemblies the data layer uses, with -lib pointing at a
			// Mono reference-assembly folder. Any error that is not a warning fails the test.
			CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", "System.Configuration.dll", "System.Transactions.dll" },
				Path.Combine(data, "Shop.Data.dll")) { CompilerOptions = "-lib:/usr/lib/mono/4.8-api" };
			CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, Directory.GetFiles(data, "*.cs", SearchOption.AllDirectories));
			Assert.Empty(compiled.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
		}

		[Fact]
		public void A_run_with_build_requests_builds_the_data_and_business_layers_through_the_command_interpreter()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config, "GenerationBuild");
			readerWriter.WriteDefaultGenerationOperations(GenerationSession.GetKnownOperations(true, config, OperationCategoryTypes.DbStatementsPersistanceInDB.ToString()));
			// cmd.exe: the stand-in, built beside the tests
			Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			List<OperationResult> results;
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				Assert.True(session.Execute(true, out results), Failures(results));
			}
			// Expects the data and business libraries, a copy of the business library in WCF/bin,
			// and a build log that names the resource file.
			Assert.True(File.Exists(Path.Combine(config.OutputFolder, "DataEntityClasses", "Shop.Data.dll")));
			Assert.True(File.Exists(Path.Combine(config.OutputFolder, "BusinessEntityClasses", "Shop.Business.dll")));
			Assert.True(File.Exists(Path.Combine(config.OutputFolder, "WCF", "bin", "Shop.Business.dll")));
			Assert.Contains("Generated.VirtualStoredProcedures.resx", File.ReadAllText(Path.Combine(config.OutputFolder, "BuildOutput", "CodeBuild.txt")));
		}

		[Fact]
		public void A_run_keeping_properties_on_the_server_reads_them_from_the_service()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			// Binding to port 0 lets the system pick a free port. The listener stops at once so
			// that the service host can take the port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/DbObjectsConfig/";
			listener.Stop();
			// Opens the service on that URL with its store under the temporary root. The finally
			// block closes it even if the run fails.
			ServiceHost host = DbObjectsConfig.Open(Path.Combine(Path.GetDirectoryName(config.OutputFolder), "service"), url);
			try
			{
				// what an earlier session saved on the service
				IPropertyManager earlier = (IPropertyManager)Activator.CreateInstance(Type.GetType(config.ConfigurationPersistanceCachedServerManager), null, url);
				earlier.SaveObjectProperty("SHOPSRV", "Shop", "dbo.Orders", "Oxy_EntityName", null, "Purchase", null);
				// With ServerOnly mode and this URL written back, the run is expected to take the
				// saved name, so Orders produces Purchase.cs.
				config.ConfigurationPersistanceMode = PersistanceModes.ServerOnly;
				config.ConfigurationPersistanceServerStore = url;
				readerWriter.WriteConfiguration(config);
				readerWriter.WriteDefaultGenerationOperations(GenerationSession.GetKnownOperations(true, config));
				List<OperationResult> results;
				using (GenerationSession session = new GenerationSession(readerWriter))
				{
					Assert.True(session.Execute(true, out results), Failures(results));
				}
				Assert.True(File.Exists(Path.Combine(config.OutputFolder, "DataEntityClasses", "Generated", "Purchase.cs")));
			}
			finally
			{
				host.Close();
			}
		}

		[Fact]
		public void A_run_with_DataStoreType_Oracle_reads_the_Oracle_stand_in()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			config.DataStoreType = DataStoreTypes.DbmsOracle;
			config.DBConnectionString = OracleSchemaTests.SetUpDictionary();
			readerWriter.WriteConfiguration(config);
			List<Operation> operations = GenerationSession.GetKnownOperations(true, config);
			Assert.Equal("AlleNor.DBMS.Oracle.DatabaseObjectsProvider, AlleNor.Modelling", operations[0].TypeInfo);
			readerWriter.WriteDefaultGenerationOperations(operations);
			List<OperationResult> results;
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				Assert.True(session.Execute(true, out results), Failures(results));
			}
			Assert.Equal(59, results.Count);
			// Procedure files for this store type have no brackets in their names and use
			// double-quoted identifiers.
			string getAll = File.ReadAllText(Path.Combine(config.OutputFolder, "StoredProcedures", "usp_GetDEPT_All.sql"));
			Assert.Contains("FROM \"APP\".\"DEPT\"", getAll);
			// the provider names the queries that return their rows through a cursor
			Assert.Contains("RefCursor OUT T_CURSOR", getAll);
			// Business classes are written into a subfolder per schema, here APP.
			Assert.True(File.Exists(Path.Combine(config.OutputFolder, "BusinessEntityClasses", "Generated", "APP", "EMP.CodeGen.cs")));
		}

		[Fact]
		public void A_batched_run_goes_batch_by_batch_and_an_override_replaces_a_well_known_operation()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			// The override points the provider at a catalog holding the Customer table only.
			string otherServer = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(config.OutputFolder), "server")).FullName;
			XDocument catalog = XDocument.Load(Path.Combine(Data, "SqlServer", "server.xml"));
			catalog.Descendants().Where(e => (string)e.Attribute("name") != "Customer" && (e.Name == "table" || e.Name == "view" || e.Name == "procedure")).Remove();
			catalog.Save(Path.Combine(otherServer, "server.xml"));
			// The override is the first known operation, the object provider, with only its
			// connection string parameter replaced.
			Operation providerOverride = GenerationSession.GetKnownOperations(true, config)[0];
			providerOverride.Params[0] = new Param(MetaType.TypeCodes.String, "Data Source=" + otherServer + ";Initial Catalog=Shop;Integrated Security=True", null);
			readerWriter.WriteDefaultGenerationOperationsOverride(new List<Operation> { providerOverride });
			BatchableOperations batched = new BatchableOperations();
			// Only the first nine known operations are batched. The first batch ends at the
			// operation with Id NAME_WKO_OP_END_DBOBJECTPROVIDER, and the rest run to the end, so
			// the nine split into 5 and 4 results.
			batched.AllOperations = GenerationSession.GetKnownOperations(true, config).Take(9).ToList();
			batched.Batches.Add(new OperationsBatchInfo(OperationsBatchInfo.DelimitationTypes.ById, GenerationSession.NAME_WKO_OP_END_DBOBJECTPROVIDER, 0));
			readerWriter.WriteDefaultBatchedGenerationOperations(batched);

			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				List<OperationResult> results;
				OperationsBatchInfo batch;
				// In the first batch, the first result carries the override's string parameter,
				// and no Query_Run.cmd is written yet.
				Assert.True(session.ExecuteNextOperationsBatch(true, out results, out batch));
				Assert.Equal(5, results.Count);
				Assert.Equal(MetaType.TypeCodes.String, results[0].Operation.Params[0].TypeCode);
				Assert.False(File.Exists(Path.Combine(config.OutputFolder, "StoredProcedures", "Query_Run.cmd")));
				Assert.True(session.ExecuteNextOperationsBatch(true, out results, out batch));
				Assert.Equal(4, results.Count);
				Assert.Equal(OperationsBatchInfo.DelimitationTypes.ToEnd, batch.DelimitationType);
				// A third call returns false once both batches have run.
				Assert.False(session.ExecuteNextOperationsBatch(true, out results, out batch));
			}
			string procedures = Path.Combine(config.OutputFolder, "StoredProcedures");
			// Only Customer's procedures exist, which shows that the override's reduced catalog
			// was read.
			Assert.True(File.Exists(Path.Combine(procedures, "[dbo].[usp_GetClient_PK].sql")));
			Assert.False(File.Exists(Path.Combine(procedures, "[dbo].[usp_GetOrders_PK].sql")));
		}

		[Fact]
		public void Settings_written_by_the_attribute_writer_are_read_by_the_next_session()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			WriteKnownOperations(readerWriter, config, "ElapsedMilliseconds");
			// Writes three attributes for EntityClassGenerator: a typed string array, a group
			// whose value is an already serialized array, and an empty group. After Save, the next
			// session returns both arrays, and for the third it returns the group itself.
			GeneratorAttributeWriter writer = new GeneratorAttributeWriter(readerWriter);
			writer.AddGeneratorAttribute(KnownGenerators.EntityClassGenerator, "BC_0_GEN_32", new[] { "Shop.EntityBase" });
			NamedGroup<AlleNor.Modelling.Attribute> untyped = new NamedGroup<AlleNor.Modelling.Attribute>("CM_0_GEN_32");
			untyped.Value = ObjectReaderWriter.SerializeObject(new[] { "Obsolete" }, typeof(string[]));
			writer.AddGeneratorAttributeGroup(KnownGenerators.EntityClassGenerator, untyped);
			writer.AddGeneratorAttributeGroup(KnownGenerators.EntityClassGenerator, new NamedGroup<AlleNor.Modelling.Attribute>("XX_0_GEN_32"));
			writer.Save();

			// Opening a session, with no operation executed, is expected to set ActiveManager.
			using (new GenerationSession(readerWriter))
			{
				GenerationManager manager = GenerationManager.ActiveManager;
				Assert.Equal(new[] { "Shop.EntityBase" }, manager.GetGeneratorAttribute("EntityClassGenerator", "BC_0_GEN_32"));
				Assert.Equal(new[] { "Obsolete" }, manager.GetGeneratorAttribute("EntityClassGenerator", "CM_0_GEN_32"));
				Assert.IsType<NamedGroup<AlleNor.Modelling.Attribute>>(manager.GetGeneratorAttribute("EntityClassGenerator", "XX_0_GEN_32"));
			}
		}

		[Fact]
		public void Progress_events_of_a_run_reach_a_subscriber_in_the_same_process()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			WriteKnownOperations(readerWriter, config, "ElapsedMilliseconds", "Build", "Conclude");
			List<string> received = new List<string>();
			// Expects one signal for each event that carries an OperationResult; any other event
			// is ignored.
			CountdownEvent pending = new CountdownEvent(3);
			using (EventConnector<GenerationOperationType> subscriber = new EventConnector<GenerationOperationType>())
			{
				subscriber.SubscribeToEvents((name, data) =>
				{
					OperationResult result = data.OfType<OperationResult>().FirstOrDefault();
					if (result != null)
					{
						// The handler may run on other threads, so the list is locked. Each entry
						// holds the event name, the action and the status.
						lock (received) { received.Add(name + " " + result.Operation.Action + " " + result.Status); }
						pending.Signal();
					}
				});
				using (GenerationSession session = new GenerationSession(readerWriter))
				{
					List<OperationResult> results;
					Assert.True(session.Execute(true, out results));
					// The events may arrive after Execute returns, so the test waits up to ten
					// seconds, then checks that every operation has a duration.
					Assert.True(pending.Wait(10000));
					Assert.All(session.GetDurations(), d => Assert.True(d.HasValue));
				}
			}
			// Sorted because the order of arrival is not fixed. Build has its own event name,
			// while the other operations use GenericOperation.
			Assert.Equal(new[] { "Build Build Success", "GenericOperation Conclude Success", "GenericOperation ElapsedMilliseconds Success" }, received.OrderBy(s => s));
		}

		[Fact]
		public void Without_a_batched_file_a_batch_run_executes_the_plain_operations_once()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			WriteKnownOperations(readerWriter, config, "ElapsedMilliseconds", "Conclude");
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				List<OperationResult> results;
				OperationsBatchInfo batch;
				// With no batched file, the first call runs the plain list once and both
				// operations succeed. The next call returns false with an empty list.
				Assert.True(session.ExecuteNextOperationsBatch(true, out results, out batch));
				Assert.Equal(2, results.Count(r => r.Status == OperationResult.StatusType.Success));
				Assert.False(session.ExecuteNextOperationsBatch(true, out results, out batch));
				Assert.Empty(results);
			}
		}

		[Fact]
		public void A_stop_request_ends_the_run_with_false_and_the_next_run_goes_whole()
		{
			Configuration config;
			ObjectReaderWriter readerWriter = NewExchangeFolder(out config);
			WriteKnownOperations(readerWriter, config, "ElapsedMilliseconds", "Conclude");
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				List<OperationResult> results;
				// A stop requested before Execute gives false and a single result. The request
				// does not carry over, so the second run completes both operations.
				session.RequestStop();
				Assert.False(session.Execute(true, out results));
				Assert.Single(results);
				Assert.True(session.Execute(true, out results), Failures(results));
				Assert.Equal(2, results.Count);
			}
		}

		[Fact]
		public void Publishing_output_keeps_a_history_that_tells_a_file_changed_at_the_destination()
		{
			Configuration config;
			NewExchangeFolder(out config);
			Directory.CreateDirectory(config.PublicationHistoryFolderPath);
			using (OutputManager outputManager = new OutputManager(config))
			{
				outputManager.Prepare();
				string source = outputManager.DataEntitiesDirectory.OutputFolder.FullName;
				File.WriteAllText(Path.Combine(source, "Customer.cs"), "class Customer {}");
				File.WriteAllText(Path.Combine(source, "Orders.cs"), "class Orders {}");
				string destination = Path.Combine(Path.GetDirectoryName(config.OutputFolder), "published");

				new PublicationManager("SourceFolder=" + source + ";PublishingFolder=" + destination + ";PublishFenveRelFiles=true", null, outputManager, null).Publish();

				FileInfo customer = new FileInfo(Path.Combine(destination, "Customer.cs"));
				Assert.Equal("class Customer {}", File.ReadAllText(customer.FullName));
				// Editing the published file and moving its write time a minute ahead is expected
				// to make it differ from the history. Orders.cs, left as published, is not
				// reported.
				File.WriteAllText(customer.FullName, "class Customer { int Edited; }");
				customer.LastWriteTimeUtc = DateTime.UtcNow.AddMinutes(1);
				// Opened on the same history folder, destination and source that the publication
				// used.
				AlleNor.IO.PublicationHistoryManager history = new AlleNor.IO.PublicationHistoryManager(config.PublicationHistoryFolderPath, false, new DirectoryInfo(destination).FullName, source);
				Assert.True(history.HasBeenExternallyModified(customer));
				Assert.False(history.HasBeenExternallyModified(new FileInfo(Path.Combine(destination, "Orders.cs"))));
			}
			// GetValidPort is expected to return a port between 1024 and 49150 that is not in the
			// listed set.
			int port = new TCPPortNumberGenerator().GetValidPort();
			Assert.InRange(port, 1024, 49150);
			Assert.DoesNotContain(port, new[] { 1433, 1434, 1521, 3306, 3389, 5432, 5672, 8080 });
		}
	}
}
