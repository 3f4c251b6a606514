namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// An asp:HyperLink for a field.
	/// </summary>
	public class ASPHyperLink : ASPWebControl
	{
		private string _MarkUpElementName = "asp:HyperLink";

		public override string FullTypeName
		{
			get
			{
				if (base.FullTypeName == null)
					base.FullTypeName = "System.Web.UI.WebControls.HyperLink";
				return base.FullTypeName;
			}
		}

		public override string MarkUpElementName
		{
			get { return _MarkUpElementName; }
			set { _MarkUpElementName = value; }
		}

		public string NavigateUrl
		{
			get { return GetAttributeValue("NavigateUrl"); }
			set { SetAttributeValue("NavigateUrl", value); }
		}

		public ASPHyperLink(string fieldName, string id, string text, string navigateUrl)
			: base(fieldName)
		{
			ID = id;
			Text = text;
			NavigateUrl = navigateUrl;
		}

		/// <summary>
		/// A link showing the property's value that goes to navigateUrlFormat with the value at
		/// its {0}.
		/// </summary>
		public ASPHyperLink(ClassProperty property, string navigateUrlFormat)
			: this(property.Name, "lnk" + property.Name, ASPBinder.GetSimpleEvalExpression(property.Name, true),
				ASPBinder.GetSimpleEvalExpression(property.Name, navigateUrlFormat, false))
		{
		}
	}
}
