// Stands in for SMO's Microsoft.SqlServer.Management.Sdk.Sfc.Urn: an object's path in the catalog, e.g.
// Server[@Name='S']/Database[@Name='Shop']/Table[@Name='Customer' and @Schema='dbo'].
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Sdk.Sfc
{
	public sealed class Urn
	{
		readonly string _Value;

		public Urn(string value)
		{
			_Value = value;
		}

		/// <summary>The type of the object the Urn names: the element of its last segment, e.g. "Table".</summary>
		public string Type
		{
			get { return Regex.Match(LastSegment, @"^\w+").Value; }
		}

		/// <summary>An attribute of the last segment, e.g. "Name" or "Schema"; null when absent.</summary>
		public string GetAttribute(string attributeName)
		{
			Match m = Regex.Match(LastSegment, "@" + attributeName + "='((?:[^']|'')*)'");
			return m.Success ? m.Groups[1].Value.Replace("''", "'") : null;
		}

		/// <summary>Quotes a name for an attribute value.</summary>
		internal static string Escape(string value)
		{
			return (value ?? "").Replace("'", "''");
		}

		string LastSegment
		{
			get
			{
				// The last '/' outside quotes starts the last segment.
				int start = 0;
				bool quoted = false;
				for (int i = 0; i < _Value.Length; i++)
				{
					if (_Value[i] == '\'') quoted = !quoted;
					else if (_Value[i] == '/' && !quoted) start = i + 1;
				}
				return _Value.Substring(start);
			}
		}

		public override string ToString()
		{
			return _Value;
		}
	}
}
