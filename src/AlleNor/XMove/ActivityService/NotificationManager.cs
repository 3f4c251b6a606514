using System;
using AlleNor;

namespace AlleNor.XMove.ActivityService
{
    /// <summary>
    /// ClientAdapter only tests for InternalOnly. Any other value, Undefined included, creates the
    /// providers and the session queue.
    /// </summary>
    public enum GlobalNotificationUsageOptions
    {
        InternalOnly = 0,
        WhenAvailable = 1,
        Required = 2,
        Undefined = 3,
    }
    public enum ServiceClassifications
    {
        ClientAdapter = 0,
        Provider = 1,
        Server = 2
    }
#if DUPLICATE_NOTIFICATIONEVENTARGS // duplicate of NotificationEventArgs.cs, which is the one built
    public class NotificationEventArgs : EventArgs
    {
        public string ActivityName
        {
            get
            {
                return "";
            }
        }
    }
#endif

    public delegate void NotificationEventHandler(object source, NotificationEventArgs e);
}
