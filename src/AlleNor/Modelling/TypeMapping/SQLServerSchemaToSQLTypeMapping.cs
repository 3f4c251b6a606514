/*
 * Declares two fixed lists of SQL Server type names as StringArrayConstant subclasses, plus the
 * generic MappingNode that pairs an item with an integer reference. Both lists hold 27 entries,
 * and entries at the same index line up. For example, index 12 is Numeric in SQLServerDBTypes and
 * Decimal in SQLTypeEnum, and index 25 is sysname and NVarChar.
 */
using System;

namespace AlleNor.Modelling.TypeMapping
{
	public sealed class SQLTypeEnum : StringArrayConstant
	{
		public override string[] GetValues()
		{
			return Values;
		}

		public SQLTypeEnum(string value):base(value){}

		/// <summary>
		/// Decimal and NVarChar each appear more than once here. A first-match lookup by name, as
		/// in StringMappingNodes.GetReference, returns 4 for Decimal and 11 for NVarChar.
		/// </summary>
		public static readonly string[] Values = new string[]
													 {  "Binary", "BigInt", "Char", "DateTime", 
                                                        "Decimal", "Float", "Image", "Int", "Money",
                                                        "NChar", "NText", "NVarChar", "Decimal", "Real", 
                                                        "SmallDateTime", "SmallInt", "SmallMoney", "Variant", 
                                                        "Text", "Timestamp", "TinyInt", "VarBinary", "VarChar", 
                                                        "UniqueIdentifier", "Bit", "NVarChar", "NVarChar"
													};
	}

    public sealed class SQLServerDBTypes : StringArrayConstant
    {
        public override string[] GetValues()
        {
            return Values;
        }

        public SQLServerDBTypes(string value) : base(value) { }

        public static readonly string[] Values = new string[]
													 {  "binary", "Bigint", "Char", "datetime", "decimal", 
                                                        "Float", "image", "Int", "Money", "nchar", 
                                                        "Ntext", "nvarchar", "Numeric", "Real", "smalldatetime", 
                                                        "smallint", "smallmoney", "sql_variant", "text", 
                                                        "timestamp", "tinyint", "varbinary", "varchar", "uniqueidentifier", 
                                                        "bit", "sysname", "Xml"
													};
    }

	/// <summary>
	/// Holds one item and its integer reference. Both are settable, so changing Reference changes
	/// what lookups in the lists holding the node return.
	/// </summary>
	public class MappingNode<T>
	{
		private int _Reference;
		private T _Item;

		public int Reference
		{
			get{return _Reference;}
			set{_Reference = value;}
		}

		public T Item
		{
			get{return _Item;}
			set{_Item = value;}
		}

		/// <summary>
		/// The master constructor for the <see cref="MappingNode{T}"/> class.
		/// </summary>
		public MappingNode(T item, int reference)
		{
			_Item = item;
			_Reference = reference;
		}
	}
}
