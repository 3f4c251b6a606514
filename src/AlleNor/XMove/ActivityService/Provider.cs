namespace AlleNor.XMove.ActivityService
{
	#region Imports
using System;
using System.Diagnostics;
using System.Messaging;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Timers;
using System.Runtime.Remoting.Lifetime;
using AlleNor.Configuration;
using AlleNor.Serialization;
#endregion

	/// <summary>
	///  The XCEL publication subscription broker.
	/// </summary>
	public class Provider : MarshalByRefObject, IHealth, INotification, IDisposable
	{
		#region Constants
		private const string PROVIDER_HEALTH_SUBSCRIPTION = "{F4A55CB1-1C4D-4a2c-AB9C-F5E2FF6DC11F}";
		#endregion

		#region Events
		/// <summary>
		/// Public health reporting internal error events
		/// </summary>
		public event EventHandler InternalError;
		#endregion

		#region Privates
		#region Subscriber Management
		/// <summary>
		/// Key: service ID. Value: subscriber queue
		/// Active subscribers of any activity
		/// </summary>
		private Hashtable _SubscriberQueues = null;

		/// <summary>
		/// Hash key:Activity name
		/// Hash object:Queue list(ID of the subscribers)
		/// Active subscribers of local activities	
		/// </summary>
		private Hashtable _ActivitiesQueues = null;
		#endregion
		#region Dispose PATTERN
		private bool _disposed = false;
		#endregion
		#region Subscriber-publisher dynamics
		/// <summary>
		/// One delegate instance is used for every external subscription and removal, so a removal
		/// hands the external provider the same callback it registered.
		/// </summary>
		private ActivityOccuredDelegate _ExternalSubscriptionDelegate;
		#endregion
		#region Subscription and publication queues
		private Queue _CachedPublications;
		private Queue _CachedSubscriptions;
		#endregion
		#region Configuration information
		private IFault _FaultPublisher;
		private ActivityOccuredDelegatePool _DelegatePool;
		private INotificationServer _ExternalProvider;
		private IHealth _ExternalProviderHealth;
		#endregion

		#region Protected Variables
		protected GlobalNotificationUsageOptions _ExternalProviderUsage;
		protected ServiceContext _ServiceContext;
		#endregion
		private System.Timers.Timer _OnlineEventTimer;  // Event is done via a timer
		private System.Threading.Timer _OneTimeInitEventTimer;
		private Configuration _Config;
		private bool _PersistPublicationActivity;

		#region Synclock
		private object _SubscriptionSyncLock = new object();
		private object _PublicationSyncLock = new object();
		#endregion

		private IDataProvider _DataAccess;
		#endregion
		#region Constructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public Provider() : this(GlobalNotificationUsageOptions.Undefined, "Default Provider instance name: This value should be Externalized")
		{
		}
		/// <summary>
		/// Provider constructor
		/// </summary>
		/// <param name="scope">Defines how the provider deals with subscriptions and publications. If all global subscriptions should be forwarded to the provider this must be set to all.
		/// </param>
		/// <param name="ServiceName">The name of this service</param>
		public Provider(GlobalNotificationUsageOptions scope, string ServiceName)
		{
			if(ServiceName == null || ServiceName == string.Empty)
			{
				throw new ArgumentException("ServiceName can't be null or empty string", "ServiceName");
			}
			// The scope must be set before DeriveSettingsFromConfig runs, because that call only
			// consults the config file when the scope is still Undefined.
			_ExternalProviderUsage = scope;
			// get the only instance of the config class which has already read the config file
			_Config = new Configuration();
			// Reads PersistPublicationActivity and resolves the final usage option, which decides
			// below whether the external provider objects are created at all.
			DeriveSettingsFromConfig();

			_SubscriberQueues = new Hashtable(20);
			_DelegatePool = new ActivityOccuredDelegatePool();
			_ExternalSubscriptionDelegate = new ActivityOccuredDelegate(ExternalSubscriptionEventHandler);
			_CachedPublications = new Queue(100);
			_CachedSubscriptions = new Queue(100);

			// Create service.
			_FaultPublisher = (IFault)CreateObject(ObjectFactory.Outputs.FaultPersistanceService);
			_DataAccess = (IDataProvider)CreateObject(ObjectFactory.Outputs.DataPersistanceService);
			// With InternalOnly, _ExternalProvider and _ExternalProviderHealth stay null, so every
			// use of them elsewhere sits behind the same InternalOnly check.
			if(_ExternalProviderUsage != GlobalNotificationUsageOptions.InternalOnly)
			{                                         
				_ExternalProvider = (INotificationServer)CreateObject(ObjectFactory.Outputs.GlobalNotificationService);
				_ExternalProviderHealth = (IHealth)CreateObject(ObjectFactory.Outputs.GlobalNotificationServiceHealth);                 				 
			}

			_ServiceContext = new ServiceContext(ServiceName);
			// The instance ID is the hash code of the application base path, so instances started
			// from the same directory get the same ID. String hash codes are not guaranteed to
			// match across runtime versions.
			_ServiceContext.ServiceID.InstanceID = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase.GetHashCode().ToString();
			_ActivitiesQueues = new Hashtable(20);
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Track publications and subscriptions locally and also send subscriptions and publications to the provider
		/// </summary>
		/// <param name="ActivtyName">Name of the of the activity</param>
		/// <param name="data">Parameters of the activity</param>
		public void ExternalSubscriptionEventHandler(string ActivtyName, object[] data)
		{
			PublishFault(FaultTypes.Info, "External event occured. ", ActivtyName);
			try
			{
				// Passing true delivers the message only to local delegates and queues, so an
				// event that came from the external provider is not published back to it.
				this.Publish(new ActivityMessage(ActivtyName, data), true);
			}
			catch(Exception ex)
			{
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
			}
		}
		#endregion

		#region Private Helper Methods
		private void DeriveSettingsFromConfig()
		{
			// Get information from config
			try
			{
				// A missing or non-boolean setting leaves activity logging off.
				this._PersistPublicationActivity = bool.Parse(_Config.Provider["PersistPublicationActivity"].Value);
			}
			catch
			{
			}
			_ExternalProviderUsage = DeriveGlobalNotificationUsageOption(_ExternalProviderUsage);
		}
		private void SubscribeExternal(string ActivityName)
		{
			if(_ExternalProviderUsage != GlobalNotificationUsageOptions.InternalOnly)
			{
				try
				{
					// On failure the subscription is cached with target External and no callback,
					// then rethrown so SubscribeToActivity can undo its new activity entry.
					_ExternalProvider.SubscribeToActivity(ActivityName, _ExternalSubscriptionDelegate, _ServiceContext);
				}
				catch(Exception ex)
				{
					// Cache the failed subscription
					_CachedSubscriptions.Enqueue(new SubscriptionItem(Targets.External, ActivityName, null));
					throw new ApplicationException("External subscription failed", ex);
				}
			}
		}
		private GlobalNotificationUsageOptions DeriveGlobalNotificationUsageOption(GlobalNotificationUsageOptions scope)
		{
			// An explicit scope from the constructor wins; the config file is read only for
			// Undefined.
			if(scope == GlobalNotificationUsageOptions.Undefined)
			{
				// InternalOnly is assigned first so that a missing key or a name Enum.Parse cannot
				// match (it is case-sensitive) still yields InternalOnly.
				scope = GlobalNotificationUsageOptions.InternalOnly;
				try
				{
					string configValue = _Config.Provider["GlobalNotificationUsageOption"].Value;
					scope = (GlobalNotificationUsageOptions)Enum.Parse(typeof(GlobalNotificationUsageOptions), configValue);
				}
				catch
				{
				}
			}
			return scope;
		}
		private void CreatePersistedQueue(InitialzationInfo info)
		{
			// The provider never creates the callback queue; the client has to create it before
			// calling Initialize.
			if(!MessageQueue.Exists(info.CallBackQueuePath))
			{
				throw new InvalidOperationException("The client's queue must be created 1st");
			}
			MessageQueue rqueue = new MessageQueue(info.CallBackQueuePath);
			// The key is the ServiceID string that SubscribeToActivity stores in the activity
			// lists. Hashtable.Add throws if the same service initializes twice.
			_SubscriberQueues.Add(info.ServiceContext.ServiceID.ToString(), rqueue);
		}

		private List<Exception> WriteToSubscriberInstanceQueues(ActivityMessage activityMessage)
		{
			if(activityMessage == null)
			{
				throw new ArgumentNullException("activityMessage");
			}
			if(String.IsNullOrEmpty(activityMessage.ActivityName))
			{
				throw new ArgumentException("ActivityName is null or empty");
			}
			List<Exception> errors = new List<Exception>(10);
			StringCollection queues = null;
			lock(_SubscriptionSyncLock)
			{
				if(_ActivitiesQueues.Contains(activityMessage.ActivityName))
				{
					// Take a copy while locked so concurrent subscriptions don't disturb the send loop.
					queues = new StringCollection();
					foreach(string id in (StringCollection)_ActivitiesQueues[activityMessage.ActivityName])
					{
						queues.Add(id);
					}
				}
			}
			if(queues != null)
			{
				// Each failed send is collected and the loop continues, so one bad queue does not
				// block delivery to the others. Errors read "ActivityName|serviceId".
				foreach(string actsub in queues)
				{
					try
					{
						// A service ID subscribed without a matching Initialize call gives null
						// here, and the failed Send is recorded as an error for that ID.
						MessageQueue queue = (MessageQueue)_SubscriberQueues[actsub];
						queue.Send(activityMessage);
					}
					catch(Exception ex)
					{
						errors.Add(new ApplicationException(activityMessage.ActivityName + "|" + actsub, ex));
					}
				}
			}
			else
			{
				// An activity with no queue list also counts as an error, so
				// HandlePublicationErrors stores the message even when no queue subscriber exists.
				errors.Add(new ApplicationException("Subscription queues not found for specified Activity. ActivityName is: " + activityMessage.ActivityName));
			}
			return errors;
		}
		/// <summary>
		/// Adds messages from the outermost exception inward; recursion depth equals the length of
		/// the InnerException chain.
		/// </summary>
		private void ReadMessages(Exception Ex, StringCollection sc)
		{
			if(sc == null)
			{
				sc = new StringCollection();
			}
			sc.Add(Ex.Message);
			if(Ex.InnerException != null)
			{
				ReadMessages(Ex.InnerException, sc);
			}
		}
		/// <summary>
		/// Check whether the external provider is in use and responding
		/// </summary>
		/// <returns>True if the external provider reports an up time</returns>
		private bool IsExternalProviderActive()
		{
			bool active = false;
			if(_ExternalProviderUsage != GlobalNotificationUsageOptions.InternalOnly)
			{
				try
				{
					// The external provider counts as active only when its reported up time is
					// strictly positive.
					if(_ExternalProviderHealth != null && _ExternalProviderHealth.GetUpTime() > 0)
					{
						active = true;
					}
				}
				catch(Exception ex)
				{
					PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
				}
			}
			return active;
		}
		#endregion
		#region Protected virtual Methods

		/// <summary>
		/// Virtual so a derived class can choose which type the ObjectFactory resolves services
		/// for.
		/// </summary>
		protected virtual object CreateObject(ObjectFactory.Outputs servicetype)
		{
			ObjectFactory of = new ObjectFactory(this.GetType());
			object obj = of.Create(servicetype);
			return obj;
		}

		protected void InitializeTimer(System.Timers.Timer timer, int interval)
		{
			if(timer == null)
			{
				timer = new System.Timers.Timer();
			}
			timer.Interval = interval;
			// AutoReset true makes Elapsed fire repeatedly, once every interval milliseconds,
			// until the timer is stopped.
			timer.AutoReset = true;
			timer.Start();
		}


		/// <summary>
		/// All internal fault communication. copies info to all file
		/// </summary>
		/// <param name="ft">Fault type</param>
		/// <param name="mb">MemberBase information</param>
		protected void PublishFault(FaultTypes ft, MethodBase mb)
		{
			PublishFault(ft, mb, null);
		}

		/// <summary>
		/// Publish a fault with its location and exception messages
		/// </summary>
		/// <param name="ex">The exception</param>
		/// <param name="ft">Fault type</param>
		/// <param name="mb">MemberBase information</param>
		protected void PublishFault(FaultTypes ft, MethodBase mb, Exception ex)
		{
			// Make a set from the Exceptions
			StringBuilder messageBuilder = new StringBuilder(100);

			if(mb != null)
			{
				// Methods with no declaring type fall back to the name of the MethodBase runtime
				// type.
				string methodName = mb.DeclaringType != null ? mb.DeclaringType.FullName : mb.GetType().FullName;
				messageBuilder.Append("Error Location: ").Append(methodName).Append(".").Append(mb.Name);
			}
			if(ex != null)
			{
				StringCollection sc = new StringCollection();
				ReadMessages(ex, sc);
				messageBuilder.Append("Exception Messages:");
				messageBuilder.Append(Environment.NewLine);
				// Messages are appended with no separator between them.
				foreach(string str in sc)
				{
					messageBuilder.Append(str);
				}
			}
			PublishFault(ft, messageBuilder.ToString());
		}

		/// <summary>
		/// Publish fault to all facilities
		/// </summary>
		/// <param name="ft">Fault type</param>
		/// <param name="message">The string collection to output</param>
		protected void PublishFault(FaultTypes ft, params string[] message)
		{
			// When the factory returned no fault service, faults and info logging are dropped
			// without error.
			if(_FaultPublisher != null)
			{
				_FaultPublisher.Publish(ft, message);
			}
		}

		/// <summary>
		/// Publish activityMessage
		/// </summary>
		/// <param name="aMessage">The name of the activity to publish.</param>
		/// <param name="InternalOnly">Publishing to other machines</param>
		protected void Publish(ActivityMessage aMessage, bool InternalOnly)
		{
			if(aMessage == null)
			{
				throw new ArgumentNullException("aMessage");
			}
			if(String.IsNullOrEmpty(aMessage.ActivityName))
			{
				throw new ArgumentException("ActivityMessage.ActivityName can't be null or empty string", "ActivityName");
			}
			this.LogInfoMessage(aMessage.ActivityName, "Start: Publish");
			// Built before the attempt so that a local failure is cached with target Internal.
			PublicationItem publication = new PublicationItem(Targets.Internal, aMessage);
			try
			{
				// Failed queue sends do not throw; they are handled inside. A throwing delegate,
				// or a failed write to the data store, ends up here and caches the publication.
				PublishInternal(aMessage);
			}
			catch
			{
				// Cache the failed publication
				_CachedPublications.Enqueue(publication);
			}
			// Local vs Local plus other machines
			if(InternalOnly == false)
			{
				// Send to the external provider when it is used
				if(_ExternalProviderUsage != GlobalNotificationUsageOptions.InternalOnly)
				{
					try
					{
						// The external publish is attempted whether or not local delivery
						// succeeded.
						_ExternalProvider.PublishActivity(aMessage, _ServiceContext);
					}
					catch
					{
						_CachedPublications.Enqueue(new PublicationItem(Targets.External, aMessage));
					}
				}
			}
		}

		private void PublishInternal(ActivityMessage amessage)
		{
			//And to this machine		
			_DelegatePool.InvokeDelegates(amessage);
			// Delegates run first; if one throws, no subscriber queue receives the message.
			List<Exception> errors = WriteToSubscriberInstanceQueues(amessage);
			HandlePublicationErrors(amessage, errors);
			LogInfoMessage(amessage.ActivityName, "End: Publish");
		}
		private void HandlePublicationErrors(ActivityMessage amessage, List<Exception> errors)
		{
			if(errors != null && errors.Count > 0)
			{
				foreach(Exception ex in errors)
				{
					PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
				}
				// The whole message is stored under a new Guid with the UTC time, and the returned
				// key is logged so the stored payload can be found later.
				Guid key = _DataAccess.Write(Guid.NewGuid(), DateTime.UtcNow, GetBinary(amessage));
				PublishFault(FaultTypes.Info, "Failed publication key", key.ToString());
			}
		}

		/// <summary>
		/// Record internal activity
		/// </summary>
		/// <param name="ActivityName">The name of the activity to publish to the track tracking event log</param>
		/// <param name="message">Additional information to append to the log entry</param>
		protected virtual void LogInfoMessage(string ActivityName, string message)
		{
			if(this._PersistPublicationActivity == true)
			{
				this.PublishFault(FaultTypes.Info, ActivityName, DateTime.UtcNow.ToString(), message);
			}
		}
		private byte[] GetBinary(object obj)
		{
			return BinarySerializer.Serialize(obj);
		}
		#endregion
		#region Public Methods

		#region Subscription
		/// <summary>
		/// API call to take care of local subscriptions
		/// </summary>
		protected void Subscribe(string ActivityName, ActivityOccuredDelegate aod)
		{

			try
			{
				// A failed local registration is only reported; the external subscription is still
				// attempted and its exception propagates to the caller.
				this._DelegatePool.Add(ActivityName, aod);
			}
			catch(Exception ex)
			{
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
			}
			SubscribeExternal(ActivityName);
		}

		/// <summary>
		/// API call to remove subscription
		/// </summary>
		protected void UnSubscribe(string ActivityName, ActivityOccuredDelegate aod)
		{
			try
			{
				_DelegatePool.Remove(ActivityName, aod);
			}
			catch(Exception ex)
			{
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
			}
			// If no subscribers of this event then send the unsubscription request
			if(_ExternalProviderUsage != GlobalNotificationUsageOptions.InternalOnly && !_DelegatePool.ContainsKey(ActivityName))
			{
				// The external subscription is removed only once no local delegate remains for the
				// activity.
				this._ExternalProvider.RemoveSubscription(ActivityName, _ExternalSubscriptionDelegate, _ServiceContext);
			}
		}

		#endregion
		#endregion
		#region IHealth Members

		/// <summary>
		/// How long the system has been running
		/// </summary>
		/// <returns>The number of milliseconds since the system started</returns>
		public int GetUpTime()
		{
			// Milliseconds since the system started, not since the process started; the value
			// wraps to negative after about 24.9 days.
			return Environment.TickCount;
		}

		/// <summary>
		/// How much memory the service is using
		/// </summary>
		/// <returns>How much bytes of memory the service is using</returns>
		public long GetWorkingSet()
		{
			return Process.GetCurrentProcess().WorkingSet64;
		}

		#endregion

		#region INotification Members

		public int Enumerate(string ResourceName)
		{
			if(ResourceName == null || ResourceName == string.Empty)
			{
				throw new ArgumentException("Can't be null", ResourceName);
			}
			// Adds the delegate count for ResourceName to the number of subscriber queues listed
			// for it.
			int subscriptions = this._DelegatePool.Count(ResourceName);
			int publications = _ActivitiesQueues.Contains(ResourceName) ? ((StringCollection)_ActivitiesQueues[ResourceName]).Count : 0;
			return (subscriptions + publications);
		}

		public void Initialize(InitialzationInfo info)
		{
			// Create a message queue
			if(info == null)
			{
				throw new ArgumentNullException("info", "info can't be null");
			}
			this.CreatePersistedQueue(info);
		}

		public override object InitializeLifetimeService()
		{

			ILease lease = (ILease)base.InitializeLifetimeService();

			if(lease.CurrentState == LeaseState.Initial)
			{
				// A zero initial lease time gives the remoted object an infinite lifetime, so
				// remoting never collects it.
				lease.InitialLeaseTime = TimeSpan.Zero;
			}
			return lease;
		}

		#endregion

		#region INotification Members<Local>
		/// <summary>
		/// Receive publications from the server or a remote provider.
		/// </summary>
		/// <param name="aMessage">The activity that has been activated</param>
		/// <param name="serviceContext">The service that triggered the publication</param>
		public void PublishActivity(ActivityMessage aMessage, ServiceContext serviceContext)
		{
			// Passing false forwards the received message to the external provider again when one
			// is in use.
			this.Publish(aMessage, false);
		}
		/// <summary>
		/// Called with the subscription request.
		/// </summary>
		/// <param name="ActivityName">The name of the activity to watch for.</param>
		/// <param name="serviceContext">An object to shape the service data.</param>
		/// <exception cref="ArgumentException">Thrown at startup if the client can not bes given a valid queue to send messages</exception>
		public void SubscribeToActivity(string ActivityName, ServiceContext serviceContext)
		{
			if(ActivityName == null || ActivityName == string.Empty)
			{
				throw new ArgumentException("Can't be null or empty string", "ActivityName");
			}
			if(serviceContext == null || serviceContext.ServiceID == null)
			{
				throw new ArgumentException("ServiceContext can't be null. serviceContext.ServiceID can;t be null", "serviceContext");
			}
			StringCollection activitiesList;
			lock(_SubscriptionSyncLock)
			{
				// A new activity entry is added before the external subscribe and removed if that
				// subscribe fails, so the table holds only activities whose external subscription
				// went through, or that need none.
				if(!_ActivitiesQueues.Contains(ActivityName))
				{
					_ActivitiesQueues.Add(ActivityName, new StringCollection());
					try
					{
						this.SubscribeExternal(ActivityName);
					}
					catch
					{
						_ActivitiesQueues.Remove(ActivityName);
						throw;
					}
				}
				activitiesList = (StringCollection)_ActivitiesQueues[ActivityName];
				// A duplicate subscription from the same service is ignored.
				if(!activitiesList.Contains(serviceContext.ServiceID.ToString()))
				{
					LogInfoMessage(ActivityName, "Start subscription");
					activitiesList.Add(serviceContext.ServiceID.ToString());
					LogInfoMessage(ActivityName, "End subscription");
				}
			}
		}

		public void UnSubscribeFromActivity(string ActivityName, ServiceContext serviceContext)
		{
			if(ActivityName == null || ActivityName == string.Empty)
			{
				throw new ArgumentException("Can't be null or empty string", "ActivityName");
			}
			if(serviceContext == null || serviceContext.ServiceID == null)
			{
				throw new ArgumentException("Servicecontext can't be null. Servicecontext.ServiceID can't be null", "serviceContext");
			}
			StringCollection activitiesList;
			lock(_SubscriptionSyncLock)
			{
				if(_ActivitiesQueues.Contains(ActivityName))
				{
					activitiesList = (StringCollection)_ActivitiesQueues[ActivityName];
					if(activitiesList != null)
					{
						// Removing an ID that is not in the list does nothing. The list stays in
						// the table even when it is empty, and the external subscription is kept.
						activitiesList.Remove(serviceContext.ServiceID.ToString());
						LogInfoMessage(ActivityName, "Remove subscription");
					}
				}
			}
		}
		#endregion
		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			//taken off the finalization queue to prevent finalization code for this object from executing a second time
			GC.SuppressFinalize(this);
		}
		private void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					if(this._DelegatePool != null)
					{
						this._DelegatePool.Dispose();
					}
					if(this._OnlineEventTimer != null)
					{
						this._OnlineEventTimer.Close();
					}
					if(this._OneTimeInitEventTimer != null)
					{
						this._OneTimeInitEventTimer.Dispose();
					}
					this._CachedPublications.Clear();
					this._CachedSubscriptions.Clear();
				}
			}
			_disposed = true;
		}
		/// <summary>
		/// Destructor
		/// </summary>
		~Provider()
		{
			// Finalizer path: disposing is false, so no managed member is touched.
			Dispose(false);
		}
		#endregion

		#region classes & Enums

		#region Classes
		/// <summary>
		/// General subscription class
		/// </summary>
		[Serializable]
		internal abstract class NotificationItem
		{
			Targets _PublicationTarget;
			string _ActivityName;

			internal Targets PublicationTarget
			{
				get
				{
					return _PublicationTarget;
				}
				set
				{
					_PublicationTarget = value;
				}
			}
			internal string ActivityName
			{
				get
				{
					return _ActivityName;
				}
				set
				{
					_ActivityName = value;
				}
			}
			protected internal NotificationItem(Targets target, string activityname)
			{
				_PublicationTarget = target;
				_ActivityName = activityname;
			}
		}
		/// <summary>
		/// Hold subscription information
		/// </summary>
		[Serializable]
		internal class SubscriptionItem : NotificationItem
		{
			private ActivityOccuredDelegate _AOD;

			public ActivityOccuredDelegate AOD
			{
				set
				{
					_AOD = value;
				}
				get
				{
					return _AOD;
				}
			}

			internal SubscriptionItem(Targets target, string activityname, ActivityOccuredDelegate aod)
				: base(target, activityname)
			{
				_AOD = aod;
			}
		}
		/// <summary>
		/// Hold publication information
		/// </summary>
		[Serializable]
		internal class PublicationItem : NotificationItem
		{
			object[] _Data;
			DateTime _InitialTime;

			internal object[] Data
			{
				get
				{
					return _Data;
				}
				set
				{
					_Data = value;
				}
			}
			internal PublicationItem(Targets target, string activityname, object[] data)
				: this(target, new ActivityMessage(activityname, data))
			{
			}
			internal PublicationItem(Targets target, ActivityMessage aMessage)
				: base(target, aMessage.ActivityName)
			{
				_Data = aMessage.Data;
				_InitialTime = DateTime.UtcNow;
			}
		}
		#endregion

		#region Enums
		/// <summary>
		/// Targets, holds type of target.
		/// </summary>
		internal enum Targets
		{
			/// <summary>
			/// Internal
			/// </summary>
			Internal,
			/// <summary>
			/// External
			/// </summary>
			External,
			/// <summary>
			/// FaultServer
			/// </summary>
			FaultServer
		}
		#endregion
		#endregion
	}
}
