// Stands in for Windows' command interpreter (cmd.exe), which OutputManager.ExecuteProcess starts as
// cmd.exe /C "<chain>" to run the command files and command lines it wrote, joined by "&&". It understands just
// the lines the generator writes: cd /d "folder", blank lines, copy or xcopy "file" "folder", and a program with
// its arguments. Windows separators in paths and options become what Mono's tools read (/opt: -> -opt:, \ -> /),
// Mono's C# compiler also gets the framework references that csc takes from its csc.rsp, and what a program
// prints, errors included, goes to standard output, where Build reads it. A chain stops at the first command that
// fails, and the exit code is that command's; a command file's is that of its last line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cmd
{
	public static class Program
	{
		/// <summary>The references in csc.rsp that Mono's framework holds.</summary>
		private static readonly string[] CscDefaultReferences =
		{
			"System.dll", "System.Core.dll", "System.Configuration.dll", "System.Data.dll", "System.Drawing.dll",
			"System.Runtime.Serialization.dll", "System.ServiceModel.dll", "System.ServiceModel.Web.dll",
			"System.Transactions.dll", "System.Web.dll", "System.Web.Services.dll", "System.Xml.dll", "System.Xml.Linq.dll"
		};

		private static string _Directory = Environment.CurrentDirectory;

		public static int Main(string[] args)
		{
			if (args.Length < 2 || !args[0].Equals("/C", StringComparison.OrdinalIgnoreCase))
			{
				Console.Error.WriteLine("usage: cmd.exe /C <command> [&& <command> ...]");
				return 1;
			}
			int exitCode = 0;
			foreach (string command in Split(string.Join(" ", args.Skip(1)), "&&"))
			{
				List<string> words = Words(command);
				exitCode = words.Count == 1 && IsCommandFile(words[0]) ? RunFile(words[0]) : RunLine(command);
				if (exitCode != 0) { break; }
			}
			return exitCode;
		}

		private static bool IsCommandFile(string word)
		{
			return word.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase) || word.EndsWith(".bat", StringComparison.OrdinalIgnoreCase);
		}

		private static int RunFile(string path)
		{
			int exitCode = 0;
			foreach (string line in File.ReadAllLines(Path.Combine(_Directory, ToUnix(path))))
			{
				exitCode = RunLine(line);
			}
			return exitCode;
		}

		private static int RunLine(string line)
		{
			List<string> words = Words(line).ConvertAll(ToUnix);
			if (words.Count == 0) { return 0; }
			switch (words[0].ToLowerInvariant())
			{
				case "cd":
					string folder = Path.Combine(_Directory, words.Last());
					if (!Directory.Exists(folder)) { Console.WriteLine("The system cannot find the path specified."); return 1; }
					_Directory = folder;
					return 0;
				case "copy":
				case "xcopy":
					string source = Path.Combine(_Directory, words[1]), destination = Path.Combine(_Directory, words[2]);
					if (!File.Exists(source)) { Console.WriteLine("The system cannot find the file specified."); return 1; }
					if (Directory.Exists(destination)) { destination = Path.Combine(destination, Path.GetFileName(source)); }
					File.Copy(source, destination, true);
					Console.WriteLine("        1 file(s) copied.");
					return 0;
			}
			List<string> arguments = words.Skip(1).Select(w => Regex.Replace(w, "^/(?=[A-Za-z]+([:+-]|$))", "-")).ToList();
			string program = Path.GetFileNameWithoutExtension(words[0]);
			if (program == "mcs" || program == "mono-csc")
			{
				arguments.AddRange(CscDefaultReferences.Select(r => "-r:" + r));
			}
			return Start(words[0], arguments);
		}

		private static int Start(string program, List<string> arguments)
		{
			using (Process process = new Process())
			{
				process.StartInfo.FileName = program;
				process.StartInfo.Arguments = string.Join(" ", arguments.Select(a => "\"" + a.Replace("\"", "\\\"") + "\""));
				process.StartInfo.WorkingDirectory = _Directory;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.OutputDataReceived += (s, e) => { if (e.Data != null) { Console.WriteLine(e.Data); } };
				process.ErrorDataReceived += (s, e) => { if (e.Data != null) { Console.WriteLine(e.Data); } };
				try
				{
					process.Start();
				}
				catch (System.ComponentModel.Win32Exception)
				{
					Console.WriteLine("'{0}' is not recognized as an internal or external command, operable program or batch file.", program);
					return 9009;
				}
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		/// <summary>The words of a line: white space separates them outside quotes, and the quotes go.</summary>
		private static List<string> Words(string line)
		{
			List<string> words = Split(line, null);
			return words.ConvertAll(w => w.Replace("\"", string.Empty)).FindAll(w => w.Length > 0);
		}

		/// <summary>Splits the text at the separator (white space when null) where it stands outside quotes.</summary>
		private static List<string> Split(string text, string separator)
		{
			List<string> parts = new List<string>();
			StringBuilder part = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '"') { quoted = !quoted; }
				bool separates = !quoted && (separator == null ? char.IsWhiteSpace(text[i]) : string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0);
				if (separates)
				{
					parts.Add(part.ToString().Trim());
					part.Length = 0;
					i += separator == null ? 0 : separator.Length - 1;
				}
				else
				{
					part.Append(text[i]);
				}
			}
			parts.Add(part.ToString().Trim());
			return parts;
		}

		private static string ToUnix(string word)
		{
			return word.Replace('\\', '/');
		}
	}
}
