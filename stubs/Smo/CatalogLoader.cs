// Stands in for SMO's reading of a server's catalog: builds the objects of Objects.cs from the XML
// description named by the connection string's Data Source. The description (names match ignoring
// case; schema defaults to dbo; every element may repeat or be left out):
//
// <server name="SRV1">                                  TrueName (default: the file's name)
//   <database name="Shop">
//     <dataType schema="dbo" name="Phone" systemType="nvarchar" length="20"/>    a UserDefinedDataType
//     <tableType schema="dbo" name="IdList"> columns, primaryKey </tableType>     a UserDefinedTableType
//     <clrType schema="dbo" name="Point"/>                                      a UserDefinedType (CLR)
//     <table schema="dbo" name="Order" system="false">
//       <column name="Id" type="int" nullable="false" identity="true" computed="false" fullText="false">
//         <property name="MS_Description" value="Key"/>                        extended properties
//       </column>      type: a SQL Server type (length="50" or "max", precision="10", scale="2") or a
//                      user type of the database (typeSchema="dbo"); nullable unless nullable="false"
//       <primaryKey name="PK_Order"><column name="Id"/></primaryKey>      also <index name="" unique="true">
//       <foreignKey name="FK_Order_Customer" table="Customer" tableSchema="dbo">
//         <column name="CustomerId" referenced="Id"/>
//       </foreignKey>                                   the table then depends on the referenced table
//       <property name="Oxy_EntityName" value="Purchase"/>
//       <dependsOn type="Table|View|StoredProcedure|UserDefinedFunction" schema="dbo" name="Customer"/>
//     </table>
//     <view schema="dbo" name="OrderList"> columns, properties, dependsOn </view>
//     <procedure schema="dbo" name="GetOrders">
//       <parameter name="@CustomerId" type="int" output="false"/>
//       <text>SELECT ...</text>  properties, dependsOn
//     </procedure>
//   </database>
// </server>
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Management.Smo
{
	internal static class CatalogLoader
	{
		// SQL Server type names, as DataType names them, to their SqlDataType.
		static readonly Dictionary<string, SqlDataType> TypeNames = new Dictionary<string, SqlDataType>(StringComparer.OrdinalIgnoreCase);

		static CatalogLoader()
		{
			foreach (SqlDataType t in Enum.GetValues(typeof(SqlDataType)))
			{
				string name = new DataType { SqlDataType = t }.Name;
				if (name != null && !TypeNames.ContainsKey(name))
				{
					TypeNames.Add(name, t);
				}
			}
			TypeNames["rowversion"] = SqlDataType.Timestamp;
		}

		internal static DatabaseCollection ReadDatabases(Server server, XElement catalog)
		{
			DatabaseCollection databases = new DatabaseCollection();
			foreach (XElement d in catalog.Elements("database"))
			{
				Database db = Add(databases, new Database(), d, server);
				foreach (XElement e in d.Elements("dataType"))
				{
					Add(db.UserDefinedDataTypes, new UserDefinedDataType { SystemType = (string)e.Attribute("systemType"),
						MaxLength = (int?)e.Attribute("length") ?? 0, NumericPrecision = (int?)e.Attribute("precision") ?? 0, NumericScale = (int?)e.Attribute("scale") ?? 0 }, e, db);
				}
				foreach (XElement e in d.Elements("clrType"))
				{
					Add(db.UserDefinedTypes, new UserDefinedType(), e, db);
				}
				foreach (XElement e in d.Elements("tableType"))
				{
					ReadColumns(db, Add(db.UserDefinedTableTypes, new UserDefinedTableType(), e, db), e);
				}
				int id = 0;
				foreach (XElement e in d.Elements("table"))
				{
					Table table = Add(db.Tables, new Table(), e, db);
					ReadColumns(db, table, e);
					foreach (XElement f in e.Elements("foreignKey"))
					{
						ForeignKey key = Add(table.ForeignKeys, new ForeignKey { ID = ++id, ReferencedTable = (string)f.Attribute("table"), ReferencedTableSchema = (string)f.Attribute("tableSchema") ?? SchemaCollectionBase.DefaultSchema }, f, table);
						foreach (XElement c in f.Elements("column"))
						{
							Add(key.Columns, new ForeignKeyColumn { ReferencedColumn = (string)c.Attribute("referenced") }, c, key);
						}
						db.Dependencies[table.Urn.ToString()].Add(UrnOf(db, "Table", key.ReferencedTableSchema, key.ReferencedTable));
					}
				}
				foreach (XElement e in d.Elements("view"))
				{
					ReadColumns(db, Add(db.Views, new View(), e, db), e);
				}
				foreach (XElement e in d.Elements("procedure"))
				{
					StoredProcedure sp = Add(db.StoredProcedures, new StoredProcedure { TextBody = (string)e.Element("text") }, e, db);
					foreach (XElement p in e.Elements("parameter"))
					{
						Add(sp.Parameters, new StoredProcedureParameter { DataType = ReadType(db, p), IsOutputParameter = (bool?)p.Attribute("output") ?? false }, p, sp);
					}
				}
			}
			return databases;
		}

		/// <summary>The Urns of the objects the object named by urn depends on.</summary>
		internal static List<string> DependsOn(Database db, string urn)
		{
			List<string> urns;
			return db.Dependencies.TryGetValue(urn, out urns) ? urns : new List<string>();
		}

		/// <summary>The Urns of the objects that depend on the object named by urn.</summary>
		internal static List<string> DependentsOf(Database db, string urn)
		{
			List<string> urns = new List<string>();
			foreach (KeyValuePair<string, List<string>> p in db.Dependencies)
			{
				if (p.Value.Exists(u => string.Equals(u, urn, StringComparison.OrdinalIgnoreCase)))
				{
					urns.Add(p.Key);
				}
			}
			return urns;
		}

		// Names o from e, puts it in owner under parent, and reads its extended properties and, for a
		// schema object, its schema and declared dependencies.
		static T Add<T>(SmoCollectionBase owner, T o, XElement e, SqlSmoObject parent) where T : NamedSmoObject
		{
			o.Name = (string)e.Attribute("name");
			o.Parent = parent;
			ScriptNameObjectBase withProperties = o as ScriptNameObjectBase;
			if (withProperties != null)
			{
				foreach (XElement p in e.Elements("property"))
				{
					Add(withProperties.ExtendedProperties, new ExtendedProperty { Value = (string)p.Attribute("value") }, p, o);
				}
			}
			ScriptSchemaObjectBase schemaObject = o as ScriptSchemaObjectBase;
			if (schemaObject != null)
			{
				schemaObject.Schema = (string)e.Attribute("schema") ?? SchemaCollectionBase.DefaultSchema;
				schemaObject.IsSystemObject = (bool?)e.Attribute("system") ?? false;
				List<string> dependsOn = new List<string>();
				foreach (XElement x in e.Elements("dependsOn"))
				{
					dependsOn.Add(UrnOf((Database)parent, (string)x.Attribute("type"), (string)x.Attribute("schema") ?? SchemaCollectionBase.DefaultSchema, (string)x.Attribute("name")));
				}
				((Database)parent).Dependencies[o.Urn.ToString()] = dependsOn;
			}
			owner.Items.Add(o);
			return o;
		}

		static string UrnOf(Database db, string type, string schema, string name)
		{
			return db.Urn + "/" + type + "[@Name='" + Sdk.Sfc.Urn.Escape(name) + "' and @Schema='" + Sdk.Sfc.Urn.Escape(schema) + "']";
		}

		static void ReadColumns(Database db, TableViewTableTypeBase owner, XElement e)
		{
			foreach (XElement c in e.Elements("column"))
			{
				Add(owner.Columns, new Column
				{
					DataType = ReadType(db, c),
					Nullable = (bool?)c.Attribute("nullable") ?? true,
					Identity = (bool?)c.Attribute("identity") ?? false,
					Computed = (bool?)c.Attribute("computed") ?? false,
					IsFullTextIndexed = (bool?)c.Attribute("fullText") ?? false
				}, c, owner);
			}
			foreach (XElement i in e.Elements())
			{
				if (i.Name == "primaryKey" || i.Name == "index")
				{
					Index index = Add(owner.Indexes, new Index { IndexKeyType = i.Name == "primaryKey" ? IndexKeyType.DriPrimaryKey : ((bool?)i.Attribute("unique") ?? false) ? IndexKeyType.DriUniqueKey : IndexKeyType.None }, i, owner);
					foreach (XElement c in i.Elements("column"))
					{
						Add(index.IndexedColumns, new IndexedColumn(), c, index);
					}
				}
			}
		}

		// The type named by e's type attribute (with length, precision and scale), or the user type of
		// that name in the database.
		static DataType ReadType(Database db, XElement e)
		{
			string name = (string)e.Attribute("type");
			string length = (string)e.Attribute("length");
			SqlDataType t;
			if (TypeNames.TryGetValue(name, out t))
			{
				if (length == "max")
				{
					t = t == SqlDataType.NVarChar ? SqlDataType.NVarCharMax : t == SqlDataType.VarChar ? SqlDataType.VarCharMax : t == SqlDataType.VarBinary ? SqlDataType.VarBinaryMax : t;
				}
				DataType type = new DataType { SqlDataType = t };
				if (length != null && length != "max") type.MaximumLength = int.Parse(length);
				if (e.Attribute("precision") != null) type.NumericPrecision = (int)e.Attribute("precision");
				if (e.Attribute("scale") != null) type.NumericScale = (int)e.Attribute("scale");
				return type;
			}
			string schema = (string)e.Attribute("typeSchema") ?? SchemaCollectionBase.DefaultSchema;
			UserDefinedDataType alias = db.UserDefinedDataTypes[name, schema];
			if (alias != null)
			{
				return new DataType { SqlDataType = SqlDataType.UserDefinedDataType, Name = alias.Name, Schema = alias.Schema, MaximumLength = alias.MaxLength, NumericPrecision = alias.NumericPrecision, NumericScale = alias.NumericScale };
			}
			ScriptSchemaObjectBase userType = (ScriptSchemaObjectBase)db.UserDefinedTableTypes[name, schema] ?? db.UserDefinedTypes[name, schema];
			if (userType != null)
			{
				return new DataType { SqlDataType = userType is UserDefinedType ? SqlDataType.UserDefinedType : SqlDataType.UserDefinedTableType, Name = userType.Name, Schema = userType.Schema };
			}
			throw new InvalidDataException(string.Format("The type '{0}' of '{1}' is neither a SQL Server type nor a user type of database '{2}'.", name, (string)e.Attribute("name"), db.Name));
		}
	}
}
