/*
 * Attribute that holds a service name and a contract name as strings; the constructor passes both
 * to ExceptionGateway.CheckIsNullOrEmpty before storing them.
 */
using System;

namespace AlleNor.Modelling.MetaData
{
    public class WCFServiceInfo : Attribute
    {
        private string _ServiceName;

        private string _ServiceContract;

        /// <summary>
        /// The setter stores any value, null included, without the constructor's check; the same
        /// holds for ServiceName.
        /// </summary>
        public string ServiceContract
        {
            get
            {
                return _ServiceContract;
            }
            set
            {
                _ServiceContract = value;
            }
        }

        public string ServiceName
        {
            get
            {
                return _ServiceName;
            }
            set
            {
                _ServiceName = value;
            }
        }

        /// <summary>
        /// Order matters: service name first, then contract name.
        /// </summary>
        public WCFServiceInfo(string serviceName, string contractName)
        {
            ExceptionGateway.CheckIsNullOrEmpty(serviceName, "serviceName");
            ExceptionGateway.CheckIsNullOrEmpty(contractName, "contractName");
            this._ServiceName = serviceName;
            this._ServiceContract = contractName;
        }
    }
}
