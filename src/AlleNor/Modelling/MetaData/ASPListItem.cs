using AlleNor.Modelling.Generators;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Provides programmatic access to asp:ListItem markup
    /// </summary>
    public class ASPListItem : MarkUp
    {
        /// <summary>
        /// Element name used for the markup tag; it can be replaced per instance through
        /// MarkUpElementName.
        /// </summary>
        private const string MARKUP_ELEMENT_NAME = "asp:ListItem";

        private string _MarkUpElementName = MARKUP_ELEMENT_NAME;

        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value;}
        }

        /// <summary>
        /// The Text attribute identifies a list item, where other markup is identified by its ID.
        /// </summary>
        public override string IdentityAttributeName
        {
            get { return "Text"; }
        }

        /// <summary>
        /// Specifies whether the item is enabled.
        /// </summary>
        public string Enabled
        {
            get
            {
                return GetAttributeValue("Enabled");
            }
            set
            {
                SetAttributeValue("Enabled", value);
            }
        }

        /// <summary>
        /// Specifies whether the item is selected.
        /// </summary>
        public string Selected
        {
            get
            {
                return GetAttributeValue("Selected");
            }
            set
            {
                SetAttributeValue("Selected", value);
            }
        }

        /// <summary>
        /// Gets or sets the text for a list item.
        /// </summary>
        public string Text
        {
            get
            {
                return GetAttributeValue("Text");
            }
            set
            {
                SetAttributeValue("Text", value);
            }
        }

        /// <summary>
        /// Gets or sets the value assigned to a list item.
        /// </summary>
        public string Value
        {
            get
            {
                return GetAttributeValue("Value");
            }
            set
            {
                SetAttributeValue("Value", value);
            }
        }

        /// <summary>
        /// The item text goes in as a child literal rather than a Text attribute, so Text reads
        /// empty unless it is set separately, even though IdentityAttributeName points at it.
        /// </summary>
        public ASPListItem(string item)
        {
            // Formatting is switched off so the literal stays inline between the tags; added line
            // breaks or indents would become part of the item text.
            AllowingFormatting = false;
            Children.Add(new TEXTLiteral(item));
        }
    }
}
