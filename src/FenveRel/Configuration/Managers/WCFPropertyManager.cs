/*
 * Implements both property-manager interfaces by forwarding every read, save and remove to a
 * service agent built from an endpoint name and a service URL. The server, catalog and object
 * helpers funnel into the five-part GetProperty or the eight-argument SaveProperty, passing null
 * for each level below the one they address. Nothing is cached locally, so Load does nothing,
 * Flush reports success and HasPendingChanges is always false. Only an instance built with the
 * two-argument constructor has an agent to forward to.
 */
using System;
using System.Collections.Generic;
using AlleNor.DBMS.Configuration;
using System.Reflection;

namespace FenveRel.Configuration.Managers
{

	/// <summary>
	/// Summary description for WCFPropertyManager.
	/// </summary>
	public class WCFPropertyManager : IPropertyManagerServer, IPropertyManager
	{
		#region Private Variables

		/// <summary>
		/// Assigned only by the two-argument constructor and never replaced; after the
		/// parameterless constructor it stays null.
		/// </summary>
		private ServiceAgentOCGDbObjs _ServiceAgent;

		#endregion

		#region Configuration Provider Support Code

		#region IsValid

		private string _ConfigurationName;

		private string _StoreLocation;

		/// <summary>
		/// True only after the two-argument constructor has created the service agent.
		/// </summary>
		private bool _IsValid;

		public bool IsValid
		{
			get
			{
				return this._IsValid;
			}
		}

		#endregion

		#region ConfigurationName

		public string ConfigurationName
		{
			get
			{
				return _ConfigurationName;
			}
			set
			{
				// The name is fixed at construction from the endpoint name, so any assignment
				// throws instead of being ignored.
				throw new System.InvalidOperationException("ConfigurationName is readonly for a WCFPropertyManager");
			}
		}

		#endregion

		#region StoreLocation

		public string StoreLocation
		{
			get
			{
				return _StoreLocation;
			}
			set
			{
				// Reports the service URL given at construction; assignment throws for the same
				// reason as ConfigurationName.
				throw new System.InvalidOperationException("StoreLocation is readonly for a WCFPropertyManager");
			}
		}

		#endregion

		#region HasPendingChanges

		public bool HasPendingChanges
		{
			get
			{
				// Save hands activities straight to the service agent, so there is never a local
				// backlog to report.
				return false;
			}
		}

		#endregion

		#endregion

		#region Constructors

		public WCFPropertyManager() 
		{
			// No agent is created here, so any forwarding method called on this instance
			// dereferences a null field.
			_IsValid = false;
		}

		public WCFPropertyManager(string endPointName, string serviceUrl) 
		{
			// The same two arguments that build the agent are kept and reported back as
			// ConfigurationName and StoreLocation.
			_ServiceAgent = new ServiceAgentOCGDbObjs(endPointName, serviceUrl);
			_ConfigurationName = endPointName;
			_StoreLocation = serviceUrl;
			_IsValid = true;
		}

		#endregion

		#region Save

		public bool Save(IList<PropertyActivityInfo> activities)
		{
			return _ServiceAgent.Save(activities);
		}

		#endregion

		#region Read

		public string Read(string objectName, string ownerId)
		{
			return _ServiceAgent.Read(objectName, ownerId);
		}

		#endregion

		#region CreateOwner

		public string CreateOwner(string ownerName)
		{
			return _ServiceAgent.CreateOwner(ownerName);
		}

		#endregion

		#region Flush

		public bool Flush(out List<Exception> errors)
		{
			// Callers get null rather than an empty list, so they must null-check before reading
			// errors.
			errors = null;
			return true;
		}

		#endregion

		#region Load

		public void Load()
		{
			// Nothing is held locally: every read goes to the service.
		}

		#endregion

		#region Initialize

		public void Initialize()
		{
			throw new NotImplementedException();
		}

		#endregion

		#region GetProperty

		public Property GetProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
		{
			return _ServiceAgent.GetProperty(serverName, catalogName, objectName, subObjectName, propertyName);
		}

		#endregion

		#region GetPropertyById

		public Property GetProperty(int membershipId)
		{
			// The integer overload goes to the agent's id lookup rather than the name path.
			return _ServiceAgent.GetPropertyById(membershipId);
		}

		#endregion

		#region GetServerProperty

		public Property GetServerProperty(string serverName, string propertyName)
		{
			// Server scope leaves catalog, object and sub-object null; GetServerProperty("srv",
			// "Timeout") becomes GetProperty("srv", null, null, null, "Timeout").
			return GetProperty(serverName, null, null, null, propertyName);
		}

		#endregion

		#region GetCatalogProperty

		public Property GetCatalogProperty(string serverName, string catalogName,
			string propertyName)
		{
			return GetProperty(serverName, catalogName, null, null, propertyName);
		}

		#endregion

		#region GetObjectProperty

		public Property GetObjectProperty(string serverName, string catalogName,
			string objectName, string propertyName)
		{
			return GetProperty(serverName, catalogName, objectName, null, propertyName);
		}

		#endregion

		#region SaveProperty

		public Property SaveProperty(
			int id,
			string textValue,
			byte[] binaryValue,
			string description
			)
		{
			// Addresses the property only by id, so no server, catalog or object names travel with
			// the save.
			return _ServiceAgent.SaveProperty(id, textValue, binaryValue, description);
		}

		public Property SaveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
		{
			return _ServiceAgent.SaveProperty(serverName, catalogName, objectName, subObjectName, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
		}

		#endregion

		#region SaveServerProperty

		public Property SaveServerProperty(
			string serverName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue)
		{
			// Same null pattern as the getters: only the server level and property name are sent.
			return SaveProperty(serverName, null, null, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
		}

		#endregion

		#region SaveCatalogProperty

		public Property SaveCatalogProperty(string serverName, string catalogName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
		{
			return SaveProperty(serverName, catalogName, null, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
		}

		#endregion

		#region SaveObjectProperty

		public Property SaveObjectProperty(
			string serverName,
			string catalogName,
			string objectName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue)
		{
			// Only the sub-object level is null here, so the save targets the object itself.
			return SaveProperty(serverName, catalogName, objectName, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
		}

		#endregion

		#region RemoveProperty

		public Property RemoveProperty(int id)
		{
			return _ServiceAgent.RemoveProperty(id);
		}

		public Property RemoveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
		{
			return _ServiceAgent.RemoveProperty(serverName, catalogName, objectName, subObjectName, propertyName);
		}

		#endregion

		#region GetProperties

		public List<Property> GetProperties(string serverName, string catalogName, string objectName, string subObjectName)
		{
			// Null arguments are passed through unchanged to the agent.
			return _ServiceAgent.GetProperties(serverName, catalogName, objectName, subObjectName);
		}

		#endregion

		#region RemoveProperties

		public void RemoveProperties(int[] ids)
		{
			_ServiceAgent.RemoveProperties(ids);
		}

		#endregion
	}
}
