// Stands in for the configuration service (contract namespace FenveRel.Configuration.Services) that
// FenveRel.Configuration.Managers' generated DbObjectsConfigClient talks to: it implements the client's own IDbObjectsConfig,
// keeping each owner's properties in a folder through AlleNor.DBMS.Configuration.Managers' XmlPropertyManager (no owner id: the
// folder itself; an owner id from CreateOwner: its subfolder). Every change is flushed at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.Configuration.Managers;
using Proxy = FenveRel.Configuration.Managers.OCGDbObjs;

namespace FenveRel.Configuration.Services
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public class DbObjectsConfig : Proxy.IDbObjectsConfig
	{
		private readonly string _Folder;
		private readonly Dictionary<string, XmlPropertyManager> _Stores = new Dictionary<string, XmlPropertyManager>();

		public DbObjectsConfig(string folder)
		{
			_Folder = folder;
		}

		/// <summary>
		/// Opens a host serving a DbObjectsConfig on folder at url over basic HTTP.
		/// </summary>
		public static ServiceHost Open(string folder, string url)
		{
			ServiceHost host = new ServiceHost(new DbObjectsConfig(folder), new Uri(url));
			host.AddServiceEndpoint(typeof(Proxy.IDbObjectsConfig), new BasicHttpBinding(), "");
			// Mono's ServiceHost.Open leaves a transaction scope on the thread that opens it, and that
			// scope breaks the thread's later database connections: it is opened on a thread of its own.
			System.Threading.Thread opener = new System.Threading.Thread(host.Open);
			opener.Start();
			opener.Join();
			return host;
		}

		public Proxy.ActivityResponse SaveCachedActivities(Proxy.SaveCachedActivitiesRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			bool saved = store.Save(request.Data);
			Flush(store);
			return new Proxy.ActivityResponse { Data = saved, Header = request.Header };
		}

		public Proxy.GetObjectResponse GetObject(Proxy.GetObjectRequest request)
		{
			string path = Path.Combine(GetFolder(request.OwnerId), ObjectCollectionNames.GetFileName(request.Data.Name));
			return new Proxy.GetObjectResponse { Data = File.Exists(path) ? File.ReadAllText(path) : null, Header = request.Header };
		}

		public Proxy.CreateOwnerResponse CreateOwner(Proxy.CreateOwnerRequest request)
		{
			Guid key = Guid.NewGuid();
			new AlleNor.IO.ObjectReaderWriter(GetFolder(key.ToString("N"))).Write(new ConfigurationOwner(key, request.Data, 0), "Owner");
			return new Proxy.CreateOwnerResponse { Data = key.ToString("N"), Header = request.Header };
		}

		public Proxy.PropertyActivityResponse RemovePropertyById(Proxy.IdActivityRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Property changed = store.RemoveProperty(request.Data);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse RemoveProperty(Proxy.RemovePropertyActivityRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.RemoveProperty(d.ServerName, d.CatalogName, d.ObjectName, d.SubObjectName, d.Name);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse GetProperty(Proxy.PropertyActivityRequest request)
		{
			Proxy.PropertyActivityInfo d = request.Data;
			return Reply(GetStore(request.OwnerId).GetProperty(d.ServerName, d.CatalogName, d.ObjectName, d.SubObjectName, d.Name), request.Header);
		}

		public Proxy.PropertyActivityResponse GetPropertyById(Proxy.IdActivityRequest request)
		{
			return Reply(GetStore(request.OwnerId).GetProperty(request.Data), request.Header);
		}

		public Proxy.PropertyActivityResponse GetServerProperty(Proxy.GetServerPropertyRequest request)
		{
			Proxy.PropertyActivityInfo d = request.Data;
			return Reply(GetStore(request.OwnerId).GetServerProperty(d.ServerName, d.Name), request.Header);
		}

		public Proxy.PropertyActivityResponse GetCatalogProperty(Proxy.GetCatalogPropertyRequest request)
		{
			Proxy.PropertyActivityInfo d = request.Data;
			return Reply(GetStore(request.OwnerId).GetCatalogProperty(d.ServerName, d.CatalogName, d.Name), request.Header);
		}

		public Proxy.PropertyActivityResponse GetObjectProperty(Proxy.GetObjectPropertyRequest request)
		{
			Proxy.PropertyActivityInfo d = request.Data;
			return Reply(GetStore(request.OwnerId).GetObjectProperty(d.ServerName, d.CatalogName, d.ObjectName, d.Name), request.Header);
		}

		public Proxy.PropertyActivityResponse SaveProperty(Proxy.SavePropertyRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.SaveProperty(d.ServerName, d.CatalogName, d.ObjectName, d.SubObjectName, d.Name, d.Description, d.TextValue, d.BinaryValue);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse SavePropertyById(Proxy.SavePropertyByIdRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.SaveProperty(d.MembershipId, d.TextValue, d.BinaryValue, d.Description);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse SaveServerProperty(Proxy.SaveServerPropertyRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.SaveServerProperty(d.ServerName, d.Name, d.Description, d.TextValue, d.BinaryValue);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse SaveCatalogProperty(Proxy.SaveCatalogPropertyRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.SaveCatalogProperty(d.ServerName, d.CatalogName, d.Name, d.Description, d.TextValue, d.BinaryValue);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.PropertyActivityResponse SaveObjectProperty(Proxy.SaveObjectPropertyRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			Proxy.PropertyActivityInfo d = request.Data;
			Property changed = store.SaveObjectProperty(d.ServerName, d.CatalogName, d.ObjectName, d.Name, d.Description, d.TextValue, d.BinaryValue);
			Flush(store);
			return Reply(changed, request.Header);
		}

		public Proxy.GetPropertiesResponse GetProperties(Proxy.GetPropertiesRequest request)
		{
			Proxy.PropertyActivityInfo d = request.Data;
			List<Property> found = GetStore(request.OwnerId).GetProperties(d.ServerName, d.CatalogName, d.ObjectName, d.SubObjectName);
			return new Proxy.GetPropertiesResponse { Data = found.Select(p => new Proxy.Property(p)).ToArray(), Header = request.Header };
		}

		public Proxy.ActivityResponse RemoveProperties(Proxy.RemovePropertiesRequest request)
		{
			XmlPropertyManager store = GetStore(request.OwnerId);
			store.RemoveProperties(request.Data);
			Flush(store);
			return new Proxy.ActivityResponse { Data = true, Header = request.Header };
		}

		private string GetFolder(string ownerId)
		{
			return string.IsNullOrEmpty(ownerId) ? _Folder : Path.Combine(_Folder, ownerId);
		}

		private XmlPropertyManager GetStore(string ownerId)
		{
			string folder = GetFolder(ownerId);
			XmlPropertyManager store;
			if (!_Stores.TryGetValue(folder, out store))
			{
				store = new XmlPropertyManager(folder);
				store.Load();
				_Stores.Add(folder, store);
			}
			return store;
		}

		/// <summary>
		/// Writes the store's files; a failed write goes back to the client as the declared fault.
		/// </summary>
		private static void Flush(XmlPropertyManager store)
		{
			List<Exception> errors;
			if (!store.Flush(out errors))
			{
				throw new FaultException<Proxy.ServiceRequestFault>(new Proxy.ServiceRequestFault(), errors[0].Message);
			}
		}

		private static Proxy.PropertyActivityResponse Reply(Property property, Proxy.ServiceMessageHeader header)
		{
			return new Proxy.PropertyActivityResponse { Data = property == null ? null : new Proxy.Property(property), Header = header };
		}
	}
}
