// Stands in for ODP.NET's Oracle.DataAccess.Client.OracleParameter and OracleParameterCollection:
// a named value bound to a command, later handed to PostgreSQL as an Npgsql parameter.
using System.Collections.Generic;
using System.Data;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleParameter
	{
		public OracleParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }

		public object Value { get; set; }

		public ParameterDirection Direction { get; set; } = ParameterDirection.Input;
	}

	public sealed class OracleParameterCollection : List<OracleParameter>
	{
		public new OracleParameter Add(OracleParameter parameter)
		{
			base.Add(parameter);
			return parameter;
		}

		public OracleParameter Add(string name, object value)
		{
			return Add(new OracleParameter(name, value));
		}
	}
}
