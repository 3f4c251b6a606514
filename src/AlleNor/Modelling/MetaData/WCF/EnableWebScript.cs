/*
 * Markup element named enableWebScript, adding no attributes or children itself.
 */
namespace AlleNor.Modelling.MetaData.WCF
{
    public class EnableWebScript : GenericElement
    {
        public EnableWebScript()
            : base("enableWebScript")
        {
    
        }
    }
}
