/*
 * Specializes ObjectInfoCollection for OracleTable, passing it the Tables of a DatabaseObjects
 * set, and supplies a virtualized-table routine that reports no virtualized table.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
    //Custom collection type to house metadata type binding information 
    //between a source and a database type

    [XmlRoot()]
    [Serializable()]
    public class TableInfoCollection : ObjectInfoCollection<OracleTable>
    {
        /// <summary>
        /// allDbObjects.Tables is read before the base constructor runs, so a null allDbObjects
        /// throws.
        /// </summary>
        public TableInfoCollection(DatabaseObjects allDbObjects
            , ObjectDependencyResolver<OracleTable>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate
            , DependencyTypes dependencyType, params SelectionFilter[] selectionFilters)
            : base(allDbObjects, allDbObjects.Tables, baseTableDeterminationDelegate
            , dependencyType, selectionFilters)
        {
        }
        public TableInfoCollection():base() { }
        /// <summary>
        /// Every call sets virtualizedTable to null and isReadOnly to false, ignoring dbObj,
        /// dbObjects and baseObjects.
        /// </summary>
        public static void DetermineVirtualizedTable(OracleTable dbObj, ref ObjectName virtualizedTable, ref Boolean isReadOnly
            , DatabaseObjects dbObjects, List<ObjectName> baseObjects)
        {
            virtualizedTable = null;
            isReadOnly = false;
        }
    }
}
