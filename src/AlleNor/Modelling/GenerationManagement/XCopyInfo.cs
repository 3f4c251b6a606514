using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling.GenerationManagement
{
	/// <summary>
	/// A folder copied, with its subfolders, after the build (Configuration.FolderCopyCommands).
	/// Source and Destination may hold the variables the output manager resolves.
	/// </summary>
	[Serializable]
	public class XCopyInfo
	{
		[XmlAttribute]
		public string Source { get; set; }

		[XmlAttribute]
		public string Destination { get; set; }

		/// <summary>
		/// xcopy "source" "destination" /E /I /Y, with both paths resolved by the output manager.
		/// </summary>
		public string WriteXCopyStatement(IOutputManager outputManager)
		{
			return string.Format("xcopy \"{0}\" \"{1}\" /E /I /Y", outputManager.GetResolvedPath(Source), outputManager.GetResolvedPath(Destination));
		}
	}
}
