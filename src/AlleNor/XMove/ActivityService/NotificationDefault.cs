/*
 * INotification that does nothing: publish and subscription calls are ignored, and Initialize, an
 * extra member outside the interface, always returns true.
 */
using AlleNor;
namespace AlleNor.XMove.ActivityService
{
    class NotificationDefault : INotification
    {
        #region INotification Members
        public bool Initialize(InitialzationInfo info) { return true; }
        public void PublishActivity(ActivityMessage aMessage, ServiceContext serviceContext) {}
        public void SubscribeToActivity(string ActivityName, ServiceContext serviceContext) {}
        public void UnSubscribeFromActivity(string ActivityName, ServiceContext serviceContext) {}
        #endregion
    }
}
