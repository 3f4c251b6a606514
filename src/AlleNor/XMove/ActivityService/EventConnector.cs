/*
 * Gives typed access to the shared ClientAdapter. An enum's member names become activity names,
 * optionally followed by an instance identifier so that one event type can be scoped per instance.
 * Publishing sends the ObjectSet's array from GetObjects, and subscribing registers the handler
 * under the same composed name, so publisher and subscriber must use the same identifier.
 * Disposing only drops the reference to the adapter.
 */
using System;

namespace AlleNor.XMove.ActivityService
{
    public class EventConnector<TEvents> : IDisposable
       where TEvents : struct
    {
        private bool _Disposed;
        private ClientAdapter _Adapter;
        private Type _TEventType;
        private string[] _EventNames;
        public EventConnector()
        {
            _Adapter = ClientAdapter.Current;
            _TEventType = typeof(TEvents);
            try
            {
                // Enum.GetNames throws ArgumentException for a struct that is not an enum, and the
                // constructor wraps it. The names are kept for subscribing to every event at once.
                _EventNames = Enum.GetNames(_TEventType);
            }
            catch (ArgumentException argex)
            {
                throw new ArgumentException("TEvent must be an Enum Type", argex);
            }
        }
        public void PublishEvent(TEvents Eventactivity, ObjectSet data)
        {
            PublishEvent(Eventactivity, (string)null, data);
        }
        public void PublishEvent(TEvents Eventactivity, string InstanceIdentifier, ObjectSet data)
        {
            // Values not defined in the enum, such as (TEvents)99, are rejected before anything is
            // published. data must not be null, because GetObjects is called on it.
            if (Enum.IsDefined(_TEventType, Eventactivity) == false)
            {
                throw new ArgumentException("Eventactivity is invalid", "Eventactivity");
            }
            if (String.IsNullOrEmpty(InstanceIdentifier))
            {
                _Adapter.PublishActivity(Eventactivity.ToString(), data.GetObjects());
            }
            else//InstanceMode
            {
                // The name and identifier are joined with no separator, so Act1 with identifier
                // "7" is published as "Act17".
                _Adapter.PublishActivity(Eventactivity.ToString() + InstanceIdentifier, data.GetObjects());
            }
        }

        public void SubscribeToEvent(TEvents activityname, String InstanceIdentifier, ActivityOccuredDelegate EventHandlingDelegate)
        {
            SubscribeToEvent(activityname.ToString(), InstanceIdentifier, EventHandlingDelegate);
        }

        public void SubscribeToEvent(TEvents activityname, ActivityOccuredDelegate EventHandlingDelegate)
        {
            // The string cast picks the identifier overload; a null identifier subscribes under
            // the plain enum name.
            SubscribeToEvent(activityname, (string)null, EventHandlingDelegate);
        }

        public void SubscribeToEvents(ActivityOccuredDelegate EventHandlingDelegate, params TEvents[] activitynames)
        {
            SubscribeToEvents(EventHandlingDelegate, (string)null, activitynames);
        }
        public void SubscribeToEvents(ActivityOccuredDelegate EventHandlingDelegate, string InstanceIdentifier, params TEvents[] activitynames)
        {
            // A null or empty list throws before anything is subscribed.
            if (activitynames == null || activitynames.Length == 0) { throw new ArgumentException("activityname"); }
            foreach (TEvents EventName in activitynames)
            {
                SubscribeToEvent(EventName.ToString(), InstanceIdentifier, EventHandlingDelegate);
            }
        }
        public void SubscribeToEvents(ActivityOccuredDelegate EventHandlingDelegate, string InstanceIdentifier)
        {
            // Uses the names captured in the constructor, so every member name of the enum gets
            // the handler, aliases included.
            foreach (string EventName in _EventNames)
            {
                SubscribeToEvent(EventName, InstanceIdentifier, EventHandlingDelegate);
            }
        }
        public void SubscribeToEvents(ActivityOccuredDelegate EventHandlingDelegate)
        {
            SubscribeToEvents(EventHandlingDelegate, (string)null);

        }
        private void SubscribeToEvent(string activityname, string InstanceIdentifier, ActivityOccuredDelegate EventHandlingDelegate)
        {
            if (String.IsNullOrEmpty(InstanceIdentifier))
            {
                _Adapter.SubscribeToActivity(activityname, EventHandlingDelegate);
            }
            else//InstanceMode
            {
                _Adapter.SubscribeToActivity(activityname + InstanceIdentifier, EventHandlingDelegate);
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// ClientAdapter.Current is shared by every connector in the domain, so a connector lets go
        /// of it without disposing it; the other connectors go on using it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing && _Adapter != null)
                {
                    _Adapter = null;
                }
                _Disposed = true;
            }
        }
        ~EventConnector()
        {
            Dispose(false);
        }
        #endregion
    }
}
