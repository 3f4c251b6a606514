/*
 * Checks that publishing merges generated source into an existing publishing folder and does not
 * simply overwrite it. Each test builds source and publish-side files under its own temporary root
 * with Write and Project, then runs Publish. Publish loads the generation configuration, points
 * output and history into the root, prepares an OutputManager and runs a PublicationManager from
 * src to pub. Dispose deletes the whole root after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AlleNor.Modelling.InputManagement;
using AlleNor.Modelling.OutputManagement;
using AlleNor.Modelling.OutputManagement.Publication;
using Xunit;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
	[Collection("GenerationManager")]
	public class PublicationMergeTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own root; the "N"
		/// format gives 32 hex digits with no dashes.
		/// </summary>
		readonly string _Root = Path.Combine(Path.GetTempPath(), "publication-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Recursive delete, so everything the test and the publisher wrote under the root goes
		/// with it.
		/// </summary>
		public void Dispose() { Directory.Delete(_Root, true); }

		string Write(string relativePath, string text)
		{
			string path = Path.Combine(_Root, relativePath);
			// Creates any missing parent folders, so nested paths such as
			// "src/Intercepts/CustomerIntercept.cs" can be written directly.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>An old-style project listing the items as Compile entries.</summary>
		string Project(string relativePath, params string[] items)
		{
			// Items go into Include attributes unescaped and in the given order, inside one
			// ItemGroup in the 2003 MSBuild namespace, so backslash paths like "Sub\\Gone.cs" stay
			// as written.
			return Write(relativePath, "<Project ToolsVersion=\"3.5\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
				+ string.Concat(items.Select(i => "<Compile Include=\"" + i + "\" />")) + "</ItemGroup></Project>");
		}

		void Publish(string settings)
		{
			// Settings are read from Data/Generation beside the test binaries; only the output and
			// history folders are redirected into the temporary root.
			Configuration config = new ObjectReaderWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Generation")).ReadConfiguration();
			// CreateDirectory returns a DirectoryInfo, so the folder is created and its full path
			// taken in one step.
			config.OutputFolder = Directory.CreateDirectory(Path.Combine(_Root, "output")).FullName;
			config.PublicationHistoryFolderPath = Directory.CreateDirectory(Path.Combine(_Root, "history")).FullName;
			using (OutputManager outputManager = new OutputManager(config))
			{
				outputManager.Prepare();
				// Settings are semicolon-separated key=value pairs: SourceFolder and
				// PublishingFolder come first and the caller's pairs follow the trailing
				// semicolon, e.g.
				// "SourceFolder=<root>/src;PublishingFolder=<root>/pub;PublishFenveRelFiles=true".
				new PublicationManager("SourceFolder=" + Path.Combine(_Root, "src") + ";PublishingFolder=" + Path.Combine(_Root, "pub") + ";" + settings, null, outputManager, null).Publish();
			}
		}

		[Fact]
		public void Republished_intercepts_keep_hand_written_methods_and_gain_new_ones()
		{
			// Both files share the region between //Start00Inter and //End00Inter: the source
			// holds BeforeSave and AfterSave, the published copy holds BeforeSave and a
			// hand-written Audit body.
			const string head = "namespace Shop {\npublic class CustomerIntercept {\n//Start00Inter\n";
			const string beforeSave = "\tpublic static void BeforeSave(Customer c)\n\t{\n\t}\n";
			Write("src/Intercepts/CustomerIntercept.cs", head + beforeSave + "\tpublic static void AfterSave(Customer c)\n\t{\n\t}\n//End00Inter\n}\n}\n");
			string published = Write("pub/Intercepts/CustomerIntercept.cs", head + beforeSave + "\tpublic static void Audit(Customer c, int step)\n\t{\n\t\tc.Touched = step;\n\t}\n//End00Inter\n}\n}\n");

			Publish("PublishFenveRelFiles=true");

			string merged = File.ReadAllText(published);
			Assert.Contains("c.Touched = step;", merged);
			Assert.Contains("void AfterSave(Customer c)", merged);
			// Splitting on "BeforeSave" and skipping the first piece leaves one piece per
			// occurrence, so Single asserts the shared method was not duplicated by the merge.
			Assert.Single(merged.Split(new[] { "BeforeSave" }, StringSplitOptions.None).Skip(1));
		}

		[Fact]
		public void Published_project_drops_unpublished_and_removed_files_and_keeps_the_targets_own()
		{
			Write("src/Customer.cs", "class Customer {}");
			Write("src/Custom/Mine.cs", "class Mine {}");
			string gone = Write("src/Sub/Gone.cs", "class Gone {}");
			string source = Project("src/Shop.csproj", "Customer.cs", "Custom\\Mine.cs", "Sub\\Gone.cs");
			string target = Project("pub/Shop.csproj", "Customer.cs", "Generated\\Old.cs", "Hand.cs");
			// The first publish gives pub a project that has seen Sub\\Gone.cs; the file and its
			// entry are then removed from the source before the second publish.
			Publish("PublishFenveRelFiles=true;PublishProjectFile=true");
			File.Delete(gone);
			Project("src/Shop.csproj", "Customer.cs", "Custom\\Mine.cs");

			Publish("PublishFenveRelFiles=true;PublishProjectFile=true");

			// Expected result: Customer.cs stays because the source still lists it, Hand.cs stays
			// as the target's own entry, while Generated\\Old.cs and the removed Sub\\Gone.cs are
			// dropped and Custom\\Mine.cs is not added.
			Assert.Equal(new[] { "Customer.cs", "Hand.cs" }, XDocument.Load(target).Descendants().Select(e => (string)e.Attribute("Include")).Where(i => i != null).OrderBy(i => i));
			// Publishing is expected to leave the source project unchanged.
			Assert.Contains("Custom\\Mine.cs", File.ReadAllText(source));
		}
	}
}
