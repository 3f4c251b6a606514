/*
 * Splits a wrap template's markup around the generated-markup placeholder, so a caller can write
 * the text before it, then the generated content, then the text after it. The constructor finds
 * the placeholder once and stores both split indexes. Both write methods emit nothing unless the
 * template is still valid. A template without the placeholder is marked invalid.
 */
using System.IO;

namespace AlleNor.Modelling.MetaData
{
	internal class WrapTemplateProcessor : TemplateProcessor
	{
		#region Properties

		private string _PreMark;
		public string PostMark
		{
			get { return _PostMark; }
			set { _PostMark = value; }
		}

		private string _PostMark;
		public string PreMark
		{
			get { return _PreMark; }
			set { _PreMark = value; }
		}

		#endregion

		#region Overrides

		internal override TemplateTypes TemplateType
		{
			get { return TemplateTypes.Wrap; }
		}

		#endregion

		#region Fields

		/// <summary>
		/// These stay -1 until ProcessWrapper finds the placeholder.
		/// </summary>
		private int _PreMarkEndIdx = -1;
		private int _PostMarkStartIdx = -1;
		private string _AllMarkUp;

		#endregion

		#region Constructors

		public WrapTemplateProcessor(MarkUp targetMarkUp)
			: base(targetMarkUp)
		{
			ProcessWrapper();
		}

		#endregion

		public void WritePreMarkUp(TextWriter output)
		{
			if(IsValid)
			{
				int j = 0;
				// i is _PreMarkEndIdx + 1, so characters 0 through _PreMarkEndIdx are written.
				// With the placeholder at 10 that is characters 0 to 9; with the placeholder at 0
				// nothing is written.
				for(int i = _PreMarkEndIdx - j + 1; j < i; j ++)
				{
					output.Write(_AllMarkUp[j]);
				}
			}
		}

		public void WritePostMarkUp(TextWriter output)
		{
			if(IsValid)
			{
				int index, count;
				index = _PostMarkStartIdx;
				// The text after the placeholder runs to the end. For example, length 30 with an
				// 8-character placeholder at 10 gives start 18 and count 12.
				count = _AllMarkUp.Length - _PostMarkStartIdx;
				for(int i = index, ic = i + count; i < ic; i ++)
				{
					output.Write(_AllMarkUp[i]);
				}
			}
		}

		#region Private Methods

		private void ProcessWrapper()
		{
			if(IsValid)
			{
				_AllMarkUp = Template.OuterXml;
				int placeHolderLength = PLACEHOLDER_GEN_MARKUP.Length;
				// The match ignores case, and only the first occurrence is used.
				int placeHolderStart = _AllMarkUp.IndexOf(PLACEHOLDER_GEN_MARKUP, 0, System.StringComparison.OrdinalIgnoreCase);
				if(placeHolderStart > -1)
				{
					// Index of the last character before the placeholder.
					_PreMarkEndIdx = placeHolderStart - 1;
					_PostMarkStartIdx = placeHolderStart + placeHolderLength;
					return;
				}
				IsValid = false;
			}
		}

		#endregion
	}
}
