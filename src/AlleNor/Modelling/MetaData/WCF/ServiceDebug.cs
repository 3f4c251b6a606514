/*
 * Markup for a WCF serviceDebug element, which has no identity attribute; the constructor sets
 * includeExceptionDetailInFaults to "true", and the property reads and writes that attribute's
 * text.
 */
namespace AlleNor.Modelling.MetaData.WCF
{
    public class ServiceDebug : MarkUp
    {
        private string _MarkUpElementName = "serviceDebug";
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


        public string includeExceptionDetailInFaults
        {
            get { return GetAttributeValue("includeExceptionDetailInFaults"); }
            set { SetAttributeValue("includeExceptionDetailInFaults", value); }
        }

        public ServiceDebug()
        {
            includeExceptionDetailInFaults = "true";
        }
    }
}
