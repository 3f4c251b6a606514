/*
 * Read-only contracts for schema-object metadata: a collection of SchemaObjectInfo tied to a
 * server and database, and an object described by its name, read-only flag, required objects and
 * dependent objects, comparable with others.
 */
#region Using Directives

using System.Collections.Generic;
using AlleNor.DBMS.MetaData;

#endregion //Using Directives

namespace AlleNor.DBMS
{
	public interface IObjectInfoCollection
	{
		#region Properties

		string ServerName { get; }
		string DatabaseName { get; }
		List<SchemaObjectInfo> Items { get; }

		#endregion Properties
	}

	public interface IObjectInfo : System.IComparable<IObjectInfo>
	{
		#region Properties

		bool IsReadOnly { get; }
		List<ObjectName> RequiredObjects { get; }
		ObjectName Name { get; }
		List<ObjectName> DependentObjects { get; }

		#endregion Properties
	}
}
