/*
 * StringArrayConstant subtype whose allowed values are the Oracle type names held in Values. The
 * base class obtains that set by calling GetValues.
 */
using System;
using SD = System.Diagnostics;

using AlleNor.Modelling;

namespace AlleNor.DBMS.Oracle
{
    public sealed class OracleServerDBTypes : StringArrayConstant
    {
        #region Private Fields

        /// <summary>
        /// The array has 41 entries. "pls_integer" and "date" occur more than once, and "Byte" is
        /// the only capitalized name. readonly fixes the field but not its elements, and GetValues
        /// returns this same array, so a change made through it is seen by every caller.
        /// </summary>
        public static readonly string[] Values = new string[] {
            "raw", "pls_integer", "varchar2", "date", "number", "float",
            "3c9e245737324c649df253660f15a62c", "pls_integer", "3c9e245737324c649df253660f15a62c", "nchar",
            "3c9e245737324c649df253660f15a62c", "nvarchar2", "3c9e245737324c649df253660f15a62c",
            "binary_float", "date", "binary_integer",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "clob",
            "3c9e245737324c649df253660f15a62c", "Byte", "blob", "char",
            "3c9e245737324c649df253660f15a62c", "boolean", "nclob", "xmltype",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "interval day to second", "date",
            "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c", "3c9e245737324c649df253660f15a62c",
            "3c9e245737324c649df253660f15a62c",
            "timestamp", "timestamp with local time zone", "timestamp with time zone", "urowid", "rowid", "ref cursor"
        };

        public override string[] GetValues()
        {
            return OracleServerDBTypes.Values;
        }
        #endregion

        #region Constructors

        public OracleServerDBTypes(string value) : base(value){ }

        public OracleServerDBTypes() : base(){ }
        #endregion
    }
}
