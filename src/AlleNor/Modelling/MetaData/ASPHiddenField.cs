/*
 * Models an ASP.NET HiddenField server control as markup. It defaults the CLR type name, sets
 * runat and a static client ID mode at construction, and exposes Value as an alias of Text, with
 * "Value" reported as the text attribute name.
 */
using AlleNor.Modelling;

namespace AlleNor.Modelling.MetaData
{
    public class ASPHiddenField : ASPControl
    {
        private string _MarkUpElementName = "asp:HiddenField";
        public override string FullTypeName
        {
            get
            {
                // The type name is filled in on first read and kept in the base property
                // afterwards, so a name set earlier is not overwritten.
                if (base.FullTypeName == null)
                    base.FullTypeName = "System.Web.UI.WebControls.HiddenField";
                return base.FullTypeName;

            }
        }


        public ASPHiddenField(string id)
        {
            this.ID = id;
            this.runat = "server";
            // Static client ID mode keeps the rendered client id equal to the given id.
            this.ClientIDMode = "Static";
        }

        public override string TextAttributeName
        {
            get { return "Value"; }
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
        public string Value
        {
            set
            {
                this.Text = value;
            }
            get
            {
                return this.Text;
            }
        }
    }
}
