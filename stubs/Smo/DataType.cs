// Stands in for SMO's DataType and SqlDataType (Microsoft.SqlServer.Management.Smo): a column's or
// parameter's type with its length, precision and scale, as SQL Server reports them.
using System.Collections.Generic;

namespace Microsoft.SqlServer.Management.Smo
{
	public enum SqlDataType
	{
		None, BigInt, Binary, Bit, Char, DateTime, Decimal, Float, Image, Int, Money, NChar, NText, NVarChar,
		NVarCharMax, Real, SmallDateTime, SmallInt, SmallMoney, Text, Timestamp, TinyInt, UniqueIdentifier,
		UserDefinedDataType, UserDefinedType, VarBinary, VarBinaryMax, VarChar, VarCharMax, Variant, Xml,
		SysName, Numeric, Date, Time, DateTimeOffset, DateTime2, UserDefinedTableType, HierarchyId, Geometry, Geography
	}

	public class DataType
	{
		// Length in bytes, precision and scale SQL Server reports for the types with fixed sizes
		// (the (max) types report -1, sysname 128 characters).
		static readonly Dictionary<SqlDataType, int[]> Sizes = new Dictionary<SqlDataType, int[]>
		{
			{ SqlDataType.BigInt, new[] { 8, 19, 0 } }, { SqlDataType.Int, new[] { 4, 10, 0 } },
			{ SqlDataType.SmallInt, new[] { 2, 5, 0 } }, { SqlDataType.TinyInt, new[] { 1, 3, 0 } },
			{ SqlDataType.Bit, new[] { 1, 1, 0 } }, { SqlDataType.Decimal, new[] { 9, 18, 0 } },
			{ SqlDataType.Numeric, new[] { 9, 18, 0 } }, { SqlDataType.Money, new[] { 8, 19, 4 } },
			{ SqlDataType.SmallMoney, new[] { 4, 10, 4 } }, { SqlDataType.Float, new[] { 8, 53, 0 } },
			{ SqlDataType.Real, new[] { 4, 24, 0 } }, { SqlDataType.DateTime, new[] { 8, 23, 3 } },
			{ SqlDataType.SmallDateTime, new[] { 4, 16, 0 } }, { SqlDataType.Date, new[] { 3, 10, 0 } },
			{ SqlDataType.Time, new[] { 5, 16, 7 } }, { SqlDataType.DateTime2, new[] { 8, 27, 7 } },
			{ SqlDataType.DateTimeOffset, new[] { 10, 34, 7 } }, { SqlDataType.UniqueIdentifier, new[] { 16, 0, 0 } },
			{ SqlDataType.Timestamp, new[] { 8, 0, 0 } }, { SqlDataType.SysName, new[] { 128, 0, 0 } },
			{ SqlDataType.NVarCharMax, new[] { -1, 0, 0 } }, { SqlDataType.VarCharMax, new[] { -1, 0, 0 } },
			{ SqlDataType.VarBinaryMax, new[] { -1, 0, 0 } }, { SqlDataType.Xml, new[] { -1, 0, 0 } },
			{ SqlDataType.Text, new[] { 16, 0, 0 } }, { SqlDataType.NText, new[] { 16, 0, 0 } },
			{ SqlDataType.Image, new[] { 16, 0, 0 } }, { SqlDataType.Variant, new[] { 8016, 0, 0 } },
		};

		SqlDataType _SqlDataType;

		public DataType()
		{
		}

		/// <summary>
		/// This constructor is private in this stub, so callers get a DataType only from the static
		/// members or from the parameterless constructor and the SqlDataType setter; SMO's DataType
		/// has public constructors that take a SqlDataType and a length.
		/// </summary>
		DataType(SqlDataType sqlDataType, int maxLength = 0)
		{
			SqlDataType = sqlDataType;
			if (maxLength != 0) MaximumLength = maxLength;
		}

		/// <summary>Setting a built-in type also sets its name and its fixed size, precision and scale.</summary>
		public SqlDataType SqlDataType
		{
			get { return _SqlDataType; }
			set
			{
				_SqlDataType = value;
				switch (value)
				{
					case SqlDataType.None:
					case SqlDataType.UserDefinedDataType:
					case SqlDataType.UserDefinedTableType:
					case SqlDataType.UserDefinedType:
						return;
					case SqlDataType.Variant: Name = "sql_variant"; break;
					case SqlDataType.NVarCharMax: Name = "nvarchar"; break;
					case SqlDataType.VarCharMax: Name = "varchar"; break;
					case SqlDataType.VarBinaryMax: Name = "varbinary"; break;
					default: Name = value.ToString().ToLowerInvariant(); break;
				}
				int[] size;
				if (Sizes.TryGetValue(value, out size))
				{
					MaximumLength = size[0];
					NumericPrecision = size[1];
					NumericScale = size[2];
				}
			}
		}

		/// <summary>The type's name: the SQL Server name of a built-in type, the type's own name for a user type.</summary>
		public string Name { get; internal set; }

		/// <summary>The schema of a user type.</summary>
		public string Schema { get; internal set; }

		/// <summary>
		/// Like Name and Schema, these sizes can be set only from inside this assembly in this
		/// stub, while SMO's DataType lets any caller set them.
		/// </summary>
		public int MaximumLength { get; internal set; }
		public int NumericPrecision { get; internal set; }
		public int NumericScale { get; internal set; }

		public static DataType BigInt => new DataType(SqlDataType.BigInt);
		public static DataType Bit => new DataType(SqlDataType.Bit);
		public static DataType Date => new DataType(SqlDataType.Date);
		public static DataType Float => new DataType(SqlDataType.Float);
		public static DataType Geography => new DataType(SqlDataType.Geography);
		public static DataType Geometry => new DataType(SqlDataType.Geometry);
		public static DataType HierarchyId => new DataType(SqlDataType.HierarchyId);
		public static DataType Image => new DataType(SqlDataType.Image);
		public static DataType Int => new DataType(SqlDataType.Int);
		public static DataType Money => new DataType(SqlDataType.Money);
		public static DataType NText => new DataType(SqlDataType.NText);
		public static DataType NVarCharMax => new DataType(SqlDataType.NVarCharMax);
		public static DataType Real => new DataType(SqlDataType.Real);
		public static DataType SmallDateTime => new DataType(SqlDataType.SmallDateTime);
		public static DataType SmallInt => new DataType(SqlDataType.SmallInt);
		public static DataType SmallMoney => new DataType(SqlDataType.SmallMoney);
		public static DataType SysName => new DataType(SqlDataType.SysName);
		public static DataType Text => new DataType(SqlDataType.Text);
		public static DataType Timestamp => new DataType(SqlDataType.Timestamp);
		public static DataType TinyInt => new DataType(SqlDataType.TinyInt);
		public static DataType UniqueIdentifier => new DataType(SqlDataType.UniqueIdentifier);
		public static DataType VarBinaryMax => new DataType(SqlDataType.VarBinaryMax);
		public static DataType VarCharMax => new DataType(SqlDataType.VarCharMax);
		public static DataType Variant => new DataType(SqlDataType.Variant);

		public static DataType Binary(int maxLength) => new DataType(SqlDataType.Binary, maxLength);
		public static DataType Char(int maxLength) => new DataType(SqlDataType.Char, maxLength);
		public static DataType NChar(int maxLength) => new DataType(SqlDataType.NChar, maxLength);
		public static DataType NVarChar(int maxLength) => new DataType(SqlDataType.NVarChar, maxLength);
		public static DataType VarBinary(int maxLength) => new DataType(SqlDataType.VarBinary, maxLength);
		public static DataType VarChar(int maxLength) => new DataType(SqlDataType.VarChar, maxLength);

		public static DataType UserDefinedDataType(string type, string schema) => new DataType(SqlDataType.UserDefinedDataType) { Name = type, Schema = schema };
		public static DataType UserDefinedTableType(string type, string schema) => new DataType(SqlDataType.UserDefinedTableType) { Name = type, Schema = schema };
		public static DataType UserDefinedType(string type) => new DataType(SqlDataType.UserDefinedType) { Name = type };
	}
}
