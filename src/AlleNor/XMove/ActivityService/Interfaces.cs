using System;

namespace AlleNor.XMove.ActivityService
{
    /// <summary>
    /// Interface reference to the NOTIFICATIONSERVER class. It is a singlteon
    /// container bound service class that can be accessed from a shared context of objects
    /// The interface is exposed through serialized ref tp remoting clients.
    /// Is has further role to encapsulate and expose methodsfor republishing listeners
    /// </summary>
    internal interface INotificationServer
    {
        void PublishActivity(ActivityMessage amessage, ServiceContext PublicationSource);
        void SubscribeToActivity(string ActivityName, ActivityOccuredDelegate aod, ServiceContext SubscriberName);
        void RemoveSubscription(string ActivityName, ActivityOccuredDelegate aod, ServiceContext SubscriberName);
        void RenewSubscriber(ServiceContext SubscriberName);
    }

    #region Fault related
    /// <summary>
    /// An enum resembling common fault types.
    /// </summary>
    public enum FaultTypes
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3,
        Unknown = 4,
    }
    #endregion
    #region IRecoverService
    /// <summary>
    /// Interface with common recovery capabilities.
    /// </summary>
    public interface IRecovery
    {
        /// <summary>
        /// ClientAdapter keys this by its install-and-domain hash. Write stores the serialized
        /// queue name with a UTC time, and Read returns those bytes.
        /// </summary>
        byte[] Read(Int32 UniqueHashcode);
        void Write(Int32 UniqueHashcode, DateTime ServerTime, byte[] data);
    }
    #endregion 
    public interface IDataProvider
    {
        byte[] Read(Guid Key);
        Guid Write(Guid Key, DateTime ServerTime, byte[] data);
    }
    /// <summary>
    /// ClientAdapter raises Online only when the provider reports a positive up time.
    /// </summary>
    public interface IClientHealth:IHealth
    {
        event System.EventHandler Online;
    }
    public interface IFault
    {
        void Publish(FaultTypes faulttype, string[] Message, object data, Exception ex);
        void Publish(FaultTypes faulttype, string[] Message);
    }
    /// <summary>
    /// ClientAdapter returns -1 from these when a call fails.
    /// </summary>
    public interface IHealth
    {
        int GetUpTime();
        long GetWorkingSet();
        int Enumerate(String ResourceName);
    }
    internal interface INotification
    {
        void PublishActivity(ActivityMessage aMessage,ServiceContext serviceContext);
        void SubscribeToActivity(string ActivityName,ServiceContext serviceContext);
        void UnSubscribeFromActivity(string ActivityName,ServiceContext serviceContext);
    }
}
