using System;
using System.Collections.Generic;

using AlleNor.DBMS.MetaData;

using Microsoft.SqlServer.Management.Smo;

using System.Xml.Serialization;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// COllection containing schema objects of type table
	/// </summary>
	[Serializable]
	[XmlRoot]
	public class TableInfoCollection : ObjectInfoCollection<Table>
	{
		#region CTors
		/// <summary>
		/// Default ctor for de serialization
		/// </summary>
		public TableInfoCollection()
		{
		}

		/// <summary>
		/// C Tor using the DB objects to generate a list of TableInfo objects
		/// </summary>
		/// <param name="allDbObjects">DB Objects container</param>
		/// <param name="baseTableDeterminationDelegate">If provided, this is used to determine the base tables / objects virtlaizaited by the table. IF not provided - nothign is determined</param>
		/// <param name="dependencyType">Identify what type of dependencies this object cares about</param>
		/// <param name="selectionFilters">combination of filters used to select exactly which types of objects we need. Use null or nothing for all types </param>
		public TableInfoCollection(DatabaseObjects allDbObjects, 
									ObjectDependencyResolver<Table>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate,
									DependencyTypes dependencyType,
									params SelectionFilter[] selectionFilters) : base(allDbObjects, allDbObjects.Tables, baseTableDeterminationDelegate, dependencyType, selectionFilters)
		{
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
		public static void DetermineVirtualizedTable(Table dbObj, 
													ref ObjectName virtualizedTable,
													ref bool isReadOnly,
													DatabaseObjects dbObjects,
													List<ObjectName> baseObjects)
		{
			// Tables are never virtualized or read only. 
			// all base objects are actaully real dependecoes
			virtualizedTable = null;
			// Tables always come back as editable, whatever their base objects are.
			isReadOnly = false;
		}
		#endregion


		#region static methods
        /// <summary>
        /// Get the entire list of tables to be managed 
        /// </summary>
        /// <param name="dbConnectionString">Connection string of the target database</param>
        /// <returns>The info collection for the tables</returns>
        public static TableInfoCollection GetTableInfo(string dbConnectionString)
        {
            TableInfoCollection tablesInfo = null;
            // The provider is disposed once the collection is built. The returned collection holds
            // names and dependency data, so it stays usable after disposal.
            using (DatabaseObjectsProvider dbProvider = new DatabaseObjectsProvider(dbConnectionString, null))
            {
                DatabaseObjects allDbObjects = new DatabaseObjects(dbProvider);
                // No delegate is passed and DependencyTypes.None is used, so no virtualized tables
                // are determined here.
                tablesInfo = new TableInfoCollection(allDbObjects, null, DependencyTypes.None);
            }

            // This returns null only if the constructor throws before the assignment; an exception
            // is not caught here, so it propagates to the caller.
            return tablesInfo;
        } 
		#endregion
	}
}
