namespace AlleNor.Modelling.MetaData.WCF
{
    /// <summary>
    /// Describes the endpoint element contained in a WCF configuration file
    /// </summary>
    public class EndPoint : MarkUp
    {
        string _MarkUpElementName = "endpoint";
        
        public EndPoint():base()
        {        
        }

        public override string IdentityAttributeName
        {
            get { return "address"; }
        }

        /// <summary>
        /// The address, binding and contract are always written, even when they are empty. The
        /// behavior configuration is written only when it has a value.
        /// </summary>
        public EndPoint(string Address, string Binding, string Contract, string BehaviorConfiguration):this()
        {
             this.address = Address;
            this.binding = Binding;
            this.contract = Contract;
            if (!string.IsNullOrEmpty(BehaviorConfiguration))           
                this.behaviorConfiguration = BehaviorConfiguration;
            
        }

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

        #endregion

        /// <summary>
        /// The address that is exposed by the endpoint
        /// </summary>
        public string address
        { 
            get { return GetAttributeValue("address");} 
            set { SetAttributeValue("address", value);} 
        }

        /// <summary>
        /// Can be mapped to contract type (World Wide Web, Basic, Ajax, etc)
        /// </summary>
        public string binding 
        {
            get { return GetAttributeValue("binding"); }
            set { SetAttributeValue("binding", value); }
        }

        /// <summary>
        /// The interface name
        /// </summary>
        public string contract 
        {
            get { return GetAttributeValue("contract"); }
            set { SetAttributeValue("contract", value); }
        }

        /// <summary>
        /// The configuration to use when processing this service contract
        /// </summary>
        public string behaviorConfiguration 
        {
            get { return GetAttributeValue("behaviorConfiguration"); }
            set { SetAttributeValue("behaviorConfiguration", value); }
        }
    }

    /// <summary>
    /// Describes the endpoint element contained in a WCF configuration file with built in support for ASP.NET Ajax Extensions
    /// </summary>
    public class AspAjaxEndPoint : EndPoint
    {
        /// <summary>
        /// The behavior names in these subclasses must match behaviors declared elsewhere in the
        /// same configuration file.
        /// </summary>
        public AspAjaxEndPoint(string Contract)
            : base("AspAjax", "webHttpBinding", Contract, "AspAjaxBehavior")
        {
        }
    }

    /// <summary>
    /// Describes the endpoint element contained in a WCF configuration file with built in support for JSON processing
    /// </summary>
    public class AjaxEndPoint : EndPoint
    {
        public AjaxEndPoint(string Contract)
            : base("Ajax", "webHttpBinding", Contract, "AjaxBehavior")
        {

        }
    }

    /// <summary>
    /// Describes the endpoint element contained in a WCF configuration file with metadata exchange protocols
    /// </summary>
    public class MetadataEndPoint : EndPoint
    {
        /// <summary>
        /// The metadata exchange endpoint has no behavior configuration, so that attribute is
        /// omitted.
        /// </summary>
        public MetadataEndPoint(): base ("mex", "mexHttpBinding", "IMetadataExchange", null)
        {

        }

    }

    /// <summary>
    /// Describes the endpoint element contained in a WCF web service  config file
    /// </summary>
    public class WSEndPoint : EndPoint
    {
        /// <summary>
        /// An empty address places this endpoint at the service's base address.
        /// </summary>
        public WSEndPoint(string Contract)
            : base("", "wsHttpBinding", Contract, null)
        {
        }
    }

    /// <summary>
    /// Describes the endpoint element contained in a WCF config file
    /// </summary>
    public class BasicEndPoint : EndPoint
    {
        public BasicEndPoint(string Contract)
            : base("basicWS", "basicHttpBinding", Contract, null)
        {
        }
    }
}
