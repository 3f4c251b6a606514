namespace AlleNor.XMove.ActivityService
{
	#region Imports
	#endregion

	/// <summary>
	/// Constants holder class.
	/// </summary>
	internal sealed class Constants
	{
		#region Numbers
		/// <summary>
		/// Default time to wait before expiring the subscriber
		/// </summary>
		internal const int SUBSCRIBER_EXPIRY_DEFAULT_MILLISECONDS = 3600000;
		/// <summary>
		/// Time to wait between checking if the subscriber has renewed
		/// </summary>
		internal const int SUBSCRIBER_EXPIRATION_CHECK_INTERVAL_MILLISECONDS = 600000;
		/// <summary>
		/// Default time to check if the provider and server are active 
		/// </summary>
		internal const int PROVIDER_DEFAULT_IS_ONLINE_NOTIFICATION_INTERVAL_MILLISECONDS = 1800000;
		/// <summary>
		/// Initial wait for the 1st online registration
		/// </summary>
		internal const int PROVIDER_INITIAL_IS_ONLINE_NOTIFICATION_WAIT_MILLISECONDS = 5000;
		#endregion
		#region Strings
		/// <summary>
		/// The default name of the service
		/// </summary>
		internal const string PROVIDER_DEFAULT_SERVICENAME = "Default Provider instance name: This value should be Externalized";
		/// <summary>
		/// The default name of the service
		/// </summary>
		internal const string SERVER_DEFAULT_SERVICENAME = "Default Server instance name: This value should be Externalized";
		/// <summary>
		/// Name of the inbound queue to the server
		/// </summary>
		internal const string QUEUENAME_NOTIFICATIONSERVER_INBOUND = @".\Private$\SERVER_INBOUND_B9E9F152B6E541af9EFBC464EE19E000";
		#endregion
	}
}
