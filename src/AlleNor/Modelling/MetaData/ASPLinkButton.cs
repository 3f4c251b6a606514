/*
 * Describes an ASP.NET LinkButton for markup generation. Its command, client-click and validation
 * settings are kept as string attributes in the base control's attribute store. The constructor
 * fills in ID, runat, command, text and validation state in one call.
 */
namespace AlleNor.Modelling.MetaData
{
	public class ASPLinkButton : ASPWebControl
	{
		private string _MarkUpElementName = "asp:LinkButton";
		public override string FullTypeName
		{
			get
			{
				// A type name already set on the base is kept; only null gets the LinkButton
				// default.
				if (base.FullTypeName == null)
				{
					base.FullTypeName = "System.Web.UI.WebControls.LinkButton";
				}

				return base.FullTypeName;
			}
		}
		public override string MarkUpElementName
		{
			get { return _MarkUpElementName; }
			set { _MarkUpElementName = value; }
		}

		#region Properties

		public string CausesValidation
		{
			get { return GetAttributeValue("CausesValidation"); }
			set { SetAttributeValue("CausesValidation", value); }
		}

		public string CommandArgument
		{
			get { return GetAttributeValue("CommandArgument"); }
			set { SetAttributeValue("CommandArgument", value); }
		}

		public string CommandName
		{
			get { return GetAttributeValue("CommandName"); }
			set { SetAttributeValue("CommandName", value); }
		}

		public string OnClientClick
		{
			get { return GetAttributeValue("OnClientClick"); }
			set { SetAttributeValue("OnClientClick", value); }
		}

		public string PostBackUrl
		{
			get { return GetAttributeValue("PostBackUrl"); }
			set { SetAttributeValue("PostBackUrl", value); }
		}

		public string ValidationGroup
		{
			get { return GetAttributeValue("ValidationGroup"); }
			set { SetAttributeValue("ValidationGroup", value); }
		}
		#endregion Properties

		public ASPLinkButton(string fieldName, string action, string commandName, string text, bool causeValidation)
			: base(fieldName)
		{
			// this element shouldn't accept any css, ID is used to differentiate this element from others
			AllowingFormatting = false;

			// The ID is built from the action, so action Delete gives DeleteButton; buttons need
			// distinct actions to get distinct IDs.
			ID = action + "Button";
			this.runat = "server";

			// bool.ToString gives True or False, and that text is stored as the CausesValidation
			// attribute.
			this.CausesValidation = causeValidation.ToString();
			this.CommandName = commandName;
			this.Text = text;
		}
	}
}
