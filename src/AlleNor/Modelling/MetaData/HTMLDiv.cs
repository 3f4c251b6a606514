/*
 * Models an HTML div element whose tag name starts as "div" but can be replaced through
 * MarkUpElementName. It also has a factory that builds a div carrying a CSS class and one span of
 * formatted text.
 */
namespace AlleNor.Modelling.MetaData
{
	public class HTMLDiv : HTMLElement
	{
		private string _MarkUpElementName = "div";
		public override string MarkUpElementName
		{
			get { return _MarkUpElementName; }
			set { _MarkUpElementName = value; }
		}

		#region Constructors

		public HTMLDiv()
		{
		}

		public HTMLDiv(string Id, string style, string Class)
			: base(Id, style, Class)
		{
		}

		#endregion

		public static HTMLDiv CreateStyledDiv(string infoText, MarkUp childControl, string cssClassName)
		{
			HTMLDiv div = new HTMLDiv(null, null, cssClassName);
			HTMLGenericElement span = new HTMLGenericElement("span");
			// infoText is a format string whose {0} receives childControl's text. Only that text
			// ends up in the div, not childControl itself.
			span.Children.Add(new TEXTLiteral(string.Format(infoText, childControl.GetText())));
			div.Children.Add(span);
			return div;
		}
	}
}
