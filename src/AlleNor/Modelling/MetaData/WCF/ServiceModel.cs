/*
 * Builds the system.serviceModel configuration element, whose two children are a Services element
 * built from the given service infos and a Behaviors element. The ServiceMetadata markup element
 * turns on httpGetEnabled as soon as it is created.
 */
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData.WCF
{
    /// <summary>
    /// Describes the servicemodel configuration element contained in a WCF configuration file
    /// </summary>    
    public class ServiceModel : GenericElement
    {
        public ServiceModel(IEnumerable<ServiceInfo> services)
            : base("system.serviceModel")
        {
            // Level and writing style are fixed before the children are added.
            this.Level = 2;
            this.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
            // Order matters for output: Services comes first, then Behaviors.
            this.Children.Add(new Services(services));
            this.Children.Add(new Behaviors());
        }

    }

 


    /// <summary>
    /// Describes the serviceMetadata element contained in a WCF configuration file
    /// </summary>
    public class ServiceMetadata : MarkUp
    {
        string _MarkUpElementName = "serviceMetadata";

        #region override members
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

        public override string IdentityAttributeName
        {
            // No attribute identifies this element, so null is returned.
            get { return null; }           
        }
       
        #endregion
        
        public string httpGetEnabled
        {
            get { return GetAttributeValue("httpGetEnabled"); }
            set { SetAttributeValue("httpGetEnabled", value); }
        }



        public ServiceMetadata() 
        {
            // The value is the string "true", since attributes are held as text.
            this.httpGetEnabled = "true";
        }

       


    }

  
}
