/*
 * Static helper, one per ObjectName subtype T, that ObjectInfoCollection calls for each selected
 * object to attach dependency data to its SchemaObjectInfo. The nested delegate type carries the
 * per-type rule for choosing a virtualized table.
 */
using System.Collections.Generic;

using AlleNor.Modelling;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	public static class ObjectDependencyResolver<T> where T : ObjectName
	{
		/// <summary>
		/// Both ref parameters let the callback overwrite the caller's values; a callback that
		/// assigns nothing leaves them as they were, as
		/// ViewInfoCollection.DetermineVirtualizedTable does when its test fails.
		/// </summary>
		public delegate void DetermineVirtualizedTableDelegate(T dbObj, ref ObjectName virtualizedTable, ref bool isReadOnly, DatabaseObjects dbObjects, List<ObjectName> baseObjects);

        public static void SetDependencies(T dbObj, SchemaObjectInfo objInfo, DependencyTypes dependencyType, DatabaseObjects dbObjects, DetermineVirtualizedTableDelegate baseTableDeterminationDelegate)
        {
            SetDependencies(dbObj, dbObjects, dependencyType, objInfo, baseTableDeterminationDelegate);
        }

        private static void SetDependencies(T dbObj, DatabaseObjects dbObjects, DependencyTypes dependencyType, SchemaObjectInfo objInfo, DetermineVirtualizedTableDelegate baseTableDeterminationDelegate)
        {
        }

		private static List<ObjectName> GetDependencies(T dbObj, DependencyType dependencyType)
		{
			List<ObjectName> list = new List<ObjectName>();
			return list;
		}
	}
}
