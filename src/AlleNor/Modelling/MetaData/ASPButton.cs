/*
 * Describes an ASP.NET Button for markup generation: it reports the Button type name and the
 * asp:Button element, and stores OnClick, ID and Text as attributes of the base control.
 */
namespace AlleNor.Modelling.MetaData
{
	public class ASPButton : ASPWebControl
	{
		private string _MarkUpElementName = "asp:Button";
		public override string FullTypeName
		{
			get
			{
				// Only a null base value is replaced by the Button default; a type name set
				// earlier is kept.
				if (base.FullTypeName == null)
				{
					base.FullTypeName = "System.Web.UI.WebControls.Button";
				}

				return base.FullTypeName;
			}
		}

		public override string MarkUpElementName
		{
			get { return _MarkUpElementName; }
			set { _MarkUpElementName = value; }
		}

		public string OnClick
		{
			get { return GetAttributeValue("OnClick"); }
			set { SetAttributeValue("OnClick", value); }
		}

		public ASPButton(string fieldName)
			: base(fieldName)
		{
		}

		public ASPButton(string fieldName, string Id, string text)
			: this(fieldName)
		{
			this.ID = Id;
			this.Text = text;
		}

	}
}
