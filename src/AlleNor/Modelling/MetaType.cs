using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A type as generated code names it: TypeName in Namespace, and for generic lists the
	/// ItemTypeName in ItemNamespace. The static helpers answer questions about type names as
	/// they appear in the model (CTS names such as "Int32", with or without "System.", or C#
	/// aliases such as "int").
	/// </summary>
	[Serializable]
	public class MetaType : Attribute
	{
		/// <summary>
		/// The kinds of value an operation parameter carries (AlleNor.MetaDataOperations.OperationManager).
		/// </summary>
		public enum TypeCodes
		{
			Unknown = 0,
			String,
			Object,
			Enum,
			Boolean,
			Byte,
			Byte_Array,
			DateTimeOffset,
			Decimal,
			Double,
			Guid,
			Int16,
			Int32,
			Int64,
			Single,
			LookUpKey
		}

		private const string NAMESPACE_SYSTEM = "System";
		private const string NAMESPACE_SYSTEM_XML = "System.Xml";

		private static readonly Dictionary<string, string> _AliasToCTSName = new Dictionary<string, string>(StringComparer.Ordinal)
		{
			{ "bool", "Boolean" }, { "byte", "Byte" }, { "sbyte", "SByte" }, { "char", "Char" },
			{ "decimal", "Decimal" }, { "double", "Double" }, { "float", "Single" },
			{ "short", "Int16" }, { "int", "Int32" }, { "long", "Int64" },
			{ "ushort", "UInt16" }, { "uint", "UInt32" }, { "ulong", "UInt64" },
			{ "object", "Object" }, { "string", "String" }, { "byte[]", "Byte[]" }
		};

		private static readonly Dictionary<string, string> _CTSNameToAlias = new Dictionary<string, string>(StringComparer.Ordinal);

		/// <summary>
		/// The types of the System namespace the helpers know, by CTS name.
		/// </summary>
		private static readonly Dictionary<string, Type> _SystemTypes = new Dictionary<string, Type>(StringComparer.Ordinal);

		private static readonly HashSet<string> _NumericTypes = new HashSet<string>(StringComparer.Ordinal)
		{
			"Byte", "SByte", "Int16", "Int32", "Int64", "UInt16", "UInt32", "UInt64", "Decimal", "Double", "Single"
		};

		static MetaType()
		{
			foreach (KeyValuePair<string, string> pair in _AliasToCTSName)
				_CTSNameToAlias[pair.Value] = pair.Key;
			foreach (Type t in new Type[] { typeof(bool), typeof(byte), typeof(sbyte), typeof(char), typeof(decimal),
				typeof(double), typeof(float), typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint),
				typeof(ulong), typeof(object), typeof(string), typeof(byte[]), typeof(DateTime), typeof(DateTimeOffset),
				typeof(TimeSpan), typeof(Guid) })
			{
				_SystemTypes[t.Name] = t;
			}
		}

		private string _TypeName;
		private string _Namespace;
		private string _ItemTypeName;
		private string _ItemNamespace;
		private bool? _IsValueType;
		private bool _IsImmutable;

		public MetaType() { }

		public MetaType(string typeName, string ns)
			: this(typeName, ns, null, null)
		{
		}

		public MetaType(string typeName, string ns, string itemTypeName, string itemNamespace)
		{
			_TypeName = typeName;
			_Namespace = ns;
			_ItemTypeName = itemTypeName;
			_ItemNamespace = itemNamespace;
		}

		[XmlAttribute]
		public string TypeName
		{
			get { return _TypeName; }
			set { CheckMutable(); _TypeName = value; }
		}

		[XmlAttribute]
		public string Namespace
		{
			get { return _Namespace; }
			set { CheckMutable(); _Namespace = value; }
		}

		[XmlAttribute]
		public string ItemTypeName
		{
			get { return _ItemTypeName; }
			set { CheckMutable(); _ItemTypeName = value; }
		}

		[XmlAttribute]
		public string ItemNamespace
		{
			get { return _ItemNamespace; }
			set { CheckMutable(); _ItemNamespace = value; }
		}

		/// <summary>
		/// Null when not known.
		/// </summary>
		public bool? IsValueType
		{
			get { return _IsValueType; }
			set { CheckMutable(); _IsValueType = value; }
		}

		/// <summary>
		/// After this the type's own properties can no longer be set (shared instances such as
		/// the void return type).
		/// </summary>
		public void MakeImmutable()
		{
			_IsImmutable = true;
		}

		private void CheckMutable()
		{
			if (_IsImmutable)
				throw new InvalidOperationException(string.Format("The type '{0}' is immutable.", _TypeName));
		}

		#region Names and declarations

		public string GetFullTypeName()
		{
			return string.IsNullOrEmpty(_Namespace) ? _TypeName : _Namespace + "." + _TypeName;
		}

		public StringBuilder GetFullItemTypeName()
		{
			StringBuilder fullName = new StringBuilder();
			if (!string.IsNullOrEmpty(_ItemNamespace))
				fullName.Append(_ItemNamespace).Append('.');
			return fullName.Append(_ItemTypeName);
		}

		/// <summary>
		/// "Type name", the type qualified by its namespace when useNamespace is set.
		/// </summary>
		public StringBuilder GetDeclaration(string instanceName, bool useNamespace)
		{
			StringBuilder declaration = new StringBuilder(useNamespace ? GetFullTypeName() : _TypeName);
			return declaration.Append(' ').Append(instanceName);
		}

		/// <summary>
		/// "Type name = default", without the closing semicolon.
		/// </summary>
		public StringBuilder GetDeclarationAndDefaultInitialization(string instanceName, bool useNamespace)
		{
			return GetDeclaration(instanceName, useNamespace).Append(" = ").Append(GetDefaultAsString());
		}

		public string GetDefaultAsString()
		{
			return GetDefaultAsString(IsNullableValueType());
		}

		public string GetDefaultAsString(bool isNullable)
		{
			return GetDefaultAsString(_TypeName, isNullable, _IsValueType == true);
		}

		/// <summary>
		/// True for Nullable value types: "Int32?" or "Nullable&lt;Int32&gt;".
		/// </summary>
		public bool IsNullableValueType()
		{
			return _TypeName != null && (_TypeName.EndsWith("?") || _TypeName.StartsWith("Nullable<") || _TypeName.StartsWith("System.Nullable<"));
		}

		public bool IsInSystem()
		{
			return _Namespace == NAMESPACE_SYSTEM;
		}

		public bool IsInSystemXml()
		{
			return _Namespace == NAMESPACE_SYSTEM_XML;
		}

		public bool IsInMicrosoftNamespace()
		{
			return IsInMicrosoftNamespace(_Namespace);
		}

		public bool IsString()
		{
			return IsString(_TypeName);
		}

		public bool IsXmlDocument()
		{
			return IsXmlDocument(_TypeName);
		}

		public bool IsXmlReader()
		{
			return IsXmlReader(_TypeName);
		}

		/// <summary>
		/// The runtime type this type names; null when it cannot be found.
		/// </summary>
		public Type GetSystemType()
		{
			Type t;
			if ((_Namespace == NAMESPACE_SYSTEM || string.IsNullOrEmpty(_Namespace)) && _SystemTypes.TryGetValue(GetCTSName(_TypeName), out t))
				return t;
			if (_Namespace == NAMESPACE_SYSTEM_XML)
				return typeof(XmlDocument).Assembly.GetType(GetFullTypeName());
			return Type.GetType(GetFullTypeName());
		}

		#endregion

		#region Known types

		public static MetaType GetBoolean() { return GetSystemMetaType(typeof(bool)); }
		public static MetaType GetByte() { return GetSystemMetaType(typeof(byte)); }
		public static MetaType GetByteArray() { return GetSystemMetaType(typeof(byte[])); }
		public static MetaType GetDatetime() { return GetSystemMetaType(typeof(DateTime)); }
		public static MetaType GetDatetimeOffset() { return GetSystemMetaType(typeof(DateTimeOffset)); }
		public static MetaType GetDecimal() { return GetSystemMetaType(typeof(decimal)); }
		public static MetaType GetDouble() { return GetSystemMetaType(typeof(double)); }
		public static MetaType GetGuid() { return GetSystemMetaType(typeof(Guid)); }
		public static MetaType GetInt16() { return GetSystemMetaType(typeof(short)); }
		public static MetaType GetInt32() { return GetSystemMetaType(typeof(int)); }
		public static MetaType GetInt64() { return GetSystemMetaType(typeof(long)); }
		public static MetaType GetObject() { return GetSystemMetaType(typeof(object)); }
		public static MetaType GetSingle() { return GetSystemMetaType(typeof(float)); }
		public static MetaType GetString() { return GetSystemMetaType(typeof(string)); }
		public static MetaType GetTimespan() { return GetSystemMetaType(typeof(TimeSpan)); }
		public static MetaType GetXmlDocument() { return GetSystemMetaType(typeof(XmlDocument)); }
		public static MetaType GetXmlReader() { return GetSystemMetaType(typeof(XmlReader)); }
		public static MetaType GetStream() { return GetSystemMetaType(typeof(Stream)); }

		private static MetaType GetSystemMetaType(Type t)
		{
			MetaType mt = new MetaType(t.Name, t.Namespace, t.Name, t.Namespace);
			mt.IsValueType = t.IsValueType;
			return mt;
		}

		/// <summary>
		/// Splits a full type name at its last dot: "System.Int32" gives Int32 in System.
		/// </summary>
		public static MetaType GetMetaType(string fullTypeName)
		{
			int lastDot = fullTypeName.LastIndexOf('.');
			MetaType mt = lastDot < 0 ? new MetaType(fullTypeName, null)
				: new MetaType(fullTypeName.Substring(lastDot + 1), fullTypeName.Substring(0, lastDot));
			if (mt.Namespace == null || mt.Namespace == NAMESPACE_SYSTEM)
			{
				Type t;
				if (_SystemTypes.TryGetValue(GetCTSName(mt.TypeName), out t))
				{
					// A bare System type name ("Int64") gets its namespace, as GetInt64() has it.
					mt.IsValueType = t.IsValueType;
					mt.Namespace = t.Namespace;
				}
			}
			return mt;
		}

		/// <summary>
		/// A generic type over one item type: typeName&lt;item&gt; in ns, the item qualified by
		/// its namespace when useItemNamespace is set.
		/// </summary>
		public static MetaType ConstructGenericType(string typeName, string ns, string itemTypeName, string itemNamespace, bool useItemNamespace)
		{
			string item = useItemNamespace && !string.IsNullOrEmpty(itemNamespace) ? itemNamespace + "." + itemTypeName : itemTypeName;
			return new MetaType(string.Format("{0}<{1}>", typeName, item), ns, itemTypeName, itemNamespace);
		}

		#endregion

		#region Type name tests

		/// <summary>
		/// The CTS name of a C# alias or of a System type written with "System.": "int" and
		/// "System.Int32" give "Int32". Other names come back unchanged.
		/// </summary>
		public static string GetCTSName(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return typeName;
			string ctsName;
			if (_AliasToCTSName.TryGetValue(typeName, out ctsName))
				return ctsName;
			if (typeName.StartsWith("System.") && _SystemTypes.ContainsKey(typeName.Substring(7)))
				return typeName.Substring(7);
			return typeName;
		}

		/// <summary>
		/// The C# alias of a type name: "Int32" and "System.Int32" give "int". Names without an
		/// alias come back unchanged.
		/// </summary>
		public static string GetAlias(string typeName)
		{
			string alias;
			return _CTSNameToAlias.TryGetValue(GetCTSName(typeName) ?? string.Empty, out alias) ? alias : typeName;
		}

		/// <summary>
		/// True for the System types the helpers know (primitive types, string, object, byte[],
		/// DateTime, DateTimeOffset, TimeSpan, Guid), by CTS name, System. name or alias.
		/// </summary>
		public static bool IsInSystem(string typeName)
		{
			return !string.IsNullOrEmpty(typeName) && _SystemTypes.ContainsKey(GetCTSName(typeName));
		}

		public static bool IsInSystemNamespace(string ns)
		{
			return ns == NAMESPACE_SYSTEM || (ns != null && ns.StartsWith(NAMESPACE_SYSTEM + "."));
		}

		public static bool IsInMicrosoftNamespace(string ns)
		{
			return ns == "Microsoft" || (ns != null && ns.StartsWith("Microsoft."));
		}

		/// <summary>
		/// Value types that take "?" to become nullable: the numeric types, Boolean, Char,
		/// DateTime, DateTimeOffset, TimeSpan and Guid.
		/// </summary>
		public static bool IsPrimitiveValueType(string typeName)
		{
			Type t;
			return !string.IsNullOrEmpty(typeName) && _SystemTypes.TryGetValue(GetCTSName(typeName), out t) && t.IsValueType;
		}

		public static bool IsString(string typeName) { return GetCTSName(typeName) == "String"; }
		public static bool IsByteArray(string typeName) { return GetCTSName(typeName) == "Byte[]"; }
		public static bool IsDateTime(string typeName) { return GetCTSName(typeName) == "DateTime"; }
		public static bool IsBooleanType(string typeName) { return GetCTSName(typeName) == "Boolean"; }
		public static bool IsInt32(string typeName) { return GetCTSName(typeName) == "Int32"; }
		public static bool IsObject(string typeName) { return GetCTSName(typeName) == "Object"; }

		public static bool IsNumericType(string typeName)
		{
			return !string.IsNullOrEmpty(typeName) && _NumericTypes.Contains(GetCTSName(typeName));
		}

		public static bool IsXmlDocument(string typeName)
		{
			return typeName == "XmlDocument" || typeName == "System.Xml.XmlDocument";
		}

		public static bool IsXmlReader(string typeName)
		{
			return typeName == "XmlReader" || typeName == "System.Xml.XmlReader";
		}

		/// <summary>
		/// "Int32" gives "Int32?"; reference types and names already nullable come back unchanged.
		/// </summary>
		public static string GetNullableType(string typeName)
		{
			return IsPrimitiveValueType(typeName) ? typeName + "?" : typeName;
		}

		#endregion

		#region Defaults

		public static string GetDefaultAsString(string typeName)
		{
			return GetDefaultAsString(typeName, false, false);
		}

		public static string GetDefaultAsString(string typeName, bool isNullable)
		{
			return GetDefaultAsString(typeName, isNullable, false);
		}

		/// <summary>
		/// The C# expression of the type's default value: "null" for reference and nullable types,
		/// "0", "false", "DateTime.MinValue", "Guid.Empty", ... for System value types and
		/// "default(T)" for other value types.
		/// </summary>
		public static string GetDefaultAsString(string typeName, bool isNullable, bool isValueType)
		{
			string ctsName = GetCTSName(typeName);
			bool isSystemValueType = IsPrimitiveValueType(ctsName);
			if (isNullable && (isSystemValueType || isValueType))
				return "null";
			if (isSystemValueType)
			{
				if (_NumericTypes.Contains(ctsName))
					return "0";
				switch (ctsName)
				{
					case "Boolean": return "false";
					case "Char": return "'\\0'";
					case "TimeSpan": return "TimeSpan.Zero";
					default: return ctsName + (ctsName == "Guid" ? ".Empty" : ".MinValue");
				}
			}
			return isValueType ? string.Format("default({0})", typeName) : "null";
		}

		/// <summary>
		/// The default value of a System type: zero, false, DateTime.MinValue, ... for value
		/// types, null for the others and for names it does not know.
		/// </summary>
		public static object GetDefaultAsObject(string typeName)
		{
			Type t;
			if (!string.IsNullOrEmpty(typeName) && _SystemTypes.TryGetValue(GetCTSName(typeName), out t) && t.IsValueType)
				return Activator.CreateInstance(t);
			return null;
		}

		#endregion
	}
}
