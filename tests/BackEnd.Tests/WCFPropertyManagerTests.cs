/*
 * Tests the WCF property manager against a DbObjectsConfig service hosted in the test process. The
 * constructor finds a free loopback port, opens the service there over a temporary folder, and
 * Dispose closes the host and deletes the folder. CreateManager loads the manager type by name and
 * points it at the service URL, so every call goes to the service over HTTP. One test saves, reads
 * and removes single properties; the other sends a batch of cached activities.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.Configuration.Managers;
using FenveRel.Configuration.Services;
using Xunit;

namespace BackEnd.Tests
{
	public class WCFPropertyManagerTests : IDisposable
	{
		private readonly string _Folder = Path.Combine(Path.GetTempPath(), "wcfpm-" + Guid.NewGuid().ToString("N"));
		private readonly string _Url;
		private readonly ServiceHost _Host;

		public WCFPropertyManagerTests()
		{
			// Port 0 lets the operating system pick a free port; it is read back and released
			// before the host takes it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			_Url = "http://127.0.0.1:" + port + "/DbObjectsConfig/";
			// The host stays open for the whole test, until Dispose closes it.
			_Host = DbObjectsConfig.Open(_Folder, _Url);
		}

		public void Dispose()
		{
			_Host.Close();
			if (Directory.Exists(_Folder))
				Directory.Delete(_Folder, true);
		}

		// As GenerationSession.CreatePropertyManager builds it for Sibling/SiblingCached: the type
		// named by Configuration.ConfigurationPersistanceCachedServerManager, with the endpoint name
		// and the service url, then Load().
		private IPropertyManager CreateManager()
		{
			Type type = Type.GetType("FenveRel.Configuration.Managers.WCFPropertyManager, AlleNor.Modelling");
			// Arguments are the endpoint name, here null, and the service URL.
			IPropertyManager manager = (IPropertyManager)AlleNor.MetaDataOperations.InvocationUtil.CreateInstance(type, new object[] { null, _Url });
			manager.Load();
			return manager;
		}

		[Fact]
		public void SavedPropertyIsReadBackAndRemovedThroughTheService()
		{
			IPropertyManager manager = CreateManager();

			// The object-level property has no column and carries the description "entity"; the
			// column property on Id also carries binary data.
			manager.SaveObjectProperty("SRV", "Shop", "dbo.Orders", "Oxy_EntityName", "entity", "Order", null);
			Property saved = manager.SaveProperty("SRV", "Shop", "dbo.Orders", "Id", "Oxy_FieldName", null, "OrderId", new byte[] { 1, 2 });

			Property read = manager.GetProperty("SRV", "Shop", "dbo.Orders", "Id", "Oxy_FieldName");
			Assert.Equal("OrderId", read.TextValue);
			Assert.Equal(new byte[] { 1, 2 }, read.BinaryValue);
			// Looking the property up by its MembershipId returns the same property.
			Assert.Equal(saved.MembershipId, manager.GetProperty(saved.MembershipId).MembershipId);
			// With a null column only object-level properties come back: the one entity name, not
			// the Id column property.
			Assert.Equal("entity", manager.GetProperties("SRV", "Shop", "dbo.Orders", null).Single().Description);

			// RemoveProperty returns the removed property; reading it afterwards gives null.
			Assert.Equal("Oxy_FieldName", manager.RemoveProperty("SRV", "Shop", "dbo.Orders", "Id", "Oxy_FieldName").Name);
			Assert.Null(manager.GetProperty("SRV", "Shop", "dbo.Orders", "Id", "Oxy_FieldName"));
		}

		[Fact]
		public void CachedActivitiesAreSavedInSequence()
		{
			PropertyActivityManager cache = new PropertyActivityManager();
			// Oxy_Cacheable is saved twice, first false and then true, around another property.
			cache.Add(Activity("Oxy_Cacheable", "false"));
			cache.Add(Activity("Oxy_EntityName", "Order"));
			cache.Add(Activity("Oxy_Cacheable", "true"));

			// handed over last first: the service applies them by their sequence numbers
			var activities = cache.GetActivities();
			activities.Reverse();
			IPropertyManager manager = CreateManager();
			Assert.True(manager.Save(activities));

			var saved = manager.GetProperties("SRV", "Shop", "dbo.Orders", null).ToDictionary(p => p.Name, p => p.TextValue);
			// The two saves of Oxy_Cacheable collapse into one entry, and the later value "true"
			// wins even though it was handed over first.
			Assert.Equal(2, saved.Count);
			Assert.Equal("true", saved["Oxy_Cacheable"]);
			Assert.Equal("Order", saved["Oxy_EntityName"]);
		}

		private static PropertyActivityInfo Activity(string name, string value)
		{
			// Every activity is a Save on the same server, catalog and object, so they differ only
			// in name and value.
			return new PropertyActivityInfo { ServerName = "SRV", CatalogName = "Shop", ObjectName = "dbo.Orders", Name = name, TextValue = value, ActivityType = ActivityTypes.Save };
		}
	}
}
