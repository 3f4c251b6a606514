using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AlleNor.Modelling.GenerationManagement
{
	/// <summary>
	/// The options of one C# compiler (csc) call, written by WriteText as the command line of a
	/// build script: the sources are the .cs files found recursively under Recurse.
	/// </summary>
	[Serializable]
	public class CSCBuildOptions
	{
		public CSCBuildOptions()
			: this("csc.exe")
		{
		}

		public CSCBuildOptions(string cscPath)
		{
			CSCPath = cscPath;
		}

		[XmlAttribute]
		public string CSCPath { get; set; }

		/// <summary>
		/// exe, winexe, library or module.
		/// </summary>
		[XmlAttribute]
		public string Target { get; set; }

		/// <summary>
		/// The warning level, 0 to 4.
		/// </summary>
		[XmlAttribute]
		public byte Warn { get; set; }

		[XmlAttribute]
		public bool NoLogo { get; set; }

		/// <summary>
		/// "+" or "-"; no debug switch when empty.
		/// </summary>
		[XmlAttribute]
		public string Debug { get; set; }

		/// <summary>
		/// The folder (ending in a backslash, or empty for the current one) whose .cs files are
		/// compiled, subfolders included.
		/// </summary>
		[XmlAttribute]
		public string Recurse { get; set; }

		[XmlAttribute]
		public string Out { get; set; }

		/// <summary>
		/// The folders searched for references, quoted and separated by commas.
		/// </summary>
		[XmlAttribute]
		public string Lib { get; set; }

		public List<string> References { get; set; }

		[XmlAttribute]
		public string Resource { get; set; }

		/// <summary>
		/// Writes the command line, e.g. "csc.exe" /target:library /warn:0 /nologo /debug+
		/// /out:"Data.dll" /reference:"System.Data.dll" /recurse:"Generated\*.cs", and ends the line.
		/// </summary>
		public void WriteText(TextWriter output)
		{
			output.Write("\"{0}\"", CSCPath);
			if (!string.IsNullOrEmpty(Target))
				output.Write(" /target:{0}", Target);
			output.Write(" /warn:{0}", Warn);
			if (NoLogo)
				output.Write(" /nologo");
			if (!string.IsNullOrEmpty(Debug))
				output.Write(" /debug{0}", Debug);
			if (!string.IsNullOrEmpty(Out))
				output.Write(" /out:\"{0}\"", Out);
			if (!string.IsNullOrEmpty(Lib))
				output.Write(" /lib:{0}", Lib);
			if (References != null)
			{
				foreach (string reference in References)
					output.Write(" /reference:\"{0}\"", reference);
			}
			if (!string.IsNullOrEmpty(Resource))
				output.Write(" /resource:\"{0}\"", Resource);
			output.Write(" /recurse:\"{0}*.cs\"", Recurse);
			output.WriteLine();
			output.Flush();
		}
	}
}
