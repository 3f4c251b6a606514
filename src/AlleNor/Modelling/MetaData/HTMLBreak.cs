/*
 * Models an HTML line-break element named "br " with a trailing space; it has no identity
 * attribute and is marked not templateable when constructed.
 */
namespace AlleNor.Modelling.MetaData
{
    public class HTMLBreak : MarkUp
    {
        string _MarkUpElementName = "br ";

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

        public override string IdentityAttributeName
        {
            get { return null; }
        }

        public HTMLBreak()
        {
            IsTemplateable = false;
        }
    }
}
