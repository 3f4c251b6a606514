/*
 * Supplies a fixed list of Oracle client type names to a StringArrayConstant base through
 * GetValues; several names appear more than once.
 */
using AlleNor.Modelling;

namespace AlleNor.DBMS.Oracle
{
    public sealed class OracleClientTypes : StringArrayConstant
    {
        public static readonly string[] Values =
        {
        "OracleObject"
  ,"OracleObject"
  ,"OracleBFile"
  ,"OracleDecimal"
  ,"OracleDecimal"
  ,"OracleDecimal"
  ,"OracleBlob"
  ,"OracleString"
  ,"OracleClob"
  ,"OracleDate"
  ,"OracleIntervalDS"
  ,"OracleIntervalYM"
  ,"OracleString"
  ,"OracleBinary"
  ,"OracleString"
  ,"OracleClob"
  ,"OracleDecimal"
  ,"OracleString"
  ,"OracleDecimal"
  ,"OracleBinary"
  ,"OracleRef"
  ,"OracleRefCursor"
  ,"OracleString"
  ,"OracleTimeStamp"
  ,"OracleTimeStampLTZ"
  ,"OracleTimeStampTZ"
  ,"OracleString"
  ,"OracleString"
  ,"OracleXmlType" 
        };

        public override string[] GetValues()
        {
            // Returns the shared static array itself, not a copy, so a caller that edits an
            // element changes it for every instance.
            return Values;
        }

        public OracleClientTypes(string value) : base(value) { }
        public OracleClientTypes() : base() { }
    }
}
