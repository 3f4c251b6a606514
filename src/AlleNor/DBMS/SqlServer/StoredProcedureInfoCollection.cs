using System;
using System.Collections.Generic;

using AlleNor.DBMS.MetaData;

using Microsoft.SqlServer.Management.Smo;

using System.Xml.Serialization;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// COllection containing schema objects of type stored procedure
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(StoredProcedureInfo))]
	[XmlRoot]
	public class StoredProcedureInfoCollection : ObjectInfoCollection<StoredProcedure>
	{
		#region properties
		/// <summary>
		/// The items
		/// </summary>
		[XmlArrayItem("ObjInfo", typeof(SchemaObjectInfo))]
		[XmlArray]
		[XmlArrayItem("SPInfo", typeof(StoredProcedureInfo))]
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

		#region ctors
		/// <summary>
		/// Default ctor for de serialization
		/// </summary>
		public StoredProcedureInfoCollection()
		{
		}

		/// <summary>
		/// C Tor using the DB objects to generate a list of StoredProcedureInfo objects
		/// </summary>
		/// <param name="allDbObjects">DB Objects container</param>
		/// <param name="baseTableDeterminationDelegate">If provided, this is used to determine the base tables / objects virtlaizaited by the table. IF not provided - nothign is determined</param>
		/// <param name="dependencyType">Identify what type of dependencies this object cares about</param>
		/// <param name="selectionFilters">combination of filters used to select exactly which types of objects we need. Use null or nothing for all types </param>
		public StoredProcedureInfoCollection(DatabaseObjects allDbObjects,
											 ObjectDependencyResolver<StoredProcedure>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate,
											 DependencyTypes dependencyType,
											 params SelectionFilter[] selectionFilters)
			: base(allDbObjects, allDbObjects.StoredProcedures, baseTableDeterminationDelegate, dependencyType, selectionFilters)
		{
			// The base constructor filled Items with plain SchemaObjectInfo objects. Each one is
			// wrapped in place as a StoredProcedureInfo so the XML writes it as an SPInfo element.
			if (this.Items != null)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					// The replacement keeps the same index, so the order set by the base
					// constructor is preserved.
					this.Items[i] = new StoredProcedureInfo(this.Items[i]);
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
		public static void DetermineVirtualizedTable(StoredProcedure dbObj,
													ref ObjectName virtualizedTable,
													ref bool isReadOnly,
													DatabaseObjects dbObjects,
													List<ObjectName> baseObjects)
		{
			// Stored procedures are never virtualized and are always read only. 
			virtualizedTable = null;
			// This always marks stored procedures as read only, unlike tables.
			isReadOnly = true;
		}
		#endregion

		#region static methods
        /// <summary>
        /// Get the entire list of stored procedures to be managed 
        /// </summary>
        /// <param name="dbConnectionString">Connection string of the target database</param>
        /// <returns>The info collection for the stored procedures</returns>
        public static StoredProcedureInfoCollection GetStoredProcedureInfo(string dbConnectionString)
        {
            StoredProcedureInfoCollection spInfo = null;
            // The provider is disposed before return. The wrapped info objects must not depend on
            // the open connection afterwards.
            using (DatabaseObjectsProvider dbProvider = new DatabaseObjectsProvider(dbConnectionString, null))
            {
                DatabaseObjects allDbObjects = new DatabaseObjects(dbProvider);
				// Passes no delegate and no dependency types, so the full unfiltered set of
				// procedures is listed.
				spInfo = new StoredProcedureInfoCollection(allDbObjects, null, DependencyTypes.None);
            }

            return spInfo;
        } 
		#endregion
	}
}
