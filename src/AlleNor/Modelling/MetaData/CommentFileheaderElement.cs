/*
 * Describes a "fileheader" comment element: a descriptor whose markup name defaults to
 * "fileheader" but can be reassigned through the overridden property.
 */
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
	public class CommentFileheaderElement : CodeDescriptor
	{
		private string _MarkUpElementName = "fileheader";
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
		public CommentFileheaderElement(string userComment
			, IEnumerable<string> typeComment
			, IEnumerable<string> instanceComment)
			: base(userComment, typeComment, instanceComment)
		{
			// Fileheader text is written across multiple lines, unlike the single-line param and
			// results elements.
			WriteMode = WriteModes.MultiLine;
		}
	}
}
