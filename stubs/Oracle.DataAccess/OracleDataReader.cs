// Stands in for ODP.NET's Oracle.DataAccess.Client.OracleDataReader: the rows (and schema tables) of
// every result a PostgreSQL command returned, read at once through Npgsql, so that, as with Oracle,
// further commands can run on the connection while this reader is open.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace Oracle.DataAccess.Client
{
	public sealed class OracleDataReader : IDisposable
	{
		private sealed class Result
		{
			public DataTable SchemaTable;
			public string[] Names;
			public readonly List<object[]> Rows = new List<object[]>();
		}

		private readonly List<Result> _Results = new List<Result>();
		private int _ResultIndex;
		private int _RowIndex = -1;
		private bool _IsClosed;

		internal OracleDataReader(NpgsqlDataReader reader)
		{
			do
			{
				Result result = new Result();
				result.SchemaTable = reader.FieldCount > 0 ? reader.GetSchemaTable() : null;
				result.Names = new string[reader.FieldCount];
				for (int i = 0; i < reader.FieldCount; i++)
					result.Names[i] = reader.GetName(i);
				while (reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					reader.GetValues(values);
					result.Rows.Add(values);
				}
				_Results.Add(result);
			}
			while (reader.NextResult());
		}

		public bool IsClosed
		{
			get { return _IsClosed; }
		}

		/// <summary>The column's value in the current row; names match ignoring case.</summary>
		public object this[string name]
		{
			get
			{
				Result result = _Results[_ResultIndex];
				if (_IsClosed || _RowIndex < 0 || _RowIndex >= result.Rows.Count)
					throw new InvalidOperationException("No current row.");
				int ordinal = Array.FindIndex(result.Names, n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
				if (ordinal < 0)
					throw new IndexOutOfRangeException(name);
				return result.Rows[_RowIndex][ordinal];
			}
		}

		public bool Read()
		{
			if (_IsClosed || _ResultIndex >= _Results.Count)
				return false;
			if (_RowIndex < _Results[_ResultIndex].Rows.Count)
				_RowIndex++;
			return _RowIndex < _Results[_ResultIndex].Rows.Count;
		}

		public bool NextResult()
		{
			if (_IsClosed || _ResultIndex + 1 >= _Results.Count)
				return false;
			_ResultIndex++;
			_RowIndex = -1;
			return true;
		}

		public DataTable GetSchemaTable()
		{
			if (_IsClosed)
				throw new InvalidOperationException("The reader is closed.");
			return _Results[_ResultIndex].SchemaTable;
		}

		public void Close()
		{
			_IsClosed = true;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
