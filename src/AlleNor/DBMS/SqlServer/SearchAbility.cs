/*
 * Sorts a column into a simple search category from its SQL Server type name, compared without
 * regard to case. One method runs a fixed chain of string checks; each check after the first fires
 * only while the result is still None, so later comparisons are skipped once a category is set.
 * Types not in the chain, such as "sql_variant", give None. Six spatial, hierarchy, XML and binary
 * types give Custom, but only for a column flagged as full-text indexed.
 */
using AlleNor.DBMS.MetaData;

using System;

namespace AlleNor.DBMS.SqlServer {
	/// <summary>
	/// Utilities related to searchability
	/// </summary>
	public static class SearchAbility {
		/// <summary>
		/// Reads only the column's DataType and IsFullTextIndexed. Worked example: "DATETIME2"
		/// matches "datetime2" under OrdinalIgnoreCase and returns Numeric whatever the full-text
		/// flag, while "xml" returns Custom only when IsFullTextIndexed is true and None otherwise.
		/// </summary>
		public static SimpleSearchabilityTypes DetermineSimpleSearchability<T>(T c) where T : DataColumn {
			// None is both the starting value and the guard every later check tests, so it has to
			// stay the default.
			SimpleSearchabilityTypes retVal = SimpleSearchabilityTypes.None;

			// First let's see if its a basic value type
			if (c.DataType.Equals("int", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}

			// Checking string value types
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("nvarchar", StringComparison.OrdinalIgnoreCase)) {
				// Fixed and variable length, Unicode and non-Unicode character types all get the
				// same Alphanumeric category.
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("char", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("nchar", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("varchar", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}

			// Checking on numeric values
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("tinyint", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("datetime", StringComparison.OrdinalIgnoreCase)) {
				// Date and time types are filed under Numeric along with true numbers, so searches
				// on them fall into the numeric category.
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("money", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("decimal", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("smallint", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("float", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("smalldatetime", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("smallmoney", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("numeric", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("real", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			// The capital letter in "Bigint" makes no difference, because the comparison ignores
			// case and a column typed "bigint" still matches.
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("Bigint", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}

			// Some more text values
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("ntext", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("text", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("uniqueidentifier", StringComparison.OrdinalIgnoreCase)) {
				// A uniqueidentifier is grouped with the text types rather than the numeric ones.
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}

			// Now for other value types
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("bit", StringComparison.OrdinalIgnoreCase)) {
				// Only bit gets NumericBool, which keeps it apart from the other numeric types.
				retVal = SimpleSearchabilityTypes.NumericBool;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("sysname", StringComparison.OrdinalIgnoreCase)) {
				// sysname is checked as a type name of its own and is given Alphanumeric.
				retVal = SimpleSearchabilityTypes.Alphanumeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("datetime2", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("datetimeoffset", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("time", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}
			if (retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("date", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Numeric;
			}

			// What's left: 
			// geometry
			// hierarchyid
			// geography
			// xml
			// varbinary
			// image

			// These are marked as searchable, but need special case handling through query
			// Additionally, these values must be FTI
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("geometry", StringComparison.OrdinalIgnoreCase)) {
				// These checks require IsFullTextIndexed as well as a matching type name; without
				// the flag a geometry column stays None.
				retVal = SimpleSearchabilityTypes.Custom;
			}
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("hierarchyid", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Custom;
			}
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("geography", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Custom;
			}
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("xml", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Custom;
			}
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("varbinary", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Custom;
			}
			if (c.IsFullTextIndexed && retVal == SimpleSearchabilityTypes.None && c.DataType.Equals("image", StringComparison.OrdinalIgnoreCase)) {
				retVal = SimpleSearchabilityTypes.Custom;
			}

			// At most one category can be assigned, since no type name appears in the chain twice.
			return retVal;
		}
	}
}
