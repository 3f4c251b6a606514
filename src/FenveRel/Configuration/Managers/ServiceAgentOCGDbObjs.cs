/*
 * Holds one client, built in the constructor and reused by every call, and one header object
 * passed by ref on each call. Calls that name a property by server, catalog, object, sub-object
 * and property name pack those names into a PropertyActivityInfo through GetData; calls by id send
 * the int directly. Save calls add the values through Set before sending.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AlleNor.DBMS.Configuration;

namespace FenveRel.Configuration.Managers
{
	/// <summary>
	/// WCFPropertyManager's side of the configuration service: turns names and values into the
	/// requests of the generated DbObjectsConfigClient and hands back what the service answers.
	/// Calls carry no owner or session id, except Read, which names the owner.
	/// </summary>
	public class ServiceAgentOCGDbObjs
	{
		private OCGDbObjs.DbObjectsConfigClient _Client;

		/// <summary>
		/// Passed by ref on every call, so a header the client writes back replaces this one for
		/// the next call.
		/// </summary>
		private OCGDbObjs.ServiceMessageHeader _Header = new OCGDbObjs.ServiceMessageHeader();

		/// <summary>
		/// With an endpoint name the client takes that endpoint configuration from the config file;
		/// without one it talks basic HTTP to serviceUrl.
		/// </summary>
		public ServiceAgentOCGDbObjs(string endPointName, string serviceUrl)
		{
			// string.IsNullOrEmpty treats null and "" alike, so both take the basic HTTP branch.
			_Client = string.IsNullOrEmpty(endPointName)
				? new OCGDbObjs.DbObjectsConfigClient(new BasicHttpBinding(), new EndpointAddress(serviceUrl))
				: new OCGDbObjs.DbObjectsConfigClient(endPointName, serviceUrl);
		}

		public bool Save(IList<PropertyActivityInfo> activities)
		{
			// Each activity is wrapped in the service-named subclass through its copy constructor;
			// an empty list sends an empty array, and a null list makes Select throw.
			OCGDbObjs.PropertyActivityInfo[] data = activities.Select(a => new OCGDbObjs.PropertyActivityInfo(a)).ToArray();
			return _Client.SaveCachedActivities(data, ref _Header, null, null);
		}

		public string Read(string objectName, string ownerId)
		{
			return _Client.GetObject(new OCGDbObjs.ObjectIdentifier { Name = objectName }, ref _Header, ownerId, null);
		}

		public string CreateOwner(string ownerName)
		{
			// The name goes in through ref, so the returned string is whatever the client leaves
			// in data, which is the name itself if the call leaves it unchanged.
			string data = ownerName;
			_Client.CreateOwner(ref data, ref _Header, null, null);
			return data;
		}

		public Property GetProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
		{
			return _Client.GetProperty(GetData(serverName, catalogName, objectName, subObjectName, propertyName), ref _Header, null, null);
		}

		public Property GetPropertyById(int membershipId)
		{
			return _Client.GetPropertyById(membershipId, ref _Header, null, null);
		}

		public Property SaveProperty(int id, string textValue, byte[] binaryValue, string description)
		{
			// Only MembershipId is set here; the five names stay at their defaults.
			OCGDbObjs.PropertyActivityInfo data = new OCGDbObjs.PropertyActivityInfo();
			data.MembershipId = id;
			data.Set(textValue, binaryValue, description);
			return _Client.SavePropertyById(data, ref _Header, null, null);
		}

		public Property SaveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
		{
			OCGDbObjs.PropertyActivityInfo data = GetData(serverName, catalogName, objectName, subObjectName, propertyName);
			// Set takes text, binary, description, a different order from this overload's
			// parameters.
			data.Set(propertyTextValue, propertyBinaryValue, propertyDescription);
			return _Client.SaveProperty(data, ref _Header, null, null);
		}

		public Property RemoveProperty(int id)
		{
			return _Client.RemovePropertyById(id, ref _Header, null, null);
		}

		public Property RemoveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
		{
			return _Client.RemoveProperty(GetData(serverName, catalogName, objectName, subObjectName, propertyName), ref _Header, null, null);
		}

		public List<Property> GetProperties(string serverName, string catalogName, string objectName, string subObjectName)
		{
			// propertyName is null, so only the four outer names are set; the array answer is
			// copied into a new List.
			return new List<Property>(_Client.GetProperties(GetData(serverName, catalogName, objectName, subObjectName, null), ref _Header, null, null));
		}

		public bool RemoveProperties(int[] ids)
		{
			return _Client.RemoveProperties(ids, ref _Header, null, null);
		}

		private static OCGDbObjs.PropertyActivityInfo GetData(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
		{
			OCGDbObjs.PropertyActivityInfo data = new OCGDbObjs.PropertyActivityInfo();
			data.ServerName = serverName;
			data.CatalogName = catalogName;
			data.ObjectName = objectName;
			data.SubObjectName = subObjectName;
			data.Name = propertyName;
			return data;
		}
	}
}
