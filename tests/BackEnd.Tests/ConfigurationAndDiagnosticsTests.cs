/*
 * Tests configuration reading, the execution engine, exception text, runtime path lookup and file
 * change notification. For the configuration tests, InConfiguredDomain writes the embedded XML to
 * a temporary file. It then creates a MarshalByRefObject probe in a new AppDomain that uses that
 * file as its configuration file, so SysConfigSectionHandler reads this XML and not the test
 * host's configuration. The domain and the file are removed when the call ends. The other tests
 * run in the current domain on fixed inputs or on a fresh temporary folder.
 */
using System;
using System.IO;
using System.Threading;
using AlleNor.Configuration;
using AlleNor.Configuration.ConfigurationSectionHandlers;
using AlleNor.Diagnostics;
using Xunit;

// GenerationManager.ActiveManager and the template caches are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
	public class ConfigurationAndDiagnosticsTests
	{
		/// <summary>
		/// App holds the numeric keys 2 and 10, which the probe expects in the order ten,two. The
		/// engine section holds a serialized ExecutionEngineInfo with one activity set of count 2
		/// and three choices: ActivityType already selected, Iterations to be asked with 5 valid,
		/// and Depth asked only when Iterations is answered 5.
		/// </summary>
		const string Config = @"<?xml version='1.0' encoding='utf-8'?>
<configuration>
  <configSections>
    <section name='SysConfig' type='AlleNor.Configuration.ConfigurationSectionHandlers.SysConfigSectionHandler, AlleNor.Modelling'/>
  </configSections>
  <SysConfig>
    <Sections>
      <Section Name='App'>
        <Info Key='Mode' Value='WhenAvailable'/>
        <Info Key='2' Value='two'/>
        <Info Key='10' Value='ten'/>
        <SubSections><Section Name='Inner'><Info Key='Text'><Text>hello</Text></Info></Section></SubSections>
      </Section>
      <Section Name='AlleNor.Diagnostics.ExecutionEngine'>
        <Info Key='ExecutionEngineInfo'>
          <SerializedObject Type='AlleNor.Diagnostics.ExecutionEngineInfo, AlleNor.Modelling'>
            <ExecutionEngineInfo ExecutionCount='1'>
              <ActivitySets><ActivitySet ActivityGroupName='Count'><Count>2</Count></ActivitySet></ActivitySets>
              <InputChoiceInstructionsList>
                <InputChoiceInstructions>
                  <InputChoiceInstruction Name='ActivityType' Sequence='1' SelectedChoice='count' IsSelectionValid='true'/>
                  <InputChoiceInstruction Name='Iterations' Sequence='2' ChoiceID='2' ChoiceStatement='How many?'>
                    <ValidChoices>5</ValidChoices>
                  </InputChoiceInstruction>
                  <InputChoiceInstruction Name='Depth' Sequence='3' HasParentDependency='true' ParentChoiceID='2' ActivatingParentChoice='5' ChoiceStatement='Depth?'>
                    <ValidChoices>deep</ValidChoices>
                  </InputChoiceInstruction>
                </InputChoiceInstructions>
              </InputChoiceInstructionsList>
            </ExecutionEngineInfo>
          </SerializedObject>
        </Info>
      </Section>
    </Sections>
  </SysConfig>
</configuration>";

		/// <summary>Runs in an AppDomain whose configuration file is the one the test wrote.</summary>
		public class Probe : MarshalByRefObject
		{
			/// <summary>
			/// Joins five values with '|': the Mode value, the numbered values joined by commas,
			/// the nested Text element, the first activity group name from the deserialized engine
			/// info, and whether an unknown section yields null.
			/// </summary>
			public string ReadSections()
			{
				Sections sections = SysConfigSectionHandler.Current.Sections;
				Sections.Section app = sections["App"];
				ExecutionEngineInfo info = (ExecutionEngineInfo)sections["AlleNor.Diagnostics.ExecutionEngine"]["ExecutionEngineInfo"].SerializedObject.Instance;
				return string.Join("|", app["Mode"].Value, string.Join(",", app.NumberedValues),
					app.SubSections["Inner"]["Text"].Text, info.ActivitySets[0].ActivityGroupName, sections["Missing"] == null);
			}

			/// <summary>
			/// Replaces console input with three prepared lines while the group runs, and restores
			/// the original reader in finally even if the run throws. Returns the engine's written
			/// output, then the thread ids its workers recorded, then the Depth choice as it was
			/// read back.
			/// </summary>
			public string RunEngine()
			{
				CountingEngine engine = new CountingEngine { OutputWriter = new StringWriter() };
				TextReader input = Console.In;
				Console.SetIn(new StringReader("x\n5\ndeep\n"));
				try
				{
					engine.ExecuteGroup();
				}
				catch (DivideByZeroException) when (Environment.WorkingSet == 0)
				{
					// Mono reports a working set of 0, so the memory ratio after the first pass divides by zero.
				}
				finally
				{
					Console.SetIn(input);
				}
				return engine.OutputWriter.ToString() + "threads:" + engine.ThreadIds + " depth:" + engine.InputChoices.GetValue("Depth");
			}
		}

		public class CountingEngine : ExecutionEngine
		{
			public string ThreadIds = "";
			/// <summary>
			/// Records each worker's thread id under a lock, because the calls may overlap, and
			/// reports every requested cycle as done. With two workers of 5 cycles each, the output
			/// therefore shows 10 iterations.
			/// </summary>
			protected override int InternalExecute(Modes mode, int threadID, int cycles, object state)
			{
				lock (this) ThreadIds += threadID;
				return cycles;
			}
		}

		/// <summary>
		/// Sets the application base to the current base directory so the new domain can load this
		/// assembly. The finally block unloads the domain before it deletes the file, so a failing
		/// call still cleans up.
		/// </summary>
		static T InConfiguredDomain<T>(Func<Probe, T> call)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, Config);
			AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file };
			AppDomain domain = AppDomain.CreateDomain("configured", null, setup);
			try
			{
				// The probe lives inside the new domain and is reached through a proxy, so only
				// its string results cross back.
				Probe probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);
				return call(probe);
			}
			finally
			{
				AppDomain.Unload(domain);
				File.Delete(file);
			}
		}

		[Fact]
		public void SysConfigSectionIsReadFromTheApplicationConfiguration()
		{
			// Expected values in order: Mode is WhenAvailable, the numbered values are ten,two,
			// the nested text is hello, the group is Count, and True for the missing section.
			Assert.Equal("WhenAvailable|ten,two|hello|Count|True", InConfiguredDomain(p => p.ReadSections()));
		}

		[Fact]
		public void ExecutionEngineRunsTheConfiguredGroupAndAsksForMissingChoices()
		{
			string output = InConfiguredDomain(p => p.RunEngine());
			// The first line is the header, the second is the result row, and the third is the
			// suffix that RunEngine appends.
			string[] lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			Assert.StartsWith("Time(msec),Iterations,Activity", lines[0]);
			// two workers of five cycles each, for the group chosen in the configuration
			Assert.Matches(@"^,[\d.]+,10,count,", lines[1]);
			// each worker gets its own thread id, and the choice that depends on the answer "5" is asked
			Assert.Matches("^threads:(01|10) depth:deep$", lines[2]);
		}

		[Fact]
		public void ConfiguredExecutionModesReplaceTheDefaultModes()
		{
			// Renames the root to ActivitySet to match the configuration element. The two
			// documents place ExecutionModes after Count and before it, and in both cases the
			// configured list is expected to replace the defaults.
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ExecutionInfo), new System.Xml.Serialization.XmlRootAttribute("ActivitySet"));
			var modesAfterCount = (ExecutionInfo)serializer.Deserialize(new StringReader(
				"<ActivitySet><Count>2</Count><ExecutionModes><ExecutionMode>Read</ExecutionMode></ExecutionModes></ActivitySet>"));
			Assert.Equal(new[] { ExecutionEngine.Modes.Read }, modesAfterCount.ExecutionModes.ToArray());
			var modesBeforeCount = (ExecutionInfo)serializer.Deserialize(new StringReader(
				"<ActivitySet><ExecutionModes><ExecutionMode>Read</ExecutionMode><ExecutionMode>Write</ExecutionMode></ExecutionModes><Count>1</Count></ActivitySet>"));
			Assert.Equal(new[] { ExecutionEngine.Modes.Read, ExecutionEngine.Modes.Write }, modesBeforeCount.ExecutionModes.ToArray());
		}

		[Fact]
		public void ExceptionWriterWritesTheChainOutermostFirst()
		{
			// GetMessages lists the chain outermost first, one message per line. The blank line
			// and the "Additional messages" block appear only when extra messages are given, as
			// the call with an empty array shows.
			Exception chain = new InvalidOperationException("outer", new ArgumentException("inner"));
			string text = ExceptionWriter.GetMessages(chain, "extra").ToString();
			Assert.Equal("outer" + Environment.NewLine + "inner" + Environment.NewLine + Environment.NewLine
				+ "Additional messages: " + Environment.NewLine + "extra" + Environment.NewLine, text);
			Assert.Equal("outer" + Environment.NewLine + "inner" + Environment.NewLine, ExceptionWriter.GetMessages(chain, new string[0]).ToString());
		}

		[Fact]
		public void RuntimeDirectoryCompilerAndSearchPathsAreFound()
		{
			// The compiler lookup is expected to succeed exactly when a csc.exe exists somewhere
			// below the framework directory.
			Assert.True(AlleNor.Diagnostics.RuntimeEnvironment.TryGetFrameworkDirectory(out string dir));
			Assert.True(File.Exists(Path.Combine(dir, "mscorlib.dll")));
			bool hasCompiler = Directory.GetFiles(dir, "csc.exe", SearchOption.AllDirectories).Length > 0;
			Assert.Equal(hasCompiler, AlleNor.Diagnostics.RuntimeEnvironment.TryGetCSharpCompiler(out string compiler));
			if (hasCompiler) Assert.EndsWith("csc.exe", compiler);

			// GetExistingFilePath must find the test assembly's own file name, and must return
			// false for a name that exists nowhere.
			string name = typeof(ConfigurationAndDiagnosticsTests).Assembly.GetName().Name + ".dll";
			Assert.True(ComputerSystem.GetExistingFilePath(name, out string found));
			Assert.True(File.Exists(found));
			Assert.False(ComputerSystem.GetExistingFilePath("no-such-file.xml", out _));
		}

		[Fact]
		public void ChangeNotificationRaisesOneEventForABurstOfChanges()
		{
			// A fresh, uniquely named directory, so no other files can raise the watcher's event.
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
			int raised = 0;
			object[] names = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			using (ChangeNotification watcher = new ChangeNotification(dir, new[] { "*.txt" }))
			{
				// The sender is an object array of change names; the handler counts each raise and
				// signals the first one.
				watcher.ResourceChanged += (sender, e) => { names = (object[])sender; Interlocked.Increment(ref raised); done.Set(); };
				File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "1");
				File.WriteAllText(Path.Combine(dir.FullName, "b.txt"), "2");
				// Two .txt files are written in one burst; the .xml file is outside the *.txt
				// filter.
				File.WriteAllText(Path.Combine(dir.FullName, "ignored.xml"), "3");
				Assert.True(done.WaitOne(10000));
				// Waits a further 1.5 seconds after the first event, so a second, late event would
				// still be counted before the watcher is disposed.
				Thread.Sleep(1500);
			}
			dir.Delete(true);
			Assert.Equal(1, raised);
			Assert.Contains("FSW_Created", names);
			Assert.DoesNotContain(names, n => n == null);
		}
	}
}
