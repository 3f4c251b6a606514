/*
 * Extension methods that look up configured properties for Oracle columns and schema objects and
 * turn them into processing requests. Both GetConfigurationProperties overloads build a key from
 * the provider's active server and database names plus a "Schema.SchemaObject" name, then pass it
 * to IPropertyManager.GetProperties. The list Convert overload maps each Property through the
 * single-item Convert and drops the properties that yield no request, so its output is never
 * longer than its input.
 */
using System.Collections.Generic;
using System.Reflection;

using AlleNor.DBMS;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle.Extensions
{
    public static class ExtensionMethods
    {
		/// <summary>
		/// Column-level lookup: the parent table or view supplies the "Schema.SchemaObject" part
		/// and the column name is the fourth key part. dbObject is not passed to InputValidator, so
		/// a null column fails when ColumnName is read.
		/// </summary>
		public static List<Property> GetConfigurationProperties(this OracleColumn dbObject, OracleTableViewBase parent, DatabaseObjectsProvider dbObjectProvider, IPropertyManager propertyManager)
        {
			InputValidator.ArgumentNullCheck(parent, "parent");
			InputValidator.ArgumentNullCheck(dbObjectProvider, "dbObjectProvider");
			InputValidator.ArgumentNullCheck(propertyManager, "propertyManager");

            string serverName = dbObjectProvider.ActiveServerName;
            string databaseName = dbObjectProvider.ActiveDBName;
            // For schema HR and object EMPLOYEES this gives "HR.EMPLOYEES".
            string parentFullName = string.Format("{0}.{1}", parent.Schema, parent.SchemaObject);
            string objFullName = dbObject.ColumnName;
            return propertyManager.GetProperties(serverName, databaseName, parentFullName, objFullName);
        }

		/// <summary>
		/// Object-level lookup: the object's own "Schema.SchemaObject" name is the third key part,
		/// and null is passed where a column name would go.
		/// </summary>
		public static List<Property> GetConfigurationProperties(this ObjectName dbObject, DatabaseObjectsProvider dbObjectProvider, IPropertyManager propertyManager)
		{
			InputValidator.ArgumentNullCheck(dbObjectProvider, "dbObjectProvider");
			InputValidator.ArgumentNullCheck(propertyManager, "propertyManager");
			string serverName = dbObjectProvider.ActiveServerName;
			string databaseName = dbObjectProvider.ActiveDBName;
			string objFullName = string.Format("{0}.{1}", dbObject.Schema, dbObject.SchemaObject);
			return propertyManager.GetProperties(serverName, databaseName, objFullName, null);
		}
		/// <summary>
		/// Returns null for a null property and for one whose name ProcessExtendedPropertyName
		/// reduces to null or empty. Otherwise the request gets that reduced name, its type from
		/// ProcessingRequest.GetType, the target, and TextValue twice: once as converted by
		/// GetExtendedPropertyValueAsString and once as given.
		/// </summary>
		public static ProcessingRequest Convert(this Property objectProperty, ProcessingRequest.Targets target)
		{
			if (objectProperty == null)
				return null;

			ProcessingRequest p;
			string extnName = ProcessingRequest.ProcessExtendedPropertyName(objectProperty.Name);
			if (!string.IsNullOrEmpty(extnName))
			{
				var extnType = ProcessingRequest.GetType(extnName);
				p = new ProcessingRequest(extnName, ProcessingRequest.GetExtendedPropertyValueAsString(objectProperty.TextValue),
					objectProperty.TextValue, target, extnType);
			}
			else
			{
				p = null;
			}
			return p;
		}

		/// <summary>
		/// Returns null for a null list; otherwise it builds a new list and leaves objectProperties
		/// unchanged.
		/// </summary>
		public static List<ProcessingRequest> Convert(this List<Property> objectProperties, ProcessingRequest.Targets target)
		{
			if (objectProperties == null)
				return null;

			// A null entry maps without error, since an extension method can be called on a null
			// receiver and Convert returns null for it.
			List<ProcessingRequest> processingRequests = objectProperties.ConvertAll<ProcessingRequest>(p => p.Convert(target));
			for (int i = 0; i < processingRequests.Count; i++)
			{
				if (processingRequests[i] == null)
				{
					// After RemoveAt the next item shifts into slot i, so i is stepped back to
					// test it: [a, null, null, b] removes at index 1 twice and ends as [a, b].
					processingRequests.RemoveAt(i);
					i--;
				}
			}
			return processingRequests;
		}
	}
}
