// Stands in for the host of the configuration service that FenveRel.Configuration.Managers' DbObjectsConfigClient talks to:
// serves DbObjectsConfig over basic HTTP until Enter is pressed.
// Usage: mono DbObjectsConfigService.exe <folder> [url]
using System;
using System.ServiceModel;

namespace FenveRel.Configuration.Services
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string url = args.Length > 1 ? args[1] : "http://127.0.0.1:8731/DbObjectsConfig/";
			using (ServiceHost host = DbObjectsConfig.Open(args[0], url))
			{
				Console.WriteLine("Serving {0} from {1}; Enter stops.", url, args[0]);
				Console.ReadLine();
			}
		}
	}
}
