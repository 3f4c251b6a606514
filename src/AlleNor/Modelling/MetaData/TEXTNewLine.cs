using System;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// represents a new line in output
	/// </summary>
	public class TEXTNewLine:TEXTLiteral
	{
		/// <summary>
		/// Uses the platform line break, so output differs between Windows and Unix hosts.
		/// </summary>
		public TEXTNewLine()
			: base(Environment.NewLine)
		{ }
	}
}
