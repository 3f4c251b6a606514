using System.Text;

namespace AlleNor.Text
{
	/// <summary>
	/// Writes the braces of a C# block: each on its own line, indented by spacing.
	/// </summary>
	public static class CodeFormatManager
	{
		/// <summary>Starts a new line with the opening brace; the caller starts the body's line.</summary>
		public static void WriteOpenBraces(StringBuilder target, string spacing)
		{
			target.AppendLine().Append(spacing).Append('{');
		}

		/// <summary>Ends the body's line (if open) and writes the closing brace, without a line break after it.</summary>
		public static void WriteCloseBraces(StringBuilder target, string spacing)
		{
			if (target.Length > 0 && target[target.Length - 1] != '\n')
				target.AppendLine();
			target.Append(spacing).Append('}');
		}
	}
}
