/*
 * Describes an asp:CheckBox element for markup generation: Checked and TextAlign are kept as
 * markup attributes through GetAttributeValue and SetAttributeValue, Checked is reported as the
 * user-value property with "false" as its default, and the CheckBox control type name is filled in
 * on first read.
 */
namespace AlleNor.Modelling.MetaData
{
    public class ASPCheckBox : ASPInputWebControl
    {

        public override string FullTypeName
        {
            get
            {
                // Lazy default: the first read after construction stores the CheckBox type name in
                // the base, so later reads return whatever is stored there.
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.CheckBox";
                }

                return base.FullTypeName;
            }
        }



        public string Checked
        {
            get
            {
                return GetAttributeValue("Checked");
            }
            set
            {
                SetAttributeValue("Checked", value);
            }
        }



        public override string MarkUpElementName
        {
            get
            {
                return this._MarkUpElementName;
            }
            set
            {
                this._MarkUpElementName = value;
            }
        }
        string _MarkUpElementName = "asp:CheckBox";


        public override string UserValuePropertyStatment
        {
            get { return "Checked"; }
        }

        public override string DefaultValueStatment
        {
            get { return "false"; }
        }

        public string TextAlign
        {
            get
            {
                return GetAttributeValue("TextAlign");
            }
            set
            {
                SetAttributeValue("TextAlign", value);
            }
        }


        /// <summary>
        /// The ID gets a "chkBx" prefix, so Id "Active" gives "chkBxActive". A null text leaves
        /// Text unset. Unless unbound, Checked holds ASPBinder's bind expression for fieldName.
        /// textAlign is assigned even when null.
        /// </summary>
        public ASPCheckBox(string fieldName, string Id, string text,string textAlign,bool unbound ): base(fieldName)
        {
            this.ID = "chkBx"+ Id;
            if (text != null)
            {
                this.Text = text;
            }

            if (!unbound)
            {
                this.Checked = ASPBinder.GetSimpleBindExpression(fieldName);
            }

            TextAlign = textAlign;
        }

        public ASPCheckBox(string fieldName)
            : base(fieldName)
        {
        }
    }
}
