/*
 * Holds the ServiceIdentifier for a service. The constructors chain, so each context starts with a
 * new identifier, then gets a name, then a session GUID. ClientAdapter builds one with its class
 * name and a new GUID, and that GUID also names its queue.
 */
using System;

namespace AlleNor.XMove.ActivityService
{
    [Serializable]
    public class ServiceContext
    {
        private ServiceIdentifier _ServiceID;

        #region properties
        public ServiceIdentifier ServiceID
        {
            get { return _ServiceID; }
            set { _ServiceID = value; }
        }
        #endregion
        #region constructors
        public ServiceContext()
        {
            _ServiceID = new ServiceIdentifier();
        }


        public ServiceContext(string ServiceName)
            : this()
        {
            _ServiceID.ServiceName = ServiceName;
        }

        public ServiceContext(string ServiceName, Guid ServiceSessionID)
            : this(ServiceName)
        {
            _ServiceID.SessionID = ServiceSessionID;
        }
        #endregion
    }

}
