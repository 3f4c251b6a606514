/*
 * Describes a "summary" comment element whose markup name defaults to "summary" and which is
 * written across multiple lines, adding no formatting of its own to the base.
 */
using System.Collections.Generic;
using System.IO;

namespace AlleNor.Modelling.MetaData
{
	public class CommentSummaryElement : CodeDescriptor
	{
		private string _MarkUpElementName = "summary";
		public override string MarkUpElementName
		{
			get
			{
				return _MarkUpElementName;
			}
			set
			{
				_MarkUpElementName = value;
			}
		}
		public CommentSummaryElement(string userComment
			, IEnumerable<string> typeComment
			, IEnumerable<string> instanceComment)
			: base(userComment, typeComment, instanceComment)
		{
			WriteMode = WriteModes.MultiLine;
		}
		/// <summary>
		/// Passes straight through to the base, so this override leaves the output unchanged.
		/// </summary>
		public override void WriteText(TextWriter output)
		{
			base.WriteText(output);
		}
	}
}
