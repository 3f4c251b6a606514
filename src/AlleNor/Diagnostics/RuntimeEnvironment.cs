/*
 * Finds the running runtime's directory, then searches it and its subdirectories for csc.exe and
 * returns the first match's full file path.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace AlleNor.Diagnostics
{
	public class RuntimeEnvironment
	{
		public static bool TryGetFrameworkDirectory(out string fullPath)
		{
			bool success;
			try
			{
				fullPath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
				success = true;
			}
			catch
			{
				fullPath = null;
				success = false;
			}
			return success;
		}

		public static bool TryGetCSharpCompiler(out string dirPath)
		{
			bool success = false;
			dirPath = null;
			if (TryGetFrameworkDirectory(out dirPath))
			{
				DirectoryInfo di = new DirectoryInfo(dirPath);
				FileInfo[] fi = di.GetFiles("csc.exe", SearchOption.AllDirectories);
				// If nothing is found, the out value still holds the runtime directory, so only
				// the return value signals success.
				if (fi.Length > 0)
				{
					dirPath = fi[0].FullName;
					success = true;
				}
			}
			return success;
		}
	}
}
