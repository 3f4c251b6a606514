using System;

namespace AlleNor.Modelling.MetaData
{
    /// ASP 3.5 controls only have  methods/properties for metadata that is commonly requested by webpages (and not for edge cases>
    public class ASPLabel : ASPWebControl
    {
        public enum LabelUsage
        {
            FieldValue,
            FieldTitle
        }

        public override string FullTypeName
        {
            get
            {
                // The default type name is stored on first read, so a value set earlier is kept.
                if (base.FullTypeName == null)
                    base.FullTypeName = "System.Web.UI.WebControls.Label";

                return base.FullTypeName;
            }
        }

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

        private string _MarkUpElementName = "asp:Label";

        public string AssociatedControlID
        {
            get
            {
                return this.GetAttributeValue("AssociatedControlID");
            }
            set
            {
                this.SetAttributeValue("AssociatedControlID", value);
            }
        }

        public string FontBold
        {
            get { return GetAttributeValue("Font-Bold"); }
            set { SetAttributeValue("Font-Bold", value); }
        }


        public ASPLabel(string fieldName, LabelUsage usage, string cssClass)
            : this(fieldName, usage, null, cssClass)
        { }

        /// <summary>
        /// Create a Label for a field
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="usage"></param>
        /// <param name="cssClass">this cannot be omitted as an empty string to display the label without any styling</param>
        /// <param name="displayText">Text to display,  
        /// if the usage is field value and display text is empty the the data field value will be displayed</param>
        public ASPLabel(string fieldName, LabelUsage usage, string displayText, string cssClass)
            : this(fieldName)
        {
            this.runat = "server";
            if (!string.IsNullOrEmpty(cssClass))
                this.CssClass = cssClass;

            switch (usage)
            {
                case LabelUsage.FieldValue:
                    // A field value label gets the id "lblValueOf" plus the field name, e.g.
                    // "lblValueOfPrice"; a title label gets "lblPrice".
                    this.ID = "lblValueOf" + fieldName;
                    // An empty or null display text binds the label to the field value through an
                    // Eval expression.
                    if (string.IsNullOrEmpty(displayText))
                        this.Text = ASPBinder.GetSimpleEvalExpression(fieldName, true);
                    else
                        this.Text = displayText;
                    break;
                case LabelUsage.FieldTitle:
                    this.ID = "lbl" + fieldName;
                    // Only null falls back to the field name, e.g. "Price: "; an empty string is
                    // kept, giving a label with no text.
                    this.Text = displayText == null ? fieldName + ": " : displayText;
                    break;
                default:
                    // Reached only for a value cast outside the two defined usages.
                    throw new InvalidOperationException("Label Type not defined");
            }
        }
        /// <summary>
        /// Create a Label that is completely used to display text
        /// The format of the text is not formatted by defaul... you can set that up using the AllowingFormatting attribute
        /// </summary>
        public ASPLabel(string fieldName, string id, string text, string toolTip, string cssClass)
            : this(fieldName)
        {
            // Both id and text are required here, unlike the field constructors that derive them
            // from the field name.
            InputValidator.ArgumentNullOrEmptyCheck(id, "id");
            InputValidator.ArgumentNullOrEmptyCheck(text, "text");
            if (!string.IsNullOrEmpty(cssClass))
                this.CssClass = cssClass;
            
            this.ID = id;
            
            this.Text = text;

            if (!string.IsNullOrEmpty(toolTip))
                base.ToolTip = MarkUp.EncodeHTMLAttribute(toolTip);
        }
        
        public ASPLabel(string fieldName)
            : base(fieldName)
        {
            // Every constructor passes through here, so all labels start unformatted with a static
            // client id.
            AllowingFormatting = false;
            ClientIDMode = "Static";
        }
    }
}
