/*
 * Declares an Oracle view type that only passes name and schema to OracleTableViewBase.
 */
using System.Data.SqlClient;

using AlleNor.DBMS.MetaData;


namespace AlleNor.DBMS.Oracle
{
	public class OracleView:OracleTableViewBase
	{
		public OracleView()
		{
		}

		public OracleView(string name, string schema)
			:base(name, schema)
		{
			
		}
	}
}
