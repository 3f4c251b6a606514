/*
 * Models an HTML a element whose href, target and text are string attributes, while the
 * constructor puts the visible text into a TEXTLiteral child.
 */
namespace AlleNor.Modelling.MetaData
{
    public class HTMLAnchor : HTMLElement
    {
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

        public string href
        {
            get { return GetAttributeValue("href"); }
            set { SetAttributeValue("href", value); }
        }
        public string target
        {
            get { return GetAttributeValue("target"); }
            set { SetAttributeValue("target", value); }
        }
        public string text
        {
            get
            {
                return GetAttributeValue("text");
            }
            set
            {
                SetAttributeValue("text", value);
            }
        }

        private string _MarkUpElementName = "a";

        public HTMLAnchor(
            string hrefParam,
            string text,
            string onClick,
            string id,
            string style,
            string classParam)
            : base(id, style, classParam)
        {
            // Inside the constructor, text refers to the parameter, not the property, so the link
            // text becomes a child literal rather than the "text" attribute.
            Children.Add(new TEXTLiteral(text));
            href = hrefParam;
            onclick = onClick;
        }
    }

}
