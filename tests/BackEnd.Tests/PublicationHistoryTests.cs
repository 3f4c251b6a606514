/*
 * Checks two publication records kept under a temp root that is unique to each test instance and
 * deleted by Dispose. A PublicationHistoryManager logs a copied file, and a second manager on the
 * same store later reports it as changed once the target is edited. A
 * FolderCreationHistoryManager, inside its using block, mirrors the source's folders into the
 * target. On disposal it removes only the folders it created that are still empty.
 */
using System;
using System.IO;
using AlleNor.IO;
using AlleNor.IO.Publication;
using Xunit;

namespace BackEnd.Tests
{
	public class PublicationHistoryTests : IDisposable
	{
		readonly string _Root = Path.Combine(Path.GetTempPath(), "core-history-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Creates the folder under this instance's root and returns its full path. xUnit makes a
		/// new instance for each test, so each test gets its own root.
		/// </summary>
		string Dir(string name) { return Directory.CreateDirectory(Path.Combine(_Root, name)).FullName; }

		public void Dispose() { Directory.Delete(_Root, true); }

		[Fact]
		public void LoggedPublicationTellsAnExternallyModifiedFile()
		{
			string source = Dir("source"), target = Dir("target"), store = Dir("store");
			var sourceFile = new FileInfo(Path.Combine(source, "a.cs"));
			File.WriteAllText(sourceFile.FullName, "class A {}");
			var targetFile = sourceFile.CopyTo(Path.Combine(target, "a.cs"));

			var log = new PublicationHistoryManager(store, false, target, source);
			log.LogPublication(sourceFile, targetFile);
			log.EndBatch();

			// A new manager on the same store sees the logged copy. The file counts as unmodified
			// until text is appended.
			var history = new PublicationHistoryManager(store, false, target, source);
			Assert.False(history.HasBeenExternallyModified(new FileInfo(targetFile.FullName)));
			File.AppendAllText(targetFile.FullName, " // edited");
			Assert.True(history.HasBeenExternallyModified(new FileInfo(targetFile.FullName)));
		}

		[Fact]
		public void FolderCreationHistoryRemovesOnlyEmptyFoldersItCreated()
		{
			string source = Dir("source"), target = Dir("target"), store = Dir("store");
			Directory.CreateDirectory(Path.Combine(source, "empty"));
			Directory.CreateDirectory(Path.Combine(source, "filled"));
			// own exists only in the target, so the manager did not create it and it survives.
			Directory.CreateDirectory(Path.Combine(target, "own"));

			using (new FolderCreationHistoryManager(store, target, source))
			{
				Assert.True(Directory.Exists(Path.Combine(target, "empty")));
				File.WriteAllText(Path.Combine(target, "filled", "b.cs"), "class B {}");
			}

			Assert.False(Directory.Exists(Path.Combine(target, "empty")));
			Assert.True(File.Exists(Path.Combine(target, "filled", "b.cs")));
			Assert.True(Directory.Exists(Path.Combine(target, "own")));
		}
	}
}
