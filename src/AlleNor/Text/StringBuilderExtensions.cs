/*
 * Lets a builder call Strings.PadLines as its own method; the builder is indented in place and
 * returned.
 */
using System.Text;

namespace AlleNor.Text
{
	public static class StringBuilderExtensions
	{
		/// <summary>See <see cref="Strings.PadLines"/>.</summary>
		public static StringBuilder PadLines(this StringBuilder text, string padding)
		{
			return Strings.PadLines(text, padding);
		}
	}
}
