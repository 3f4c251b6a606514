// Stands in for ODP.NET's Oracle.DataAccess.Client.OracleCommand: runs its SQL on PostgreSQL through
// Npgsql. The text passes through unchanged but for the Oracle binds ":name", which become Npgsql's
// "@name" (BindByName) or are bound by position (ODP.NET's default).
using System;
using System.Data;
using System.Text;
using Npgsql;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleCommand
	{
		private readonly string _CommandText;
		private readonly OracleConnection _Connection;

		public OracleCommand(string commandText, OracleConnection connection)
		{
			_CommandText = commandText;
			_Connection = connection;
		}

		public CommandType CommandType { get; set; } = CommandType.Text;

		public bool BindByName { get; set; }

		public OracleTransaction Transaction { get; set; }

		public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

		public OracleDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public OracleDataReader ExecuteReader(CommandBehavior behavior)
		{
			using (NpgsqlCommand cmd = CreateCommand())
			using (NpgsqlDataReader reader = cmd.ExecuteReader(behavior))
			{
				return new OracleDataReader(reader);
			}
		}

		public object ExecuteScalar()
		{
			using (NpgsqlCommand cmd = CreateCommand())
			{
				return cmd.ExecuteScalar();
			}
		}

		private NpgsqlCommand CreateCommand()
		{
			NpgsqlCommand cmd = new NpgsqlCommand();
			cmd.Connection = _Connection.Connection;
			cmd.Transaction = Transaction == null ? null : Transaction.Transaction;
			cmd.CommandType = CommandType;
			if (CommandType != CommandType.Text)
			{
				cmd.CommandText = _CommandText;
				foreach (OracleParameter p in Parameters)
					AddParameter(cmd, p.ParameterName.TrimStart(':'), p);
				return cmd;
			}
			// Rewrites each bind outside quotes; "::" (a PostgreSQL cast) is left alone.
			StringBuilder sql = new StringBuilder(_CommandText.Length);
			int position = 0;
			char quote = '\0';
			for (int i = 0; i < _CommandText.Length; i++)
			{
				char c = _CommandText[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
				}
				else if (c == ':' && i + 1 < _CommandText.Length && IsNameStart(_CommandText[i + 1])
					&& (i == 0 || _CommandText[i - 1] != ':'))
				{
					int end = i + 1;
					while (end < _CommandText.Length && (char.IsLetterOrDigit(_CommandText[end]) || _CommandText[end] == '_'))
						end++;
					string name = _CommandText.Substring(i + 1, end - i - 1);
					if (BindByName)
					{
						OracleParameter p = Parameters.Find(x => x.ParameterName.TrimStart(':').Equals(name, StringComparison.OrdinalIgnoreCase));
						// An unbound name throws InvalidOperationException carrying the ORA-01008
						// text, whereas ODP.NET raises an OracleException.
						if (p == null)
							throw new InvalidOperationException("ORA-01008: not all variables bound (" + name + ")");
						if (!cmd.Parameters.Contains(name))
							AddParameter(cmd, name, p);
					}
					else
					{
						if (position >= Parameters.Count)
							throw new InvalidOperationException("ORA-01008: not all variables bound (" + name + ")");
						name = "p" + position;
						AddParameter(cmd, name, Parameters[position++]);
					}
					sql.Append('@').Append(name);
					i = end - 1;
					continue;
				}
				sql.Append(c);
			}
			cmd.CommandText = sql.ToString();
			return cmd;
		}

		private static bool IsNameStart(char c)
		{
			return char.IsLetter(c) || c == '_';
		}

		private static void AddParameter(NpgsqlCommand cmd, string name, OracleParameter p)
		{
			// Output and return values stay in this Npgsql parameter and never reach p.Value,
			// whereas ODP.NET writes them back to the OracleParameter after execution.
			NpgsqlParameter np = new NpgsqlParameter(name, p.Value ?? DBNull.Value);
			np.Direction = p.Direction;
			cmd.Parameters.Add(np);
		}
	}
}
