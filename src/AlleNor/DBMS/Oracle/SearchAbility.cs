/*
 * Maps a column's Oracle data type name to a SimpleSearchabilityTypes value. Types such as bfile,
 * blob, clob, raw, xmltype and ref cursor give None; character types and ref give Text; numbers,
 * dates, intervals, timestamps and row ids give NumericText. The method starts from Default and
 * runs a fixed list of case-insensitive, exact-name tests, each guarded so that only the first
 * match changes the result. A name not on the list is returned as Default.
 */
using System;

using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	public static class SearchAbility
	{
		/// <summary>
		/// c and c.DataType must be non-null: the first test calls Equals on DataType, so a null
		/// value throws NullReferenceException before any result is chosen.
		/// </summary>
		public static SimpleSearchabilityTypes DetermineSimpleSearchability<T>(T c) where T : DataColumn
		{
			// Default also serves as the "not yet matched" marker for every test below, so it is
			// the result for any unlisted type.
			SimpleSearchabilityTypes simpleSearchibilitye = SimpleSearchabilityTypes.Default;

            // OrdinalIgnoreCase makes "BFILE" and "bfile" both give None, but the whole string
            // must match and spaces are not trimmed.
            if (c.DataType.Equals("bfile", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // Each later test first checks that the result is still Default. The names are all
            // different, so at most one test can match, and the guard only skips needless
            // comparisons.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("object", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("collection", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // The binary_double, binary_float and binary_integer types are searched as numeric
            // text, like number.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("binary_double", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("binary_float", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("binary_integer", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("blob", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("char", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("clob", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // Dates go to NumericText, the same category as numbers.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("date", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            // Only the bare name matches: "interval day(2) to second(6)" does not equal this
            // string and falls through to Default.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("interval day to second", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("interval year to month", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            // long holds character data and gets Text, while long raw below gets None.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("long", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("long raw", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("nchar", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("nclob", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // number matches only without precision, so "number(10,2)" stays Default. "float" and
            // "varchar" are not listed and also stay Default.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("number", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("nvarchar2", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("pls_integer", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("raw", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // "ref" and "ref cursor" are separate exact names: the first gives Text and the second
            // gives None.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("ref", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("ref cursor", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // rowid and urowid are both searched as numeric text.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("rowid", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            // Each timestamp variant is matched as its own exact name, so "timestamp(6)" stays
            // Default.
            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("timestamp", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("timestamp with local time zone", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("timestamp with time zone", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("urowid", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.NumericText;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("varchar2", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.Text;
            }

            if (simpleSearchibilitye == SimpleSearchabilityTypes.Default && c.DataType.Equals("xmltype", StringComparison.OrdinalIgnoreCase))
            {
                simpleSearchibilitye = SimpleSearchabilityTypes.None;
            }

            // Default here means that no listed name matched, and callers receive it unchanged.
            return simpleSearchibilitye;
		}
	}
}
