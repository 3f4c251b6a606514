namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Provides programmatic access to asp:ValidationSummary markup
    /// </summary>
    public class ASPValidationSummary : ASPWebControl
    {
        /// <summary>
        /// Element name kept per instance, so a derived control or caller can replace the tag.
        /// </summary>
        private string _MarkUpElementName = "asp:ValidationSummary";

        public override string FullTypeName
        {
            get
            {
                // The default type name is set lazily, only when no value was already assigned.
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.ValidationSummary";
                }
                return base.FullTypeName;
            }
        }
        
        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        /// <summary>
        /// Gets or sets a value that specifies how the ValidationSummary control displays error messages.
        /// </summary>
        public string DisplayMode
        {
            // All attributes are kept as raw strings and no values are checked here.
            get
            {
                return GetAttributeValue("DisplayMode");
            }
            set
            {
                SetAttributeValue("DisplayMode", value);
            }
        }

        /// <summary>
        /// A value that indicates whether client-side validation is enabled.
        /// </summary>
        public string EnableClientScript
        {
            get
            {
                return GetAttributeValue("EnableClientScript");
            }
            set
            {
                SetAttributeValue("EnableClientScript", value);
            }
        }

        /// <summary>
        /// Gets or sets the header text displayed at the top of the summary.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return GetAttributeValue("HeaderText");
            }
            set
            {
                SetAttributeValue("HeaderText", value);
            }
        }

        /// <summary>
        /// A value that indicates whether error messages are displayed in a message box.
        /// </summary>
        public string ShowMessageBox
        {
            get
            {
                return GetAttributeValue("ShowMessageBox");
            }
            set
            {
                SetAttributeValue("ShowMessageBox", value);
            }
        }

        /// <summary>
        /// A value that indicates whether the ValidationSummary control displays error messages inline along with the header text.
        /// </summary>
        public string ShowSummary
        {
            get
            {
                return GetAttributeValue("ShowSummary");
            }
            set
            {
                SetAttributeValue("ShowSummary", value);
            }
        }

        /// <summary>
        /// Gets or sets the group of validation controls for which the ValidationSummary control validates when validation is performed.
        /// </summary>
        public string ValidationGroup
        {
            get
            {
                return GetAttributeValue("ValidationGroup");
            }
            set
            {
                SetAttributeValue("ValidationGroup", value);
            }
        }

        /// <summary>
        /// Creates a validation summary for the given entity.
        /// </summary>
        public ASPValidationSummary(string entityName) 
            : base(entityName)
        {
            // The ID is derived from the entity name, e.g. "Customer" gives
            // "CustomerValidationSummary". Two summaries for the same entity on one page would get
            // the same ID.
            ID = entityName + "ValidationSummary";
            // runat="server" makes the markup a server control; without it the page would not
            // process it as a ValidationSummary.
            runat = "server";
        }
    }
}
