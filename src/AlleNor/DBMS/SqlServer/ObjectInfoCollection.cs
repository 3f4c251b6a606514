using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Microsoft.SqlServer.Management.Smo;
using System.Xml.Serialization;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.SqlServer
{
	#region ObjectInfoCollection<T>

	/// <summary>
	/// Collection of objects
	/// </summary>
	/// <typeparam name="T">The type of the element</typeparam>
	[Serializable]
	[XmlInclude(typeof(SchemaObjectInfo))]
	[XmlRoot("ObjectInfo")]
	public abstract class ObjectInfoCollection<T> : IObjectInfoCollection where T : ScriptNameObjectBase
	{
		#region properties
		/// <summary>
		/// Starts as an empty list, so a freshly constructed collection never returns null from
		/// Items. Only an explicit set to null makes GetObjectNames return null.
		/// </summary>
		private List<SchemaObjectInfo> _Items = new List<SchemaObjectInfo>();
		/// <summary>
		/// The items
		/// </summary>
		[XmlArrayItem("OI", typeof(SchemaObjectInfo))]
		[XmlArray] 
		public virtual List<SchemaObjectInfo> Items
		{
			set
			{
				this._Items = value;
			}
			get
			{
				return this._Items;
			}
		} // end prop


		/// <summary>
		/// Excluded from XML so the items are written only once, through the Items array.
		/// </summary>
		[XmlIgnore]
		public System.Collections.IList Collection
		{
			get { return this.Items; }
		}

		#region Database Name
		private string _DatabaseName;
		/// <summary>
		/// The name of the database where the objects come from
		/// </summary>
		[XmlAttribute]
		public string DatabaseName
		{
			set
			{
				this._DatabaseName = value;
			}
			get
			{
				return this._DatabaseName;
			}
		}
		#endregion

		#region Server Name
		private string _ServerName;
		/// <summary>
		/// The name of the server where the objects come from
		/// </summary>
		[XmlAttribute]
		public string ServerName
		{
			set
			{
				this._ServerName = value;
			}
			get
			{
				return this._ServerName;
			}
		}
		#endregion

		#endregion

		#region CTors
		/// <summary>
		/// The container argument is checked for null, but targetObjects is not. A null dictionary
		/// throws on enumeration.
		/// </summary>
		public ObjectInfoCollection(DatabaseObjects allDbObjects,
									Dictionary<ObjectName, T> targetObjects,
									ObjectDependencyResolver<T>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate,
									DependencyTypes dependencyType,
									params SelectionFilter[] filters)

		{
			AlleNor.InputValidator.ArgumentNullCheck(allDbObjects, "dbObjects");

			foreach (KeyValuePair<ObjectName, T> p in targetObjects)
			{
				// A key is added only when SelectionFilter.IsIncluded accepts its name under the
				// given filters.
				bool isIncluded = SelectionFilter.IsIncluded(p.Key.ToString(), filters);

				if (isIncluded)
				{
					// The dependencies are filled in on the new info object before it is added, so
					// every stored item already carries them.
					SchemaObjectInfo item = new SchemaObjectInfo(DatabaseObjects.GetObjectName(p.Value));

					ObjectDependencyResolver<T>.SetDependencies(p.Value, 
																 item, 
																 dependencyType, 
																 allDbObjects, 
																 baseTableDeterminationDelegate);

					this.Items.Add(item);
				}
			}

			// finally set the server and database names
			this._ServerName = allDbObjects.DBProvider.ActiveServerName;
			this._DatabaseName = allDbObjects.DBProvider.ActiveDBName;
		}

		/// <summary>
		/// Default C Tor
		/// </summary>
		public ObjectInfoCollection()
		{
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Get the object names as schema qualifed names list
		/// </summary>
		/// <returns>The list of schema qualified names</returns>
		public List<ObjectName> GetObjectNames()
		{
			// Each entry in the result is the Name of the item at the same position.
			return this._Items == null ? null : this._Items.ConvertAll<ObjectName>(delegate(SchemaObjectInfo oi) { return oi.Name; });
		}

		/// <summary>
		/// Convert an ICollection to an Array of T
		/// </summary>
		/// <param name="source">The source collection</param>
		/// <returns>The collection as an Array</returns>
		public static T[] ConvertToArray(ICollection source)
		{
			// Copies through an ArrayList first so any ICollection can be cast element by element.
			// It throws InvalidCastException if an element is not a T.
			return Array.ConvertAll<object, T>(new ArrayList(source).ToArray(),
												delegate(Object o) { return (T)o; });
		}
		#endregion
	}
	#endregion
}
