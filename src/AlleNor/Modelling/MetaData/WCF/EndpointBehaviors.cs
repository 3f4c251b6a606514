/*
 * Builds an endpointBehaviors element with two children, an AspAjaxBehavior followed by an
 * AjaxBehavior.
 */
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData.WCF
{
	public class EndpointBehaviors : GenericElement
	{
		public EndpointBehaviors()
			: base("endpointBehaviors")
		{
			Children.Add(new AspAjaxBehavior());
			Children.Add(new AjaxBehavior());
		}
	}
}
