/*
 * Models an ASP.NET WebForms asp:TextBox element as metadata that can be written out as markup.
 * The constructors give the box an ID and runat attribute and, unless told otherwise, a Text
 * binding built by ASPBinder from the field name. Nearly every typed property is a thin string
 * wrapper over the inherited attribute store. The static helpers change a given box's attributes
 * in place to switch between multi-line, single-line and read-only presentation. The pseudo code
 * properties return C# type names and expressions as strings rather than markup attributes.
 */
namespace AlleNor.Modelling.MetaData
{
    public class ASPTextBox : ASPInputWebControl
    {
        private string _MarkUpElementName = "asp:TextBox";

        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        /// <summary>
        /// For fieldName "Name" the ID becomes "txtName"; when unbound is true, Text is left unset
        /// so no binding expression is written.
        /// </summary>
        public ASPTextBox(string fieldName, bool unbound) : base(fieldName)
        {
            ID = "txt" + fieldName;
            runat = "server";
            if (!unbound)
                this.Text = ASPBinder.GetSimpleBindExpression(fieldName);
        }

        /// <summary>
        /// Creates a bound box by passing unbound as false.
        /// </summary>
        public ASPTextBox(string fieldName) : this(fieldName,false) { }

        /// <summary>
        /// Writes fixed Width and TextMode values; SetSingleLine undoes this by removing both
        /// attributes rather than writing single-line values.
        /// </summary>
        public static void SetMultiLine(ASPTextBox textBox)
        {
            textBox.Width = "500px";
            textBox.TextMode = "MultiLine";
        }

        public static void SetSingleLine(ASPTextBox textBox)
        {
            textBox.RemoveAttribute("Width");
            textBox.RemoveAttribute("TextMode");
        }

        #region Pseudo Code Properties 

        /// <summary>
        /// Fills the base value with the WebForms TextBox type name only while it is still null, so
        /// a value already set is kept.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                if ((base.FullTypeName == null))
                    base.FullTypeName = "System.Web.UI.WebControls.TextBox";
                return base.FullTypeName;
            }
        }

        /// <summary>
        /// Names the control property that holds the user's input; DefaultValueStatment below gives
        /// the C# expression for its empty value.
        /// </summary>
        public override string UserValuePropertyStatment
        {
            get { return "Text"; }
        }

        public override string DefaultValueStatment
        {
            get { return "string.Empty"; }
        }
        /// <summary>
        /// Each wrapper in this group reads and writes the attribute of the same name as a plain
        /// string, so values such as "True" are stored exactly as given.
        /// </summary>
        public string AutoCompleteType
        {
            get { return this.GetAttributeValue("AutoCompleteType"); }
            set { this.SetAttributeValue("AutoCompleteType", value); }
        }

        public string AutoPostBack
        {
            get { return this.GetAttributeValue("AutoPostBack"); }
            set { this.SetAttributeValue("AutoPostBack", value); }
        }

        public string CausesValidation
        {
            get { return this.GetAttributeValue("CausesValidation"); }
            set { this.SetAttributeValue("CausesValidation", value); }
        }

        public string Columns
        {
            get { return this.GetAttributeValue("Columns"); }
            set { this.SetAttributeValue("Columns", value); }
        }

        public string MaxLength
        {
            get { return this.GetAttributeValue("MaxLength"); }
            set { this.SetAttributeValue("MaxLength", value); }
        }

        public string ReadOnly
        {
            get { return this.GetAttributeValue("ReadOnly"); }
            set { this.SetAttributeValue("ReadOnly", value); }
        }

        public string Rows
        {
            get { return this.GetAttributeValue("Rows"); }
            set { this.SetAttributeValue("Rows", value); }
        }

        public string TextMode
        {
            get { return this.GetAttributeValue("TextMode"); }
            set { this.SetAttributeValue("TextMode", value); }
        }

        public string ValidationGroup
        {
            get { return this.GetAttributeValue("ValidationGroup"); }
            set { this.SetAttributeValue("ValidationGroup", value); }
        }

        public string Wrap
        {
            get { return this.GetAttributeValue("Wrap"); }
            set { this.SetAttributeValue("Wrap", value); }
        }

      #endregion
        /// <summary>
        /// Sets both ReadOnly and Enabled as string literals and replaces any existing CssClass
        /// with TextBoxReadOnly.
        /// </summary>
        public static void SetReadOnlyBehavior(ASPTextBox textBox)
        {
            textBox.ReadOnly = "True";
            textBox.Enabled = "False";
            textBox.CssClass = "TextBoxReadOnly";

        }
    }
}
