/*
 * Turns the members of CommonDbTypes into a fixed list of strings for a StringArrayConstant, so a
 * database type can be held as text while staying tied to that enum. Values is built once, when
 * the class is first used, from each member's ToString, so each entry is exactly a member name
 * such as "Int32" or "OracleTimeStampLTZ". GetValues is the override that hands this list to the
 * base class and its callers, and the two constructors only forward to the base.
 */
#region Using Directives

using System;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS
{
	public sealed class CommonDbTypeEnum : StringArrayConstant
	{
		/// <summary>
		/// The order is the one written here, so code that picks entries by position depends on it;
		/// add new names at the end. Readonly fixes only the array reference, and its elements can
		/// still be replaced.
		/// </summary>
		public static readonly string[] Values = new[]
		                                         	{
		                                         		CommonDbTypes.Binary.ToString(), 
		                                         		CommonDbTypes.Int64.ToString(), 
		                                         		CommonDbTypes.AnsiStringFixedLength.ToString(), 
		                                         		CommonDbTypes.DateTime.ToString(), 
		                                         		CommonDbTypes.Decimal.ToString(), 
		                                         		CommonDbTypes.Float.ToString(), 
		                                         		CommonDbTypes.Image.ToString(), 
		                                         		CommonDbTypes.Int32.ToString(), 
		                                         		CommonDbTypes.Currency.ToString(), 
		                                         		CommonDbTypes.StringFixedLength.ToString(), 
		                                         		CommonDbTypes.UnicodeText.ToString(), 
		                                         		CommonDbTypes.String.ToString(), 
		                                         		CommonDbTypes.Decimal.ToString(), 
		                                         		CommonDbTypes.Single.ToString(), 
		                                         		CommonDbTypes.SmallDateTime.ToString(), 
		                                         		CommonDbTypes.Int16.ToString(), 
		                                         		CommonDbTypes.SmallCurrency.ToString(), 
		                                         		CommonDbTypes.Object.ToString(), 
		                                         		CommonDbTypes.AnsiText.ToString(), 
		                                         		CommonDbTypes.TimeStamp.ToString(), 
		                                         		CommonDbTypes.Byte.ToString(), 
		                                         		CommonDbTypes.VarBinary.ToString(), 
		                                         		CommonDbTypes.AnsiString.ToString(), 
		                                         		CommonDbTypes.Guid.ToString(), 
		                                         		CommonDbTypes.Boolean.ToString(), 
		                                         		CommonDbTypes.String.ToString(), 
		                                         		CommonDbTypes.Xml.ToString(), 
		                                         		CommonDbTypes.DateTime2.ToString(), 
		                                         		CommonDbTypes.DateTimeOffset.ToString(), 
		                                         		CommonDbTypes.Time.ToString(), 
		                                         		CommonDbTypes.Date.ToString(), 
		                                         		CommonDbTypes.SqlGeography.ToString(), 
		                                         		CommonDbTypes.SqlGeometry.ToString(), 
		                                         		CommonDbTypes.SqlHierarchyId.ToString(), 
		                                         		CommonDbTypes.StructuredUdt.ToString(), 
		                                         		CommonDbTypes.OracleTimeStamp.ToString(), 
		                                         		CommonDbTypes.OracleTimeStampLTZ.ToString(), 
		                                         		CommonDbTypes.OracleTimeStampTZ.ToString(), 
		                                         		CommonDbTypes.OracleURowId.ToString(), 
		                                         		CommonDbTypes.OracleRowId.ToString(),
		                                         		CommonDbTypes.RowsetOutCursor.ToString()
		                                         	};

		/// <summary>
		/// Returns the shared static array itself rather than a new one, so a caller that writes
		/// into the result changes the list for every instance.
		/// </summary>
		public override string[] GetValues()
		{
			return Values;
		}

		/// <summary>
		/// Hands the text to StringArrayConstant unchanged; this class adds no check of its own
		/// against Values.
		/// </summary>
		public CommonDbTypeEnum(string value)
			: base(value)
		{
		}

		/// <summary>
		/// The value stays as the parameterless base constructor leaves it.
		/// </summary>
		public CommonDbTypeEnum()
		{
		}
	}
}
