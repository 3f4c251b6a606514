/*
 * Process-wide publish/subscribe adapter. Local handlers live in an ActivityOccuredDelegatePool,
 * and unless the configured scope is InternalOnly, activities also go to a primary provider and an
 * optional standby, while remote activities arrive through a private MSMQ queue named for this
 * session. The static constructor reads the scope and the recovery flag from configuration and
 * builds the single instance exposed by Current. Publishing runs local handlers first and then
 * calls the providers, while messages read from the queue are only published locally. With
 * recovery on, the previous session's queue name is stored under a key, and messages left in that
 * queue are moved into the new queue at startup.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Threading;
using AlleNor.Serialization;

namespace AlleNor.XMove.ActivityService
{
    public class ClientAdapter : IClientHealth, IHealth, IDisposable
    {
        #region Constants
        /// <summary>
        /// InitializePersistentQueue appends the session GUID to this local private queue path, so
        /// each adapter instance gets its own queue.
        /// </summary>
        private const string NAME_QUEUE_INBOUND_PREFIX = @".\Private$\ClientAdapter_InBound_Publication_";
        private const string CLASS_LOGICAL_NAME = "ClientAdapter_AlleNor.XMove.ActivityService";
        #endregion
        #region Fields-Private-Static
        /// <summary>
        /// Single instance that can live in a container which has singleton capacity
        /// </summary>
        private static ClientAdapter _Instance;
        #endregion
        #region Fields-Private
        /// <summary>
        /// True only when the standby provider is configured; each standby call checks it first,
        /// because _StandByProvider is otherwise null.
        /// </summary>
        private bool _IsStandbyProviderActive;
        private ObjectFactory _ObjectFactory;
        private SystemPresence _Presence;
        /// <summary>
        /// Counts the messages moved from the previous session's queue; -1 marks a failed recovery.
        /// </summary>
        private int _RecoveredMessageCount;
        private bool _IsCurrentSessionRecoverable;
        #region Recovery
        private IRecovery _QueueRecoverer;
        private bool _IsRecoverable;
        #endregion
        #region Internals
        /// <summary>
        /// That queue represent one session.
        /// </summary>
        private string _QueueName;
        private MessageQueue _InboundQueue;
        private ServiceContext _ServiceContext;
        private bool _Disposed;
        #endregion
        #region Activity Subscriber Administration
        /// <summary>
        /// Names currently registered with the providers; RemoveSubscription removes a name when
        /// the last local handler for it goes.
        /// </summary>
        private StringCollection _SubscribedActivities;
        #endregion
        #region Notifications
        private Provider _provider;
        private Provider _StandByProvider;
        #endregion
        #region Event Subscribers 
        private ActivityOccuredDelegatePool _LocalDelegatePool;
        private GlobalNotificationUsageOptions _AdapterScope;
        #endregion
        #endregion
        #region Fields-Private-Construction
        private ReceiveCompletedEventHandler _InboundQueueReceiveCompletedDelegate;
        #endregion
        /// <summary>
        /// Gets a combined hash code of AppDomain.CurrentDomain.SetupInformation.ApplicationBase and 
        /// AppDomain.CurrentDomain.FriendlyName
        /// </summary>
        private static int GetInstallAndAppDomainCode()
        {
            // This int is the key under which the session queue name is written and later read
            // back for recovery.
            return (AppDomain.CurrentDomain.SetupInformation.ApplicationBase + AppDomain.CurrentDomain.FriendlyName).GetHashCode();
        }
        #region Properties
        public static ClientAdapter Current
        {
            get { return _Instance; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of ClientAdapter and does basic common initialization
        /// </summary>
        private ClientAdapter(GlobalNotificationUsageOptions adapterscope, bool isrecoverable)
        {
            //Administration & Construction
            _SubscribedActivities = new StringCollection();
            // The new GUID is this session's ID. It names the inbound queue and is part of the
            // ServiceID set on outgoing messages.
            _ServiceContext = new ServiceContext(CLASS_LOGICAL_NAME, Guid.NewGuid());
            //Runtime
            _LocalDelegatePool = new ActivityOccuredDelegatePool();
            _AdapterScope = adapterscope;
            //Determine activity mode
            if (adapterscope != GlobalNotificationUsageOptions.InternalOnly)
            {
                //Setup Providers
                _provider = (Provider)CreateObject(ObjectFactory.Outputs.GlobalNotificationService);
                // The two-argument CreateObject returns null when the standby is not configured,
                // which leaves only the primary provider.
                _StandByProvider = (Provider)CreateObject(ObjectFactory.Outputs.GlobalNotificationServiceStandBy, false);
                if (_StandByProvider != null) { _IsStandbyProviderActive = true; }
                //Initialize recovery facilities
                _IsRecoverable = isrecoverable;
                if (_IsRecoverable)
                {
                    _QueueRecoverer = (IRecovery)CreateObject(ObjectFactory.Outputs.SessionRecoveryService);
                }
                //Create persistent queue, doing with start of a session
                _QueueName = InitializePersistentQueue();
                RecoverPreviousSessionData();
                SaveCurrentSessionQueueName(_QueueName);
                // The providers receive the queue name and this service's context before any
                // subscription reaches them.
                InitializeProvider(new InitialzationInfo(_QueueName, _ServiceContext));
                _Presence = new SystemPresence();
                // Presence only feeds Online in the global scopes; in InternalOnly scope _Presence
                // stays null.
                _Presence.Online += new EventHandler(_Presence_Online);
            }
        }
        #endregion
        #region Initializers...
        /// <summary>
        /// Initializes the class from Config section.
        /// </summary>
        static ClientAdapter()
        {
            // The singleton is built once per application domain from the Client config section.
            // Missing config or unparsable values keep the defaults, InternalOnly and not
            // recoverable.
            if (_Instance == null)
            {
                GlobalNotificationUsageOptions adapterscope = GlobalNotificationUsageOptions.InternalOnly;
                bool isrecoverable = false;
                Configuration config = Configuration.Get();
                if (config != null)
                {
                    try
                    {
                        string confvalue = config.Client["GlobalNotificationUsageOption"].Value;
                        // The two-argument Enum.Parse is case-sensitive, so a value such as
                        // "internalonly" fails and the default scope stays.
                        adapterscope = (GlobalNotificationUsageOptions)Enum.Parse(typeof(GlobalNotificationUsageOptions), confvalue);
                    }
                    catch { }
                    try
                    {
                        string confvalue = config.Client["IsRecoverableService"].Value;
                        isrecoverable = Boolean.Parse(confvalue);
                    }
                    catch { }
                }
                _Instance = new ClientAdapter(adapterscope, isrecoverable);
            }
        }
        #endregion
        #region Interactions with provider
        private void PublishToProvider(ActivityMessage aMessage)
        {
            try
            {
                // Any exception from the primary sends this message to the standby instead; an
                // exception from the standby is not caught and reaches the caller.
                _provider.PublishActivity(aMessage, _ServiceContext);
            }
            catch (Exception ex)
            {
                if (_IsStandbyProviderActive)
                {
                    _StandByProvider.PublishActivity(aMessage, _ServiceContext);
                }
                else
                {
                    // With no standby, the primary's exception goes back to PublishActivity's
                    // caller after the local handlers have already been queued.
                    throw ex;
                }
            }
        }
        private void InitializeProvider(InitialzationInfo InitInfo)
        {
            _provider.Initialize(InitInfo);
            if (_IsStandbyProviderActive)
            {
                _StandByProvider.Initialize(InitInfo);
            }
        }
        private void UnSubscribeActivityFromProvider(string ActivityName)
        {
            _provider.UnSubscribeFromActivity(ActivityName, _ServiceContext);
            if (_IsStandbyProviderActive)
            {
                _StandByProvider.UnSubscribeFromActivity(ActivityName, _ServiceContext);
            }
        }
        /// <summary>
        /// Each name is subscribed with the providers once while it has local delegates. Later
        /// local subscriptions to the same name only add a delegate.
        /// </summary>
        private void SubscribeToProvider(string ActivityName)
        {
            if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly
                && _SubscribedActivities.Contains(ActivityName) == false)
            {
                _provider.SubscribeToActivity(ActivityName, _ServiceContext);
                if (_IsStandbyProviderActive)
                {
                    _StandByProvider.SubscribeToActivity(ActivityName, _ServiceContext);
                }
                _SubscribedActivities.Add(ActivityName);
            }
        }
        #endregion
        private object CreateObject(ObjectFactory.Outputs servicetype)
        {
            // The factory is built on first use from this adapter's type.
            if (_ObjectFactory == null) { _ObjectFactory = new ObjectFactory(this.GetType()); }
            return _ObjectFactory.Create(servicetype);
        }
        private object CreateObject(ObjectFactory.Outputs servicetype, bool ThrowException)
        {
            if (_ObjectFactory == null) { _ObjectFactory = new ObjectFactory(this.GetType()); }
            object instance = null;
            // Asking IsConfigured first is what makes the standby optional: an unconfigured output
            // yields null and Create is not called.
            if (_ObjectFactory.IsConfigured(servicetype))
            {
                instance = CreateObject(servicetype);
            }
            return instance;
        }
        #region Backsor methods for Health checking
        private void _Presence_Online(object sender, EventArgs e)
        {
            // Online is raised with null event args and only when the primary reports a positive
            // uptime; an exception from the provider propagates out of this handler.
            int upTime = _provider.GetUpTime();
            EventHandler online = Online;
            if (upTime > 0 && online != null)
            {
                online(this, null);
            }
        }
        #endregion
        public Int32 RecoveredMessageCount
        {
            get { return _RecoveredMessageCount; }
            set { _RecoveredMessageCount = value; }
        }
        public bool IsCurrentSessionRecoverable
        {
            get { return _IsCurrentSessionRecoverable; }
            set { _IsCurrentSessionRecoverable = value; }
        }
        #region Internal messaging methods
        //called by ctor
        private void RecoverPreviousSessionData()
        {
            if (_IsRecoverable)
            {
                try
                {
                    // The stored bytes are the binary-serialized queue name that
                    // SaveCurrentSessionQueueName wrote under the same key.
                    byte[] msmqname = _QueueRecoverer.Read(GetInstallAndAppDomainCode());
                    string oldmqname = (string)BinarySerializer.Deserialize(msmqname);
                    if (MessageQueue.Exists(oldmqname))
                    {
                        // The old queue is opened for exclusive receive without caching, with the
                        // inbound queue's XML formatter so that bodies come back as
                        // ActivityMessage.
                        MessageQueue oldmq = new MessageQueue(oldmqname, true, false, QueueAccessMode.ReceiveAndAdmin);
                        oldmq.Formatter = _InboundQueue.Formatter;
                        TransferQueueMessageToQueue(oldmq);
                    }
                }
                catch { _RecoveredMessageCount = -1; }
            }
        }
        private void TransferQueueMessageToQueue(MessageQueue oldmq)
        {
            // RemoveCurrent takes each message off the old queue as it is resent, so three pending
            // messages give a count of 3 and leave the old queue empty. The receive loop is
            // already running, so it picks up the moved messages like new arrivals.
            MessageEnumerator msgenum = oldmq.GetMessageEnumerator2();
            while (msgenum.MoveNext())
            {
                _InboundQueue.Send(msgenum.RemoveCurrent().Body);
                _RecoveredMessageCount++;
            }
        }
        //Called by ctor
        private string InitializePersistentQueue()
        {
            // Create is skipped when the queue already exists. Failures in the create step and the
            // setup step are wrapped with different messages, so a caller can tell the two stages
            // apart.
            string mqname = NAME_QUEUE_INBOUND_PREFIX + _ServiceContext.ServiceID.SessionID.ToString();
            try
            {
                if (MessageQueue.Exists(mqname) == false) { MessageQueue.Create(mqname); }
            }
            catch (Exception ex)
            {
                throw new Exception("Error creating MSMQ", ex);
            }
            try
            {
                _InboundQueue = new MessageQueue(mqname);
                // The formatter knows only ActivityMessage, so a body of any other type fails to
                // deserialize and the receive callback's catch drops it.
                _InboundQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(ActivityMessage) });
                _InboundQueueReceiveCompletedDelegate = new ReceiveCompletedEventHandler(InboundQueue_ReceiveCompleted);
                _InboundQueue.ReceiveCompleted += _InboundQueueReceiveCompletedDelegate;
                // Receiving starts before recovery runs, so recovered messages are handled by this
                // same loop.
                _InboundQueue.BeginReceive();//start reading now in a thread
            }
            catch (Exception ex)
            {
                throw new Exception("Error initializing MSMQ", ex);
            }
            return mqname;
        }
        //Called by ctor
        private void SaveCurrentSessionQueueName(string InboundQueueName)
        {
            // Without recovery nothing is stored; a failed write only marks the session as not
            // recoverable, and startup continues.
            if (_IsRecoverable)
            {
                try
                {
                    int uniquehashcode = GetInstallAndAppDomainCode();
                    _QueueRecoverer.Write(uniquehashcode, DateTime.UtcNow, BinarySerializer.Serialize(InboundQueueName));
                }
                catch { _IsCurrentSessionRecoverable = false; }
            }
        }
        #endregion
        #region Publication subsystem
        private void Publish(ActivityMessage aMessage, bool InternalOnly)
        {
            // Local handlers are queued first, so they get the activity even if the provider
            // publish then throws.
            _LocalDelegatePool.InvokeDelegates(aMessage);
            // Messages from the inbound queue arrive here with InternalOnly set to true, so a
            // received activity is not sent back to the providers.
            if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly && InternalOnly == false)
            {
                PublishToProvider(aMessage);
            }
        }
        #endregion
        #region Subscription subsystem
        private void Subscribe(string ActivityName, ActivityOccuredDelegate aod)
        {
            // The local handler is added before the provider subscription. If the providers throw,
            // the handler stays registered locally and the name stays out of
            // _SubscribedActivities, so the next subscription to that name tries the providers
            // again.
            _LocalDelegatePool.Add(ActivityName, aod);
            SubscribeToProvider(ActivityName);
        }
        #endregion
        /// <summary>
        /// Callback for Receive of MessageQueue 
        /// </summary>
        private void InboundQueue_ReceiveCompleted(Object sender, ReceiveCompletedEventArgs e)
        {
            MessageQueue queue = (MessageQueue)sender;
            Message msg = null;
            try { msg = queue.EndReceive(e.AsyncResult); }
            // A failed receive is passed over, and the queue is read on.
            catch { queue.BeginReceive(); return; }
            try
            {
                // A body that is not an ActivityMessage, or an exception while publishing it, is
                // swallowed here so the loop keeps reading.
                ActivityMessage am = (ActivityMessage)msg.Body;
                // Messages that carry this adapter's ServiceID are skipped, because Publish
                // already ran the local handlers for them.
                if (!IsSelfInitiated(am))
                    Publish(am, true);
            }
            catch { }
            queue.BeginReceive();//start receiving again
        }
        #region Private functions
        private bool IsSelfInitiated(ActivityMessage msg)
        {
            // Equality is whatever ServiceIdentifier's == operator gives; ServiceContext builds
            // the identifier from the class name and the session GUID.
            return msg.Source == _ServiceContext.ServiceID;
        }
        private void OnIsOnline()
        {
            if (Online == null) return;
            // Each handler is queued on its own pool work item with two null arguments, so one
            // slow handler does not hold up the others.
            Delegate[] dels = Online.GetInvocationList();
            EventHandler del;
            DynamicDelegateInvocator del_helper;
            WaitCallback del_invoke_delegate;
            foreach (Delegate del_local in dels)
            {
                del = (EventHandler)del_local;
                object[] ehargs = new object[2];
                del_helper = new DynamicDelegateInvocator(del, ehargs);
                del_invoke_delegate = new WaitCallback(del_helper.Invoke);
                ThreadPool.QueueUserWorkItem(del_invoke_delegate);
            }
        }
        #endregion
        #region Publish/Subscribe
        public void PublishActivity(string ActivityName, object[] data)
        {
            ActivityMessage am = new ActivityMessage(ActivityName, data);
            // IsSelfInitiated matches this Source value when the same message comes back through
            // the inbound queue.
            am.Source = _ServiceContext.ServiceID;
            Publish(am, false);
        }
        public void SubscribeToActivity(string ActivityName, ActivityOccuredDelegate aod)
        {
            Subscribe(ActivityName, aod);
        }
        /// <summary>
        /// The delegate pool throws on a null or empty name or a null delegate before anything
        /// reaches the providers. The providers are left only with the name's last delegate, and
        /// the name is then subscribed with them again on the next local subscription.
        /// </summary>
        public void RemoveSubscription(string ActivityName, ActivityOccuredDelegate aod)
        {
            _LocalDelegatePool.Remove(ActivityName, aod);
            // In InternalOnly scope there is nothing to unsubscribe, because SubscribeToProvider
            // never registered the name.
            if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly && _LocalDelegatePool.Count(ActivityName) == 0)
            {
                UnSubscribeActivityFromProvider(ActivityName);
                _SubscribedActivities.Remove(ActivityName);
            }
        }
        #endregion
        #region IMonitorResource Member
        #region IFaultService Members
        public int GetUpTime()
        {
            // -1 is returned when the call inside the try throws.
            int ticks = -1;
            try
            {
                if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly)
                {
                    ticks = _provider.GetUpTime();
                }
                else
                {
                    // In InternalOnly scope this is the local Environment.TickCount, which turns
                    // negative after about 24.9 days.
                    ticks = Environment.TickCount;
                }
            }
            catch { }
            return ticks;
        }
        public event EventHandler Online;
        public long GetWorkingSet()
        {
            long WsetBytes = -1;
            try
            {
                if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly)
                {
                    WsetBytes = _provider.GetWorkingSet();
                }
                else
                {
                    // This process's working set in bytes when no provider is used; -1 on failure.
                    WsetBytes = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
                }
            }
            catch { }
            return WsetBytes;
        }
        public int Enumerate(string ResourceName)
        {
            int Subscribers = -1;
            try
            {
                if (_AdapterScope != GlobalNotificationUsageOptions.InternalOnly)
                {
                    // The global scopes ask the provider. InternalOnly scope counts local
                    // handlers, which gives 0 for an unknown name.
                    Subscribers = _provider.Enumerate(ResourceName);
                }
                else
                {
                    Subscribers = _LocalDelegatePool.Count(ResourceName);
                }
            }
            catch { }
            return Subscribers;
        }
        #endregion
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (_Disposed == false)
            {
                if (disposing == true)
                {
                    //dispose prestored delegate references
                    if (_LocalDelegatePool != null) _LocalDelegatePool.Dispose();
                    //dispose queue
                    if (_InboundQueue != null)
                    {
                        // The handler is detached before the queue is closed, so no callback calls
                        // BeginReceive again on the closing queue.
                        _InboundQueue.ReceiveCompleted -= _InboundQueueReceiveCompletedDelegate;
                        _InboundQueue.Close();
                        _InboundQueue.Dispose();
                    }
                }
                // This also runs on the finalizer path, so the session queue is deleted even when
                // Dispose was never called. Any unread messages go with it, and a later recovery
                // finds no queue and moves nothing.
                if (_QueueName != null && MessageQueue.Exists(_QueueName))
                {
                    MessageQueue.Delete(_QueueName);
                }
                _Disposed = true;
            }
        }
        ~ClientAdapter()
        {
            Dispose(false);
        }
        #endregion
    }
}
