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

    public delegate void NotificationEventHandler(object source, NotificationEventArgs e);
}
