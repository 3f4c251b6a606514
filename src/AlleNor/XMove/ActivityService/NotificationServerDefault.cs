/*
 * Implements INotificationServer explicitly with empty methods, so publishing, subscribing,
 * removing and renewing do nothing; the members can only be reached through an INotificationServer
 * reference.
 */
namespace AlleNor.XMove.ActivityService
{
	class NotificationServerDefault:INotificationServer
	{

		#region INotificationServer Members

		void INotificationServer.PublishActivity(ActivityMessage amessage, ServiceContext PublicationSource)
		{
		}

		void INotificationServer.SubscribeToActivity(string ActivityName, ActivityOccuredDelegate aod, ServiceContext SubscriberName)
		{
		}

		void INotificationServer.RemoveSubscription(string ActivityName, ActivityOccuredDelegate aod, ServiceContext SubscriberName)
		{
		}

		void INotificationServer.RenewSubscriber(ServiceContext SubscriberName)
		{
		}
		#endregion
	}
}
