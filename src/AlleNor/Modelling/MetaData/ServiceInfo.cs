using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Provides WCF specific service setup information
    /// </summary>
    public class ServiceInfo : Attribute
    {
        /// <summary>
        /// The type derives from Attribute but has no AttributeUsage here, so the default usage
        /// rules apply.
        /// </summary>
        private string _ServiceName;
        private string _ServiceContract;
        private IList<string> _BindingBehaviors;
        private string _ServiceBaseAddress;
        /// <summary>
        /// Version is a decimal, so a value like 1.10 keeps its trailing zero.
        /// </summary>
        private decimal _Version;

        /// <summary>
        /// Gets or sets the base address at which the service is mounted
        /// </summary>
        public string ServiceBaseAddress
        {
            get { return _ServiceBaseAddress; }
            set { _ServiceBaseAddress = value; }
        }

        /// <summary>
        /// Gets or sets the string name of the interface definition (to be used by the implementing class)
        /// </summary>
        public string ServiceContract
        {
            get { return _ServiceContract; }
            set { _ServiceContract = value; }
        }

        /// <summary>
        /// Gets or sets the string name of the WCF service class (as typically used in the registry part of the config file)
        /// </summary>
        public string ServiceName
        {
            get { return _ServiceName; }
            set { _ServiceName = value; }
        }

        /// <summary>
        /// Gets or sets the list of binding behaviors
        /// </summary>
        public IList<string> BindingBehaviors
        {
            get { return _BindingBehaviors; }
            set { _BindingBehaviors = value; }
        }

        /// <summary>
        /// Gets or sets the service contract version number (typically in the form MM.mm)
        /// </summary>
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// Creates an instance of the ServiceInfo class
        /// </summary>
        /// <param name="serviceName">Name of the service (normall a name with a value separated by a dot), eg 'ProductSchema.ProductService'</param>
        /// <param name="contractName">The interface definition name (prefixed with the namespace to which it belongs) eg, 'ProductSchema.IProductService'</param>
        /// <param name="serviceBaseAddress">The address against which the service is mounted</param>
        /// <param name="version">The Service version number, eg 1.0</param>
        /// <param name="bindingBehavior">The binding behavior, typically 'WEBHTTPBinding'</param>
        public ServiceInfo(string serviceName, string contractName, string serviceBaseAddress, decimal version, IList<string> bindingBehavior)
        {
            // Only the service and contract names are required; the address and the binding list
            // may be null.
            InputValidator.ArgumentNullOrEmptyCheck(serviceName, "serviceName");
            InputValidator.ArgumentNullOrEmptyCheck(contractName, "contractName");

            _ServiceName = serviceName;
            _ServiceContract = contractName;
            // The caller's list is stored as given, so later changes to that list show up here.
            _BindingBehaviors = bindingBehavior;
            _ServiceBaseAddress = serviceBaseAddress;
            _Version = version;
        }
    }
}
