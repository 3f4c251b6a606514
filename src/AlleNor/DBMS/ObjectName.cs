using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS
{
	/// <summary>
	/// A schema-qualified database object name ([server.][database.]schema.object[.child]) with its
	/// object type. Two names are equal when their parts match ignoring case; the object type is
	/// not compared, since providers spell it differently ("Table", "TABLE", "PROCEDURE" ...).
	/// </summary>
	[Serializable]
	public class ObjectName
	{
		public enum KnownObjectTypes
		{
			PROCEDURE,
			StoredProcedure
		}

		private string _Server;
		private string _Database;
		private string _Schema;
		private string _SchemaObject;
		private string _SchemaObjectChild;
		private string _ObjectType;
		private char _QuoteOpen;
		private char _QuoteClose;

		public ObjectName()
		{
		}

		public ObjectName(string name, string schema)
		{
			_SchemaObject = name;
			_Schema = schema;
		}

		public ObjectName(string server, string database, string schema, string schemaObject, string schemaObjectChild, string objectType)
		{
			_Server = server;
			_Database = database;
			_Schema = schema;
			_SchemaObject = schemaObject;
			_SchemaObjectChild = schemaObjectChild;
			_ObjectType = objectType;
		}

		public ObjectName(IDataView view, string objectType)
			: this(view.Name, view.Schema)
		{
			_ObjectType = objectType;
		}

		[XmlAttribute]
		public string Server
		{
			get { return _Server; }
			set { _Server = value; }
		}

		[XmlAttribute]
		public string Database
		{
			get { return _Database; }
			set { _Database = value; }
		}

		[XmlAttribute]
		public string Schema
		{
			get { return _Schema; }
			set { _Schema = value; }
		}

		[XmlAttribute]
		public string SchemaObject
		{
			get { return _SchemaObject; }
			set { _SchemaObject = value; }
		}

		[XmlAttribute]
		public string SchemaObjectChild
		{
			get { return _SchemaObjectChild; }
			set { _SchemaObjectChild = value; }
		}

		[XmlAttribute]
		public string ObjectType
		{
			get { return _ObjectType; }
			set { _ObjectType = value; }
		}

		/// <summary>
		/// When set, ToString wraps each part in QuoteOpen and QuoteClose.
		/// </summary>
		[XmlIgnore]
		public char QuoteOpen
		{
			get { return _QuoteOpen; }
			set { _QuoteOpen = value; }
		}

		[XmlIgnore]
		public char QuoteClose
		{
			get { return _QuoteClose; }
			set { _QuoteClose = value; }
		}

		/// <summary>
		/// Joins the parts that are set with '.', e.g. "dbo.Orders"; a database without a schema
		/// keeps the empty schema slot, e.g. "Sales..Orders", and a server without a database keeps
		/// the empty database slot, e.g. "S..dbo.Orders".
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder(50);
			AppendPart(sb, _Server);
			if (!string.IsNullOrEmpty(_Database))
				AppendPart(sb, _Database);
			else if (!string.IsNullOrEmpty(_Server))
				sb.Append('.');
			if (!string.IsNullOrEmpty(_Schema))
				AppendPart(sb, _Schema);
			else if (!string.IsNullOrEmpty(_Database) || !string.IsNullOrEmpty(_Server))
				sb.Append('.');
			AppendPart(sb, _SchemaObject);
			AppendPart(sb, _SchemaObjectChild);
			return sb.ToString();
		}

		private void AppendPart(StringBuilder sb, string part)
		{
			if (string.IsNullOrEmpty(part))
				return;
			if (sb.Length > 0)
				sb.Append('.');
			if (_QuoteOpen != '\0')
				sb.Append(_QuoteOpen).Append(part).Append(_QuoteClose);
			else
				sb.Append(part);
		}

		public override bool Equals(object obj)
		{
			var other = obj as ObjectName;
			if (other == null)
				return false;

			return IsSamePart(_Server, other._Server)
				&& IsSamePart(_Database, other._Database)
				&& IsSamePart(_Schema, other._Schema)
				&& IsSamePart(_SchemaObject, other._SchemaObject)
				&& IsSamePart(_SchemaObjectChild, other._SchemaObjectChild);
		}

		public override int GetHashCode()
		{
			var comparer = StringComparer.OrdinalIgnoreCase;
			int hash = comparer.GetHashCode(_Server ?? string.Empty);
			hash = hash * 31 + comparer.GetHashCode(_Database ?? string.Empty);
			hash = hash * 31 + comparer.GetHashCode(_Schema ?? string.Empty);
			hash = hash * 31 + comparer.GetHashCode(_SchemaObject ?? string.Empty);
			hash = hash * 31 + comparer.GetHashCode(_SchemaObjectChild ?? string.Empty);
			return hash;
		}

		private static bool IsSamePart(string x, string y)
		{
			return string.Equals(x ?? string.Empty, y ?? string.Empty, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Parses "object", "schema.object", "database.schema.object" or
		/// "server.database.schema.object"; parts may be bracketed or double-quoted. Returns false
		/// for empty text, more than four parts or an empty object part.
		/// </summary>
		public static bool TryParse(string text, out ObjectName name)
		{
			name = null;
			if (string.IsNullOrEmpty(text))
				return false;

			string[] parts = text.Split('.');
			if (parts.Length > 4)
				return false;

			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = parts[i].Trim().Trim('[', ']', '"');
			}

			int last = parts.Length - 1;
			if (parts[last].Length == 0)
				return false;

			name = new ObjectName();
			name._SchemaObject = parts[last];
			name._Schema = GetPart(parts, last - 1);
			name._Database = GetPart(parts, last - 2);
			name._Server = GetPart(parts, last - 3);
			return true;
		}

		private static string GetPart(string[] parts, int index)
		{
			if (index < 0 || parts[index].Length == 0)
				return null;
			return parts[index];
		}

		/// <summary>
		/// True when the name's object type is a view.
		/// </summary>
		public static bool IsView(ObjectName name)
		{
			return name != null && string.Equals(name.ObjectType, "View", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Turns column names ("column", "table.column" or "schema.table.column", quoted or not) into
		/// names of columns of tableName (the table of unqualified names) that print quoted with
		/// quoteOpen and quoteClose, e.g. "Id" of table Orders gives "[Orders].[Id]".
		/// </summary>
		public static List<ObjectName> ParseColumnNames(List<string> columnNames, string tableName, char quoteOpen, char quoteClose)
		{
			var names = new List<ObjectName>(columnNames.Count);
			foreach (string columnName in columnNames)
			{
				string[] parts = columnName.Split('.');
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = parts[i].Trim().Trim(quoteOpen, quoteClose);
				}

				int last = parts.Length - 1;
				var name = new ObjectName(null, null, GetPart(parts, last - 2), GetPart(parts, last - 1) ?? tableName, parts[last], "Column");
				name.QuoteOpen = quoteOpen;
				name.QuoteClose = quoteClose;
				names.Add(name);
			}
			return names;
		}
	}
}
