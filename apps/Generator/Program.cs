using System;
using System.Collections.Generic;
using AlleNor.DBMS;
using AlleNor.MetaDataOperations;
using AlleNor.Modelling.Generators.Sessions;
using AlleNor.Modelling.InputManagement;

namespace Generator
{
	/// <summary>
	/// Generator.exe &lt;data-exchange folder&gt;: runs a generation session on the folder, writing the
	/// default operation list for its configuration first when the folder holds none.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: Generator.exe <data-exchange folder>");
				return 2;
			}
			ObjectReaderWriter readerWriter = new ObjectReaderWriter(args[0]);
			if (readerWriter.ReadDefaultGenerationOperations() == null && readerWriter.ReadDefaultBatchedGenerationOperations() == null)
			{
				// Each statement is generated once: by the procedure steps of the configured storage type only.
				var config = readerWriter.ReadConfiguration();
				OperationCategoryTypes otherStorage = config.ProcedureStorageType == ProcedureStorageTypes.External
					? OperationCategoryTypes.DbStatementsPersistanceInDB : OperationCategoryTypes.DbStatementsPersistanceExternal;
				readerWriter.WriteDefaultGenerationOperations(GenerationSession.GetKnownOperations(true, config, otherStorage.ToString()));
			}

			bool succeeded;
			using (GenerationSession session = new GenerationSession(readerWriter))
			{
				List<OperationResult> results;
				succeeded = session.Execute(true, out results);
				foreach (OperationResult result in results)
				{
					Console.WriteLine("{0}: {1} {2}", result.Status, result.Operation?.Description, string.Join(" ", result.Messages));
				}
				long?[] durations = session.GetDurations();
				Console.WriteLine("code generation: {0} ms, build: {1} ms", durations[0], durations[1]);
			}
			return succeeded ? 0 : 1;
		}
	}
}
