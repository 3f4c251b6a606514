/*
 * Looks up the machine's domain and name once through WMI's Win32_ComputerSystem class and caches
 * them in a static instance. It also finds files in the application's probing directories. Get
 * builds the cached instance on its first call, and GetNetworkName joins the two cached values.
 * GetExistingFilePath walks the list from GetDirectorySearchPaths and stops at the first directory
 * that holds the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;

namespace AlleNor.Diagnostics
{
	public class ComputerSystem
	{
		private string _DomainName;

		private string _Name;

		private static ComputerSystem _System;

		private static object _InitLock = new object();

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		public string DomainName
		{
			get
			{
				return _DomainName;
			}
			set
			{
				_DomainName = value;
			}
		}

		/// <summary>
		/// The first result is kept for the rest of the process, even one whose fields stayed null
		/// because the WMI query failed.
		/// </summary>
		public static ComputerSystem Get()
		{
			if (_System == null)
			{
				_System = GetComputerSystem();
			}
			return _System;
		}

		public StringBuilder GetNetworkName()
		{
			// With domain DOMAIN and name HOST the result is DOMAIN\HOST. Null fields append
			// nothing, which leaves only the backslash.
			return new StringBuilder(30).Append(_DomainName).Append('\\').Append(_Name);
		}

		public static bool GetExistingFilePath(string fileName, out string fullPath)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentException("The name of the file must be specified", fileName);
			}
			fullPath = null;
			bool success = false;
			List<string> list = GetDirectorySearchPaths();
			// When no file matches, fullPath keeps the last path tried rather than null, so only
			// the return value tells whether a file was found.
			foreach (string dir in list)
			{
				if (!string.IsNullOrEmpty(dir))
				{
					fullPath = Path.Combine(dir, fileName);
					if (File.Exists(fullPath))
					{
						success = true;
						break;
					}
				}
			}
			return success;
		}

		public static List<string> GetDirectorySearchPaths()
		{
			AppDomain cd = AppDomain.CurrentDomain;
			// RelativeSearchPath comes first and can be null; GetExistingFilePath skips null or
			// empty entries.
			return new List<string>(5)
			{
				cd.RelativeSearchPath,
				cd.BaseDirectory
			};
		}

		private static ComputerSystem GetComputerSystem()
		{
			ComputerSystem result = new ComputerSystem();
			lock (_InitLock)
			{
				try
				{
					SelectQuery Sq = new SelectQuery("Win32_ComputerSystem");
					ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(Sq);
					// If the query yields more than one object, the last one's values remain. Any
					// exception is swallowed, which leaves the fields unset or partly set.
					foreach (ManagementObject objMgmt in objSearcher.Get())
					{
						result.DomainName = objMgmt["Domain"].ToString();
						result.Name = objMgmt["Name"].ToString();
					}
					return result;
				}
				catch (Exception)
				{
				}
			}
			return result;
		}
	}
}
