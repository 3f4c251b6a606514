using Microsoft.SqlServer.Management.Smo;

using System.Collections.Generic;
using System;

namespace AlleNor.DBMS.SqlServer {
	/// <summary>
	/// Object denpendency resolver for SQL Server objects
	/// </summary>
	/// <typeparam name="T">The SMO object type whose dependencies are resolved</typeparam>
	public static class ObjectDependencyResolver<T> where T : ScriptNameObjectBase {
		/// <summary>
		/// Resolves dependencies
		/// </summary>
		/// <param name="dbObj">The object whose dependencies are resolved</param>
		/// <param name="objInfo">The schema information receiving the dependencies</param>
		/// <param name="dependencyType">Which dependencies to resolve</param>
		/// <param name="dbObjects">The database objects</param>
		/// <param name="baseTableDeterminationDelegate">Optional delegate determining the virtualized table</param>
		public static void SetDependencies(T dbObj, SchemaObjectInfo objInfo, DependencyTypes dependencyType, DatabaseObjects dbObjects, DetermineVirtualizedTableDelegate baseTableDeterminationDelegate) {
			// Forwards to the private overload, taking the SMO server from the provider held by
			// dbObjects, so dbObjects and its DBProvider must be non-null.
			ObjectDependencyResolver<T>.SetDependencies(dbObj, dbObjects, dbObjects.DBProvider.DBServer, dependencyType, objInfo, baseTableDeterminationDelegate);
		}

		/// <summary>
		/// Set dependencies for the specified table
		/// </summary>
		/// <param name="dbObj">
		/// The object whose dependencies are resolved
		/// </param>
		/// <param name="dbObjects">
		/// A <see cref="DatabaseObjects"/>
		/// </param>
		/// <param name="server">
		/// A <see cref="Server"/>
		/// </param>
		/// <param name="dependencyType">Which dependencies to resolve</param>
		/// <param name="objInfo">
		/// A <see cref="SchemaObjectInfo"/>
		/// </param>
		/// <param name="baseTableDeterminationDelegate">Optional delegate determining the virtualized table</param>
		private static void SetDependencies(T dbObj, DatabaseObjects dbObjects, Server server, DependencyTypes dependencyType, SchemaObjectInfo objInfo, DetermineVirtualizedTableDelegate baseTableDeterminationDelegate) {
			// Reset before resolving so RequiredObjects is never null when handed to the delegate,
			// even when only dependents are resolved.
			objInfo.RequiredObjects = new List<ObjectName>();
			// Objects start read-only; only the delegate can clear the flag, so without a delegate
			// the object stays read-only.
			objInfo.IsReadOnly = true;

			DependencyWalker wlkr = new DependencyWalker(server);

			// DependentObjects is left untouched for Required, and RequiredObjects stays the empty
			// list for Dependents.
			switch (dependencyType) {
				case DependencyTypes.Required:
					// In SMO, Parents walks to the objects this one uses, so these are the
					// objects it requires.
					objInfo.RequiredObjects = GetDependencies(dbObj, wlkr, DependencyType.Parents);
					break;
				case DependencyTypes.Dependents:
					// Children walks to the objects that use this one.
					objInfo.DependentObjects = GetDependencies(dbObj, wlkr, DependencyType.Children);
					break;
				case DependencyTypes.Both:
					objInfo.RequiredObjects = GetDependencies(dbObj, wlkr, DependencyType.Parents);
					objInfo.DependentObjects = GetDependencies(dbObj, wlkr, DependencyType.Children);
					break;
			}

			if (baseTableDeterminationDelegate != null) {
				ObjectName vObj = null;
				bool isReadOnly = true;
				// The delegate sees the required objects found above, so dependency resolution has
				// to run first.
				baseTableDeterminationDelegate(dbObj, ref vObj, ref isReadOnly, dbObjects, objInfo.RequiredObjects);

				// A virtualized object is recorded only for views; for other objects any value the
				// delegate sets is dropped, though its read-only answer is still kept.
				if (ObjectName.IsView(objInfo.Name)) {
					objInfo.VirtualizedObject = vObj;
				}

				objInfo.IsReadOnly = isReadOnly;
			}
		}

		/// <summary>
		/// Gets all dependencies for a given <see cref="SqlSmoObject"/>
		/// </summary>
		/// <param name="dbObj">
		/// A <see cref="SqlSmoObject"/> for which to discover dependencies
		/// </param>
		/// <param name="dw">
		/// A <see cref="DependencyWalker"/>
		/// </param>
		/// <param name="dependencyType">
		/// A <see cref="DependencyType"/> specifying whether to search descendants or ancestors
		/// </param>
		/// <returns>
		/// A <see cref="List{T}"/> of <see cref="ObjectName"/> for the tables, views, stored procedures and user defined functions found
		/// <para>
		/// In the case of children, all top level objects that are the <see cref="SqlSmoObject"/> is a dependency of
		/// </para>
		/// <para>
		/// In the case of parents, all top level objects which are dependencies of the <see cref="SqlSmoObject"/>
		/// </para>
		/// </returns>
		private static List<ObjectName> GetDependencies(T dbObj, DependencyWalker dw, DependencyType dependencyType) {
			List<ObjectName> returnList = new List<ObjectName>();
			// A single root is passed, so the tree holds one top-level node for dbObj.
			DependencyTree dt = dw.DiscoverDependencies(new SqlSmoObject[] { dbObj }, dependencyType);
			dw.WalkDependencies(dt);
			// Only direct dependencies are kept; deeper levels of the walked tree are ignored.
			List<DependencyTreeNode> lstNodes = GetInitialDependents(dt);

			string strSchema = dbObj.Urn.GetAttribute("Schema");
			foreach (DependencyTreeNode node in lstNodes) {
				string nodeName = node.Urn.GetAttribute("Name");
				string nodeSchema = node.Urn.GetAttribute("Schema");
				string nodeType = node.Urn.Type;

				// The root can appear among its own dependencies; it is skipped by an ordinal
				// match on both name and schema, so an object of the same name in another schema
				// is still listed.
				if (!dbObj.Name.Equals(nodeName, StringComparison.Ordinal) || !strSchema.Equals(nodeSchema, StringComparison.Ordinal)) {
					// Other node types, such as types, schemas or synonyms, are dropped.
					switch (nodeType) {
						case "Table":
						case "View":
						case "StoredProcedure":
						case "UserDefinedFunction":
							// Database and server parts are left null, so the names carry only
							// schema, name and type.
							returnList.Add(new ObjectName(null, null, nodeSchema, nodeName, null, nodeType));
							break;
					}

				}
			}

			return returnList;
		}

		/// <summary>
		/// Gets initial dependents
		/// </summary>
		/// <param name="dependentTables">
		/// A <see cref="DependencyTree"/>
		/// </param>
		/// <returns>
		/// A <see cref="List{T}"/> where T is a <see cref="DependencyTreeNode"/>
		/// </returns>
		private static List<DependencyTreeNode> GetInitialDependents(DependencyTree dependentTables) {
			// The capacity of 5 is only an initial size; the list grows as needed.
			List<DependencyTreeNode> nodes = new List<DependencyTreeNode>(5);

			if (dependentTables != null) {

				// The first child is the root object; its children are the immediate dependencies,
				// gathered by following sibling links.
				if (dependentTables.FirstChild != null) {
					DependencyTreeNode node = dependentTables.FirstChild;
					if (node.HasChildNodes) {
						DependencyTreeNode subNode = node.FirstChild;
						nodes.Add(subNode);

						while (subNode.NextSibling != null) {
							nodes.Add(subNode.NextSibling);
							subNode = subNode.NextSibling;
						}
					}
				}
			}

			// A null tree, or a root with no children, gives an empty list.
			return nodes;
		}

		/// <summary>
		/// Class method delegate for determining virtualized table
		/// </summary>
		public delegate void DetermineVirtualizedTableDelegate(T dbObj, ref ObjectName virtualizedTable, ref bool isReadOnly, DatabaseObjects dbObjects, List<ObjectName> baseObjects);
	}
}
