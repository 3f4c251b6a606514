/*
 * Builds serializable lists of SchemaObjectInfo entries for Oracle schema objects. The generic
 * base walks a dictionary of target objects, keeps those whose key passes the SelectionFilter
 * list, wraps each in a SchemaObjectInfo, lets ObjectDependencyResolver set its dependencies, and
 * then records the active server and database names. ViewInfoCollection feeds it the view
 * dictionary and supplies the view rule for the virtualized-table delegate.
 */
using AlleNor.Modelling;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using SD = System.Diagnostics;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using OracleDataAccess = Oracle.DataAccess.Client;

namespace AlleNor.DBMS.Oracle
{
	[Serializable, XmlRoot, XmlInclude(typeof(SchemaObjectInfo))]
	public abstract class ObjectInfoCollection<T> : IObjectInfoCollection where T : ObjectName
	{
		#region Private Memebers

		private string _ServerName = null;
		[XmlAttribute()]
		public string ServerName
		{
			get
			{
				return this._ServerName;
			}
			set
			{
				this._ServerName = value;
			}
		}

		private string _DatabaseName = null;
		[XmlAttribute()]
		public string DatabaseName
		{
			get
			{
				return this._DatabaseName;
			}
			set
			{
				this._DatabaseName = value;
			}
		}

		/// <summary>
		/// Starts as an empty list so the building constructor can add to it directly; each item is
		/// written as an OI element.
		/// </summary>
		private List<SchemaObjectInfo> _Items = new List<SchemaObjectInfo>();
		[XmlArray()]
		[XmlArrayItem(typeof(SchemaObjectInfo), ElementName = "OI")]
		public virtual List<SchemaObjectInfo> Items
		{
			get
			{
				return this._Items;
			}
			set
			{
				this._Items = value;
			}
		}

		/// <summary>
		/// Exposes the same list as Items through the non-generic IList; XmlIgnore keeps it from
		/// being serialized a second time.
		/// </summary>
		[XmlIgnore()]
		public IList Collection
		{
			get
			{
				return this.Items;
			}
		}
		#endregion

		public ObjectInfoCollection(DatabaseObjects allDbObjects, Dictionary<ObjectName, T> targetObjects, ObjectDependencyResolver<T>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate, DependencyTypes dependencyType, params SelectionFilter[] filters)
        {
			// Only allDbObjects is checked, and it is reported under the name "dbObjects"; a null
			// targetObjects fails in the foreach.
			InputValidator.ArgumentNullCheck(allDbObjects, "dbObjects");
            SchemaObjectInfo objInfo;
            foreach (KeyValuePair<ObjectName, T> de in targetObjects)
            {
                // Filtering uses the dictionary key's string form, not the object itself.
                if (SelectionFilter.IsIncluded(de.Key.ToString(), filters))
                {
                    objInfo = new SchemaObjectInfo(DatabaseObjects.GetObjectName(de.Value));
                    ObjectDependencyResolver<T>.SetDependencies(de.Value, objInfo, dependencyType, allDbObjects, baseTableDeterminationDelegate);
                    this.Items.Add(objInfo);
                }
            }
            // These names are read after the loop, so a collection with no matching objects still
            // carries its server and database names.
            this._ServerName = allDbObjects.DBProvider.ActiveServerName;
            this._DatabaseName = allDbObjects.DBProvider.ActiveDBName;
        }

		/// <summary>
		/// Parameterless constructor for XmlSerializer, which fills the properties after
		/// construction.
		/// </summary>
		public ObjectInfoCollection()
		{
		}

        /// <summary>
        /// Copies source into an ArrayList, then casts each element to T; a null element becomes a
        /// null entry, and an element of another type throws InvalidCastException.
        /// </summary>
        public static T[] ConvertToArray(ICollection source)
        {
            return Array.ConvertAll<object, T>(new System.Collections.ArrayList(source).ToArray(),
                new Converter<object, T>(delegate(object o) { return (T)o;}));
       }
	}

	[Serializable, XmlRoot]
	public class ViewInfoCollection : ObjectInfoCollection<OracleView>
	{
		#region Constructors

		public ViewInfoCollection()
            : base()
        {
        }

		public ViewInfoCollection(DatabaseObjects allDbObjects, ObjectDependencyResolver<OracleView>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate, DependencyTypes dependencyType, params SelectionFilter[] selectionFilters)
			: base(allDbObjects, allDbObjects.Views, baseTableDeterminationDelegate, dependencyType, selectionFilters)
		{
		}

		#endregion

		public static void DetermineVirtualizedTable(OracleView dbObj, ref ObjectName virtualizedTable, ref bool isReadOnly, DatabaseObjects dbObjects, List<ObjectName> baseObjects)
		{
			// Only a single base object whose ObjectType is exactly "TABLE" sets the result, and
			// the ordinal comparison means case must match. One base table becomes the virtualized
			// table and the view is marked writable. Two tables, a single view, or "table" in
			// lower case leave both ref values unchanged.
			if (baseObjects.Count == 1)
			{
				if (baseObjects[0].ObjectType.Equals("TABLE", StringComparison.Ordinal))
				{
					virtualizedTable = baseObjects[0];
					isReadOnly = false;
				}
			}
		}
	}
}
