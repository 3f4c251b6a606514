/*
 * Models the behavior elements of a WCF configuration section. Behavior is the shared base that
 * writes a behavior element identified by its name attribute. Each subclass sets that name and
 * adds the child elements for one kind of behavior, and ServiceBehaviors wraps a single
 * ServiceBehavior in a serviceBehaviors element.
 */
namespace AlleNor.Modelling.MetaData.WCF
{
    /// <summary>
    /// 
    /// </summary>
    public class ServiceBehaviors : GenericElement
    {
        /// <summary>
        /// 
        /// </summary>
        public ServiceBehaviors()
            : base("serviceBehaviors")
        {
            // Only ServiceBehavior is added here; the two Ajax behaviors are not part of this
            // element.
            this.Children.Add(new ServiceBehavior());
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public abstract class Behavior: MarkUp
    {
        /// <summary>
        /// 
        /// </summary>
        public override string IdentityAttributeName
        {
            get
            {
                // Behaviors are identified by their name attribute, which each subclass sets in
                // its constructor.
                return "name";
            }
        }

        private string _MarkUpElementName = "behavior";
        /// <summary>
        /// 
        /// </summary>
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

        /// <summary>
        /// 
        /// </summary>
        public string name
        {
            get
            {
                return GetAttributeValue("name");
            }
            set
            {
                SetAttributeValue("name", value);
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class AspAjaxBehavior : Behavior
    {
        /// <summary>
        /// 
        /// </summary>
        public AspAjaxBehavior()
        {
            this.name = "AspAjaxBehavior";
            this.Children.Add(new EnableWebScript());
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class AjaxBehavior : Behavior
    {
        /// <summary>
        /// 
        /// </summary>
        public AjaxBehavior()
        {
            // Uses a WebHTTP child where AspAjaxBehavior uses EnableWebScript.
            this.name = "AjaxBehavior";
            this.Children.Add(new WebHTTP());
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class ServiceBehavior : Behavior
    {
        /// <summary>
        /// 
        /// </summary>
        public ServiceBehavior()
        {
            // The name is fixed, so every ServiceBehaviors element holds one behavior with this
            // name, carrying ServiceMetadata then ServiceDebug children.
            this.name = "ServiceBehavior";
            this.Children.Add(new ServiceMetadata());
            this.Children.Add(new ServiceDebug());
        }
    }
}
