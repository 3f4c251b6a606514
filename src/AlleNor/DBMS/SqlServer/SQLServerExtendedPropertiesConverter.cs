using System;

using System.Collections.Generic;
using AlleNor.DBMS.Configuration;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using AlleNor.DBMS.MetaData;
using AlleNor.Collections.Extensions;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// Given any object in the tree, if the extended properties are set in MS SQL
	/// in the correct way, we can read the extended properties and convert them to 
	/// configuration properties correctly
	/// </summary>
	public class SQLServerExtendedPropertiesConverter
	{
		/// <summary>
		/// This field is never assigned in the shown code; the converter works through _DbObjects.
		/// </summary>
		private string _ConnectionString = null;
		private DatabaseObjects _DbObjects = null;
		/// <summary>
		/// The counter increases across every call on this instance, so a second
		/// GetAllExtendedProperties call continues the numbering instead of starting from 0.
		/// </summary>
		private int _SequenceId = 0;
		/// <summary>
		/// This default is replaced by any non-null prefix the constructor receives. An empty
		/// prefix matches every non-empty name.
		/// </summary>
		private string _EPPrefix = "Oxy_";

		#region CTors
		/// <summary>
		/// C Tor
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="extendedPropertyPrefix">the prefix to all target Extended Properties give null to use the default prefix</param>
		public SQLServerExtendedPropertiesConverter(string connectionString, string extendedPropertyPrefix)
		{
			AlleNor.InputValidator.ArgumentNullOrEmptyCheck(connectionString, "connectionString");

			// Connects through DatabaseObjects at construction time, so an unreachable server
			// fails here rather than on the first read.
			this._DbObjects = new DatabaseObjects(connectionString);
			
			if (extendedPropertyPrefix != null)
			{
				this._EPPrefix = extendedPropertyPrefix;
			}
		}
		#endregion

		/// <summary>
		/// Get all properties that are valid target extended properties
		/// </summary>
		/// <returns>A list of all the extended properties on all parts of the database- if the names are as we expect</returns>
		public List<PropertyActivityInfo> GetAllExtendedProperties()
		{
			// Only tables and their columns are scanned; views and procedures are not.
			List<PropertyActivityInfo> props = new List<PropertyActivityInfo>(100);
			this.GetTableAndColumnExtendedProperties(props);
			return props;
		}

		#region private methods

		/// <summary>
		/// Get all extended properties for tables and columns
		/// </summary>
		/// <param name="props">the result set</param>
		private void GetTableAndColumnExtendedProperties(List<PropertyActivityInfo> props)
		{
			List<Table> tables = new List<Table>(_DbObjects.Tables.Values);
			tables.ForEach(delegate(Table p)
			{
				// A table's own properties are added before its columns' properties, so each table
				// comes first in the sequence order, followed by its columns.
				GetProperties(p, DatabaseObjectsProvider.GetSchemaQualifiedName(p), null, props);

				GetColumnExtendedProperties(p, props);
			});
		}

		/// <summary>
		/// Get all extedned properties for the columns of a table
		/// </summary>
		/// <param name="table">The owner table</param>
		/// <param name="props">the result set</param>
		private void GetColumnExtendedProperties(Table table, List<PropertyActivityInfo> props)
		{
			List<Column> columns = new List<Column>(table.Columns.ConvertToArray<Column>());
			columns.ForEach(delegate(Column p)
			{
				// Column properties use the owning table's schema-qualified name as the object
				// name and the column name as the sub-object name.
				GetProperties(p, DatabaseObjectsProvider.GetSchemaQualifiedName(table), p.Name, props);
			});
		}

		/// <summary>
		/// Get the ep from any object that can hold the properties
		/// </summary>
		/// <param name="target">the target object, to get the properties from.</param>
		/// <param name="tableName">The name of the table owner, MUST be schema qualified if the table has a non default schema</param>
		/// <param name="columnName">The name of the column owner, if the ep is a property of the column</param>
		/// <param name="props">the result set</param>
		private void GetProperties(IExtendedProperties target,
									string tableName,
									string columnName, List<PropertyActivityInfo> props)
		{
			// do nothing if we have nulls
			if (target == null || target.ExtendedProperties == null) 
			{ 	return; }

			// An empty column name is treated the same as null, so the property is recorded
			// against the table.
			bool isColumnEp = false;
			if ( ! String.IsNullOrEmpty(columnName) )
			{ 	isColumnEp = true; }

			foreach(ExtendedProperty ep in target.ExtendedProperties)
			{
				string epName = ep.Name;
				// The prefix check is ordinal-free StartsWith with the current culture and is
				// case-sensitive.
				if (this.IsTargetExtendedProperty(epName))
				{
					PropertyActivityInfo prop = new PropertyActivityInfo();

					// now that we know we have a valid Ep, name and value
					// create and popualte the Property Value object
					// Name = EP Name
					// value = ep Value
					// table = owner table name
					// column = owner column name if exists

					prop.Name = epName;
					prop.ObjectName = tableName;

					if (isColumnEp)
					{	prop.SubObjectName = columnName; }

					prop.ActivityType = ActivityTypes.Final;
					// A property with a null value throws here.
					prop.TextValue = ep.Value.ToString(); // convert to SQL_Variant in db layer

					prop.CatalogName = this._DbObjects.DBProvider.ActiveDBName;
					// The server is taken from TrueServerName, while the collections above use
					// ActiveServerName.
					prop.ServerName = this._DbObjects.DBProvider.TrueServerName;

					// Post-increment: the first property found gets 0.
					prop.SequenceId = this._SequenceId++;	// to keep track of the sequence if needed

					// Add the discovered property
					props.Add(prop);
				}
			} // end foreach ep

		} // end get

		/// <summary>
		/// Check if an EP tag is a target tag
		/// </summary>
		/// <param name="epName">The name of the EP tag</param>
		/// <returns>Yes if the Ep name starts with the prefix</returns>
		private bool IsTargetExtendedProperty(string epName)
		{
			bool isTargetEp = false;
			// do nnot attempt to anything on an empty or null value
			if ( ! String.IsNullOrEmpty(epName) )
			{
				// An empty or null name is never a target.
				isTargetEp = epName.StartsWith(this._EPPrefix);
			}

			return isTargetEp;
		}

		#endregion

	} // end Class SQLServerExtendedPropertiesConverter
}
