/*
 * Describes a "results" comment element that is written on a single line, with its content
 * prefixed by a fixed "Return value: " label.
 */
using System.Collections.Generic;
using System.IO;

namespace AlleNor.Modelling.MetaData
{
	public class CommentResultsElement:CodeDescriptor
	{
		private string _MarkUpElementName = "results";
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

		public CommentResultsElement(string userComment, IEnumerable<string> typeComment, IEnumerable<string> instanceComment)
			:base(userComment,typeComment,instanceComment)
		{
			WriteMode = WriteModes.SingleLine;
		}

		public override void WriteContent(TextWriter output, string joinString)
		{
			// When ContainsText() is false nothing is written, not even the label, so the label
			// never appears without content after it.
			if (ContainsText())
			{
				output.Write("Return value: ");
				base.WriteContent(output, joinString);
			}
		}
	}
}
