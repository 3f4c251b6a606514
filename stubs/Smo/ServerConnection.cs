// Stands in for SMO's Microsoft.SqlServer.Management.Common.ServerConnection: instead of talking to a
// SQL Server it loads the XML description of the server named by the connection string's Data Source.
using System.Data.SqlClient;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Common
{
	public sealed class ServerConnection
	{
		readonly SqlConnection _SqlConnection;

		/// <summary>Only the connection string is used; the connection itself is never opened.</summary>
		public ServerConnection(SqlConnection sqlConnection)
		{
			_SqlConnection = sqlConnection;
		}

		public bool IsOpen { get; private set; }

		/// <summary>The server's name from the description (its file name when the root has none).</summary>
		public string TrueName { get; private set; }

		/// <summary>The connection string's Initial Catalog.</summary>
		public string DatabaseName
		{
			get { return new SqlConnectionStringBuilder(_SqlConnection.ConnectionString).InitialCatalog; }
		}

		/// <summary>The root element of the loaded description.</summary>
		internal XElement Catalog { get; private set; }

		/// <summary>Loads the description: Data Source is its file, or a folder holding it as server.xml.</summary>
		public void Connect()
		{
			string path = new SqlConnectionStringBuilder(_SqlConnection.ConnectionString).DataSource;
			if (Directory.Exists(path))
			{
				path = Path.Combine(path, "server.xml");
			}
			Catalog = XDocument.Load(path).Root;
			TrueName = (string)Catalog.Attribute("name") ?? Path.GetFileNameWithoutExtension(path);
			IsOpen = true;
		}

		public void Disconnect()
		{
			IsOpen = false;
		}
	}
}
