/*
 * Concrete table type that adds no members to OracleTableViewBase and only forwards both
 * constructors to it.
 */
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	public class OracleTable : OracleTableViewBase
	{
		public OracleTable() : base()
		{

		}

		public OracleTable(string name, string schema): base(name, schema)
		{

		} 
	}
}
