/*
 * Models an asp:TemplateField element whose HeaderText and SortExpression live as markup
 * attributes. Both start as the field name given to the constructor. The element name can be
 * replaced through its setter.
 */
namespace AlleNor.Modelling.MetaData
{
    public class ASPTemplateField : MarkUp
    {
        public override string IdentityAttributeName
        {
            // Null, because the template field has no identity attribute.
            get { return null; }
        }

        string _MarkUpElementName = "asp:TemplateField";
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

        public string HeaderText
        {
            get { return base.GetAttributeValue("HeaderText"); }
            set { base.SetAttributeValue("HeaderText", value); }
        }

        public string SortExpression
        {
            get { return base.GetAttributeValue("SortExpression"); }
            set { base.SetAttributeValue("SortExpression", value); }
        }

        public ASPTemplateField(string FieldName) 
        {
            HeaderText = FieldName;
            SortExpression = FieldName;
        }
    }
}
