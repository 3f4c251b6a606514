/*
 * Defines an element type whose only behaviour is passing the name "webHttp" to its GenericElement
 * base.
 */
namespace AlleNor.Modelling.MetaData.WCF
{
    public class WebHTTP : GenericElement
    {
        public WebHTTP() : base("webHttp") { }
    }
}
