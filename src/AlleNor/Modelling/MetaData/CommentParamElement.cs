/*
 * Describes a "param" comment element that keeps the parameter name in the "name" attribute and
 * writes its content as one line of the form "name: text".
 */
using System.Collections.Generic;
using System.IO;

namespace AlleNor.Modelling.MetaData
{
	public class CommentParamElement:CodeDescriptor
	{
		private string _MarkUpElementName = "param";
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
		public string name
		{
			get { return GetAttributeValue("name"); }
			set { SetAttributeValue("name", value); }
		}
		public CommentParamElement(string userComment
			, IEnumerable<string> typeComment
			, IEnumerable<string> instanceComment)
			: base(userComment, typeComment, instanceComment)
		{
			WriteMode = WriteModes.SingleLine;
		}
		public override void WriteContent(TextWriter output, string joinString)
		{
			// When ContainsText() is false nothing is written, not even the name prefix; otherwise
			// a name of "count" yields "count: " followed by the base content.
			if (ContainsText())
			{
				output.Write(name);
				output.Write(": ");
				base.WriteContent(output, joinString);
			}
		}
	}
}
