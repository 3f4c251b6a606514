using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace AlleNor.Text
{
	/// <summary>
	/// Text helpers over one string, plus static helpers for builders.
	/// </summary>
	public class Strings
	{
		/// <summary>The default indentation PadLines uses when none is given.</summary>
		private const string DEFAULT_PADDING = "\t";

		private readonly string _Text;

		public Strings(string text)
		{
			_Text = text;
		}

		/// <summary>
		/// Returns the text cut to maxLength characters. When appendHash is true a cut text ends in
		/// a hash of the whole text (8 hex digits, or fewer when maxLength is small), so long texts
		/// that share their start stay distinct; when false the end is simply cut off. Text that
		/// fits is returned unchanged.
		/// </summary>
		public string TrimEndUniqueResult(int maxLength, bool appendHash)
		{
			if (_Text == null || _Text.Length <= maxLength)
				return _Text;
			if (!appendHash)
				return _Text.Substring(0, maxLength);

			string hash = GetStableHashCode(_Text).ToString("X8");
			if (hash.Length > maxLength / 2)
				hash = hash.Substring(0, maxLength / 2);
			return _Text.Substring(0, maxLength - hash.Length) + hash;
		}

		/// <summary>The text with the XML special characters escaped.</summary>
		public StringBuilder XmlEncode()
		{
			return new StringBuilder(SecurityElement.Escape(_Text));
		}

		/// <summary>
		/// Indents every non-empty line of the builder by padding (DEFAULT_PADDING when null), in
		/// place, and returns the builder.
		/// </summary>
		public static StringBuilder PadLines(StringBuilder text, string padding)
		{
			if (padding == null)
				padding = DEFAULT_PADDING;

			string[] lines = text.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
			text.Length = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					text.Append(Environment.NewLine);
				if (lines[i].Length > 0)
					text.Append(padding);
				text.Append(lines[i]);
			}
			return text;
		}

		/// <summary>
		/// A hash of the strings in order that is the same in every process (unlike
		/// String.GetHashCode).
		/// </summary>
		public static int GetHashCodeFromCollection(IEnumerable<string> items)
		{
			int hash = 17;
			foreach (string item in items)
			{
				hash = unchecked(hash * 31 + (item == null ? 0 : GetStableHashCode(item)));
			}
			return hash;
		}

		/// <summary>FNV-1a over the characters.</summary>
		private static int GetStableHashCode(string text)
		{
			uint hash = 2166136261;
			foreach (char c in text)
			{
				hash = unchecked((hash ^ c) * 16777619);
			}
			return unchecked((int)hash);
		}
	}
}
