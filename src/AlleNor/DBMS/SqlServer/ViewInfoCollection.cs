using System;
using System.Collections.Generic;

using AlleNor.DBMS.MetaData;

using Microsoft.SqlServer.Management.Smo;

using System.Xml.Serialization;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// COllection containing schema objects of type view
	/// </summary>
	[Serializable]
	[XmlRoot]
	public class ViewInfoCollection : ObjectInfoCollection<View>
	{
		#region properties
		/// <summary>
		/// The items
		/// </summary>
		[XmlArrayItem("ObjInfo", typeof(SchemaObjectInfo))]
		[XmlArray]
		[XmlArrayItem("SPInfo", typeof(ViewInfo))]
		public override List<SchemaObjectInfo> Items
		{
			set
			{
				base.Items = value;
			}
			get
			{
				return base.Items;
			}
		} // end prop
		#endregion

		#region CTors
		/// <summary>
		/// Default ctor for de serialization
		/// </summary>
		public ViewInfoCollection()
		{
		}

		/// <summary>
		/// C Tor using the DB objects to generate a list of ViewInfo objects
		/// </summary>
		/// <param name="allDbObjects">DB Objects container</param>
		/// <param name="baseTableDeterminationDelegate">If provided, this is used to determine the base tables / objects virtlaizaited by the table. IF not provided - nothign is determined</param>
		/// <param name="dependencyType">Identify what type of dependencies this object cares about</param>
		/// <param name="selectionFilters">combination of filters used to select exactly which types of objects we need. Use null or nothing for all types </param>
		public ViewInfoCollection(DatabaseObjects allDbObjects,
								  ObjectDependencyResolver<View>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate,
								  DependencyTypes dependencyType,
								  params SelectionFilter[] selectionFilters)
			: base(allDbObjects, allDbObjects.Views, baseTableDeterminationDelegate, dependencyType, selectionFilters)
		{
			// Each plain item is replaced by a ViewInfo so that the XML writes it as an SPInfo
			// element.
			if (this.Items != null)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i] = new ViewInfo(this.Items[i]);
				}
			}
		}
		#endregion

		#region Interface callback Determine VirtStored table

		/// <summary>
		/// Given collection of base objects, see if one of the IMPLICIT dependencis / virtualized table
		/// An implicit dependency is a reference to a table hiddem within a SP body, that SG cannot explain
		/// E.g. the table itself does not have a reference to any other table.
		/// </summary>
		/// <param name="dbObj">table in the tree to be populated</param>
		/// <param name="virtualizedTable">outp[ut . The implicit dependencis / virtualized base objet, the table dpends on</param>
		/// <param name="isReadOnly">Out parameter: Is the treee viewable only, or user can manipule e.g. update rows from a name??</param>
		/// <param name="dbObjects">Schemaa db objects</param>
		/// <param name="baseObjects">the base objects the table is directly dependent on - baswed on database indicated references</param>
		public static void DetermineVirtualizedTable(View dbObj,
													ref ObjectName virtualizedTable,
													ref bool isReadOnly,
													DatabaseObjects dbObjects,
													List<ObjectName> baseObjects)
		{
			// if ONLY 1 Table Based selected - use it, else, leave null and have the user index it manually.
			if (baseObjects.Count == 1)
			{
				// A view maps to a virtualized table only when it has exactly one base object and
				// that object's type is exactly "Table" (ordinal, case-sensitive). In every other
				// case both ref arguments are left unchanged.
				ObjectName baseObj = baseObjects[0];
				// A view whose single base object is another view or a function gets no
				// virtualized table.
				if (baseObj.ObjectType.Equals("Table", StringComparison.Ordinal))
				{
					virtualizedTable = baseObjects[0];
					isReadOnly = false;
				}
			}
		}
		#endregion

		#region static methods
        /// <summary>
        /// Get the entire list of views to be managed 
        /// </summary>
        /// <param name="dbConnectionString">Connection string of the target database</param>
        /// <returns>The info collection for the views</returns>
        public static ViewInfoCollection GetViewInfo(string dbConnectionString)
        {
            ViewInfoCollection viewsInfo = null;
            // The provider is disposed before the collection is returned.
            using (DatabaseObjectsProvider dbProvider = new DatabaseObjectsProvider(dbConnectionString, null))
            {
                DatabaseObjects allDbObjects = new DatabaseObjects(dbProvider);
				// With no delegate passed, DetermineVirtualizedTable is not used by this path.
				viewsInfo = new ViewInfoCollection(allDbObjects, null, DependencyTypes.None);
            }

            return viewsInfo;
        } 
		#endregion
	}
}
