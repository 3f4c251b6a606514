using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Microsoft.SqlServer.Management.Smo;

using AlleNor;
using AlleNor.Modelling;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.SqlServer.Extensions
{
	#region DMS OAth
	public static class ExtensionMethods
	{
		#region Configuraiton
		/// <summary>
		/// Get all properties of this object, as defined in the configuration database
		/// </summary>
		/// <param name="dbObject">the target db object</param>
		/// <param name="parent">The parent of the column</param>
		/// <param name="dbObjectProvider">The provider object that contains the active server and database names</param>
		/// <param name="propertyManager">The property manager that is in charge of getting teh properties</param>
		/// <returns>The list of properties as sotred in the current configuration database</returns>
		public static List<Property> GetConfigurationProperties(this Column dbObject, 
																TableViewBase parent,
																DatabaseObjectsProvider dbObjectProvider,
																IPropertyManager propertyManager)
		{
			// The column itself is not checked here. A null column throws when its Name is read
			// below.
			InputValidator.ArgumentNullCheck(parent, "parent");
			InputValidator.ArgumentNullCheck(dbObjectProvider, "dbObjectProvider");
			InputValidator.ArgumentNullCheck(propertyManager, "propertyManager");

			string server = dbObjectProvider.ActiveServerName;
			string db = dbObjectProvider.ActiveDBName;
			// The parent name is always built as "schema.name", for example "dbo.Orders", whatever
			// the default schema is.
			string tbl = parent.Schema + "." + parent.Name;
			string name = dbObject.Name;
			// The column name is passed as the sub-object key. The overload for whole objects
			// passes null here instead.
			List<Property> properties = propertyManager.GetProperties(server, db, tbl, name);

			return properties;
		}

		/// <summary>
		/// Get all properties of this object, as defined in the configuration database
		/// </summary>
		/// <param name="dbObject">the target db object</param>
		/// <param name="dbObjectProvider">The provider object that contains the active server and database names</param>
		/// <param name="propertyManager">The property manager that is in charge of getting teh properties</param>
		/// <returns>The list of properties as sotred in the current configuration database</returns>
		public static List<Property> GetConfigurationProperties(this ScriptSchemaObjectBase dbObject,
																DatabaseObjectsProvider dbObjectProvider,
																IPropertyManager propertyManager)
		{
			InputValidator.ArgumentNullCheck(dbObjectProvider, "dbObjectProvider");
			InputValidator.ArgumentNullCheck(propertyManager, "propertyManager");

			string server = dbObjectProvider.ActiveServerName;
			string db = dbObjectProvider.ActiveDBName;
			string fullName = DatabaseObjectsProvider.GetSchemaQualifiedName(dbObject);

			// A null sub-object name means the properties of the object itself are requested, not
			// those of one of its columns.
			List<Property> properties = propertyManager.GetProperties(server, db, fullName, null);

			return properties;
		} 
		#endregion
		/// <summary>
		/// Convert a single configuration property to a processing request
		/// </summary>
		/// <param name="objectProperty">Property the target is interested in</param>
		/// <param name="target">the target that will process teh requests. E.g. SP</param>
		/// <returns>a Processing request object</returns>
		public static ProcessingRequest Convert(this Property objectProperty, ProcessingRequest.Targets target)
		{
			if (objectProperty == null) { return null; }

			ProcessingRequest request;
			// A property whose name does not yield a processed extended-property name gives null
			// instead of a request.
			string ep = ProcessingRequest.ProcessExtendedPropertyName(objectProperty.Name);

			if ( ! String.IsNullOrEmpty(ep) )
			{
				ProcessingRequest.Types type = ProcessingRequest.GetType(ep);

				// The value is passed twice: once converted to text by
				// GetExtendedPropertyValueAsString and once as the raw TextValue.
				request = new ProcessingRequest(ep,
												ProcessingRequest.GetExtendedPropertyValueAsString(objectProperty.TextValue),
												objectProperty.TextValue,
												target,
												type);
			}
			else
			{ request = null; }

			return request;
		}

		/// <summary>
		/// Convert configuration properties to ProcessingRequests
		/// </summary>
		/// <param name="objectProperties">Property list from configuration db</param>
		/// <param name="target">the target that will process teh requests. E.g. SP</param>
		/// <returns>A proper list of ProcessingRequests</returns>
		public static List<ProcessingRequest> Convert(this List<Property> objectProperties, ProcessingRequest.Targets target)
		{
			if (objectProperties == null) { return null; }

			// Null entries in the input list, and properties with no recognised name, both come
			// out as null requests.
			List<ProcessingRequest> requests = objectProperties.ConvertAll<ProcessingRequest>(delegate(Property p) { return p.Convert(target); });

			for (int i = 0; i < requests.Count; i++)
			{
				if (requests[i] == null)
				{
					requests.RemoveAt(i);
					// Stepping the index back after RemoveAt keeps the next element from being
					// skipped. An input with only unrecognised names yields an empty list, not
					// null.
					i--;
				}
			}

			return requests;
		}

		#region Object Converters
		/// <summary>
		/// Convert storeproc to schema info
		/// </summary>
		/// <param name="sp">The stored procedure</param>
		/// <returns>Schema info</returns>
		public static StoredProcedureInfo Convert(this StoredProcedure sp)
		{
			// Only the schema and name parts of the ObjectName are set; its server, database and
			// last part are left null.
			StoredProcedureInfo si = new StoredProcedureInfo()
				{
					Name = new ObjectName(null, null, sp.Schema, sp.Name, null, ObjectName.KnownObjectTypes.StoredProcedure.ToString()),
					Definition = sp.TextBody,
					ActualStoredProcedure = sp
				};

			return si;
		}
		#endregion
	} // end class
	#endregion

} // end namespace
