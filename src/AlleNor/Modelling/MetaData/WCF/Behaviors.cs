/*
 * Builds the WCF configuration behaviors element, holding an EndpointBehaviors child followed by a
 * ServiceBehaviors child.
 */
namespace AlleNor.Modelling.MetaData.WCF
{
    /// <summary>
    /// 
    /// </summary>
    public class Behaviors: GenericElement
    {
        /// <summary>
        /// 
        /// </summary>
        public Behaviors()
            :base("behaviors")
        {
            this.Children.Add(new EndpointBehaviors());
            this.Children.Add(new ServiceBehaviors());
        }
    }
}
