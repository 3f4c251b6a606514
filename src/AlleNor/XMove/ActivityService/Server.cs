namespace AlleNor.XMove.ActivityService
{
	#region Imports
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Messaging;
	using System.Threading;
	using System.Timers;

	using System.Text;
	using System.Collections.Specialized;
	using System.Reflection;
	#endregion

	/// <summary>
	/// Notification server that forwards activity publications to its subscribers.
	/// </summary>
	public sealed class Server : AlleNor.XMove.ActivityService.Provider, AlleNor.XMove.ActivityService.INotificationServer, System.IDisposable
	{
		#region Privates
		/// <summary>
		/// Publications from remote callers are sent to this queue and published when they are
		/// received.
		/// </summary>
		private MessageQueue _InboundQueue;
		private bool _Disposed;
		#region Subscriber invalidation
		/// <summary>
		/// Key: subscriber name
		/// Value: the subscriber's activity subscriptions
		/// </summary>
		private Hashtable _Subscribers;
		/// <summary>
		/// Key: subscriber name. Value: the UTC DateTime at which the subscriber expires.
		/// </summary>
		private Hashtable _SubscriberExpirations;
		private System.Timers.Timer _SubscriberExpirationTimer;
		private int _SubscriberExpirySeconds;
		#endregion
		#endregion

		#region ctors
		public Server()
			: base(GlobalNotificationUsageOptions.InternalOnly, "Default Server instance name: This value should be Externalized")
		{
			// 3600 seconds is one hour, the same span as SUBSCRIBER_EXPIRY_DEFAULT_MILLISECONDS
			// (3,600,000 ms).
			_SubscriberExpirySeconds = 3600;
			_Subscribers = new Hashtable(100);
			_SubscriberExpirations = new Hashtable(100);
			_SubscriberExpirationTimer = new System.Timers.Timer();
			// 600000 ms is 10 minutes, the same as
			// SUBSCRIBER_EXPIRATION_CHECK_INTERVAL_MILLISECONDS. The handler is attached after
			// Start, well before the first tick.
			base.InitializeTimer(_SubscriberExpirationTimer, 600000);
			_SubscriberExpirationTimer.Elapsed += new ElapsedEventHandler(_SubscriberExpirationTimer_Elapsed);
			//Needs to force this because the server needs to allow subscriptions, because the server contains the subscriber information, i.e who to publish the information to.
			base._ExternalProviderUsage = GlobalNotificationUsageOptions.InternalOnly;
			// Must come after the base constructor, because the queue name uses
			// _ServiceContext.ServiceID.InstanceID.
			this.InitializePersistentQueue();
		}
		#endregion
		#region Overide Methods

		/// <summary>
		/// Choose internal service types
		/// </summary>
		/// <param name="servicetype">The service type</param>
		/// <returns>An instance of ObjectFactory</returns>
		protected override object CreateObject(ObjectFactory.Outputs servicetype)
		{
			// Resolves services for the base Provider type, so the server gets the same fault,
			// data and notification services as a plain provider.
			ObjectFactory of = new ObjectFactory(this.GetType().BaseType);
			object obj = of.Create(servicetype);
			return obj;
		}
		#endregion
		#region Private Methods

		#region Subscriber invalidation

		/// <summary>
		/// Subscribers that haven't renewed
		/// </summary>
		private StringCollection GetExpiredSubscribers()
		{
			// An entry is expired when its UTC expiry time is earlier than now.
			StringCollection expiredSubscribers = new StringCollection();
			IDictionaryEnumerator enumerator = _SubscriberExpirations.GetEnumerator();
			DictionaryEntry entry;
			DateTime expiry;
			lock(_SubscriberExpirations.SyncRoot)
			{
				while(enumerator.MoveNext())
				{
					// Get the entry
					entry = (DictionaryEntry)enumerator.Current;
					// Get the expiry date
					expiry = (DateTime)entry.Value;
					// Is the expiry date earlier than now
					if(expiry < DateTime.UtcNow)
					{
						// Add the subscriber name the to the temporary collection
						expiredSubscribers.Add((string)entry.Key);
					}
				}
			}
			return expiredSubscribers;
		}
		/// <summary>
		///  Remove invalid subscribers
		/// </summary>
		private void RemoveSubscribers(Object SubscriberNames)
		{
			StringCollection st = (StringCollection)SubscriberNames;
			foreach(string subscriber in st)
			{
				try
				{
					// A failure is reported and the loop moves on, so one subscriber cannot block
					// removal of the others.
					RemoveSubscriber(subscriber);
				}
				catch
				{
					PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod());
				}
			}
		}
		/// <summary>
		/// Timer for subscriber expiration
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event args</param>
		private void _SubscriberExpirationTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped during the scan so a slow pass cannot overlap the next tick.
			// Removal runs on the thread pool, so the timer restarts without waiting for it.
			_SubscriberExpirationTimer.Stop();

			// Get the collection of expired subscribers
			StringCollection expired = this.GetExpiredSubscribers();
			// Remove the expired subscribers
			ThreadPool.QueueUserWorkItem(new WaitCallback(RemoveSubscribers), expired);
			_SubscriberExpirationTimer.Start();
		}

		#endregion
		#region Subscription/publication add/remove
		/// <summary>
		/// Add an activity subscription
		/// </summary>
		/// <param name="sSettings">The subscription data</param>
		/// <exception cref="ArgumentNullException">An exception will occur if sSettings is null</exception>
		private void AddSubscription(SubscriptionSettings sSettings)
		{
			if(sSettings == null)
			{
				throw new ArgumentNullException("sSettings", "SubscriptionSettings: sSettings can't be null");
			}
			// Remote callers subscribe and unsubscribe on threads of their own, and expired
			// subscribers are removed on the thread pool, so the table is changed under its lock.
			lock(_Subscribers.SyncRoot)
			{
				if(!_Subscribers.Contains(sSettings.SubscriberName))
				{
					_Subscribers.Add(sSettings.SubscriberName, new Hashtable(100));
				}
				// Add the subscriber if it doesn't exist
				Hashtable activities = (Hashtable)_Subscribers[sSettings.SubscriberName];
				// A second subscription by the same subscriber to the same activity is ignored, and
				// its callback is not replaced.
				if(!activities.Contains(sSettings.ActivityName))
				{
					activities.Add(sSettings.ActivityName, sSettings);
					try
					{
						// The entry is recorded before the provider-level subscription; if that fails,
						// the failure is only reported and the entry stays.
						base.Subscribe(sSettings.ActivityName, sSettings.AOD);
					}
					catch
					{
						base.PublishFault(FaultTypes.Error, "Provider level subscription failed", "Activity name:", sSettings.ActivityName, "Subscriber name:", sSettings.SubscriberName, "Method name:", "Server.AddSubscription(SubscriptionSettings sSettings)");
					}
				}
			}
		}
		/// <summary>
		/// Remove an activity subscription
		/// </summary>
		/// <param name="sSettings">The activity data</param>
		/// <exception cref="ArgumentNullException">An exception will occur if sSettings is null</exception>
		private void RemoveSubscription(SubscriptionSettings sSettings)
		{
			if(sSettings == null)
			{
				throw new ArgumentNullException("sSettings", "SubscriptionSettings: sSettings can't be null");
			}
			lock(_Subscribers.SyncRoot)
			{
				Hashtable activities = (Hashtable)_Subscribers[sSettings.SubscriberName];
				if(activities != null)
				{
					activities.Remove(sSettings.ActivityName);
					try
					{
						UnSubscribe(sSettings.ActivityName, sSettings.AOD);
					}
					catch
					{
						base.PublishFault(FaultTypes.Error, "Provider level subscription removal failed", "Activity name:", sSettings.ActivityName, "Subscriber name:", sSettings.SubscriberName, "Method name:", "Server.RemoveSubscription(SubscriptionSettings sSettings)");
					}
					// The subscriber is dropped once it has no activities left.
					if(activities.Count == 0)
					{
						_Subscribers.Remove(sSettings.SubscriberName);
					}
				}
			}
		}
		/// <summary>
		/// Remove a subscriber and all of its subscriptions.
		/// </summary>
		/// <param name="SubscriberName">The subscriber name.</param>
		private void RemoveSubscriber(string SubscriberName)
		{
			if(SubscriberName != null)
			{
				lock(_Subscribers.SyncRoot)
				{
					Hashtable activities = (Hashtable)_Subscribers[SubscriberName];
					if(activities != null)
					{
						foreach(SubscriptionSettings subscription in activities.Values)
						{
							try
							{
								UnSubscribe(subscription.ActivityName, subscription.AOD);
							}
							catch
							{
								PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod());
							}
						}
						_Subscribers.Remove(SubscriberName);
					}
				}
				lock(_SubscriberExpirations.SyncRoot) _SubscriberExpirations.Remove(SubscriberName);
			}
		}
		#endregion
		/// <summary>
		/// Configure a store and forward persistence mechanism
		/// </summary>
		/// <returns>The name of the queue</returns>
		private string InitializePersistentQueue()
		{
			//Name of the queue
			string inboundQueue = new StringBuilder().Append(Constants.QUEUENAME_NOTIFICATIONSERVER_INBOUND).Append('_').Append(this._ServiceContext.ServiceID.InstanceID).ToString();
			try
			{
				//Create the Queue if it does not exist.
				if(!MessageQueue.Exists(inboundQueue))
				{
					// MessageQueue.Create with only a path creates a non-transactional queue.
					MessageQueue.Create(inboundQueue);
				}
			}
			catch(Exception ex)
			{
				throw new Exception("Error creating MSMQ", ex);
			}
			#region Buiding inbound queue wired up to the async recieve completed
			try
			{
				this._InboundQueue = new MessageQueue(inboundQueue);
				// The XML formatter can read only bodies of type ActivityMessage.
				this._InboundQueue.Formatter = new System.Messaging.XmlMessageFormatter(new Type[] { typeof(ActivityMessage) });
				this._InboundQueue.ReceiveCompleted += new ReceiveCompletedEventHandler(_InboundQueue_ReceiveCompleted);
				this._InboundQueue.BeginReceive();
			}
			catch(Exception ex)
			{
				throw new Exception("Error initializing MSMQ", ex);
			}
			return inboundQueue;
			#endregion
		}
		/// <summary>
		/// Process activities from the inbound queue
		/// </summary>
		/// <param name="sender">The queue that the message arrised in</param>
		/// <param name="e">The args for the message</param>
		private void _InboundQueue_ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
		{
			MessageQueue mq = (MessageQueue)sender;
			Message msg = null;
			try
			{
				msg = mq.EndReceive(e.AsyncResult);
			}
			catch(Exception mqexc)
			{
				// A failed receive is reported, and the queue is read on.
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), mqexc);
				mq.BeginReceive();
				return;
			}
			try
			{
				ActivityMessage amessage = (ActivityMessage)msg.Body;
				// true keeps the message local; the server is forced to InternalOnly anyway.
				Publish(amessage, true);
			}
			catch(Exception ex)
			{
				// A body that can't be read, or a failed publication, is reported; the next
				// message is still read.
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod(), ex);
			}
			// BeginReceive handles one message at a time, so it has to be called again after every
			// completion to keep the queue being read.
			mq.BeginReceive();
		}
		/// <summary>
		/// Mechanism for write to the inbound queue.
		/// </summary>
		/// <param name="aMessage">The amessage.</param>
		private void WriteToInBoundQueue(ActivityMessage aMessage)
		{
			if(aMessage == null)
			{
				throw new ArgumentNullException("activityMessage");
			}
			_InboundQueue.Send(aMessage);
		}
		#endregion
		#region Remoting methods
		/// <summary>
		/// Publish an activity
		/// </summary>
		/// <param name="ActivityName">The name of the activity to publish</param>
		/// <param name="data">The payload of the activity</param>
		/// <param name="PublicationSource">The source of this publication and the process nessecery to recieve any responses</param>
		public void PublishActivity(string ActivityName, object[] data, ServiceContext PublicationSource)
		{
			// Argument errors and send failures are reported as faults, not thrown back to the
			// remote caller.
			try
			{
				if(ActivityName == null)
				{
					throw new ArgumentNullException("ActivityName");
				}
				if(PublicationSource == null)
				{
					throw new ArgumentNullException("PublicationSource", "The publication source must be defined");
				}
				if(PublicationSource.ServiceID == null)
				{
					throw new ArgumentNullException("PublicationSource.ServiceID", "The ServiceID must be defined");
				}

				LogInfoMessage(ActivityName, "Start: PublishActivity");
				// The call returns once the message is queued; delivery happens when the inbound
				// receive picks it up.
				WriteToInBoundQueue(new ActivityMessage(ActivityName, data));
				LogInfoMessage(ActivityName, "End: PublishActivity");
			}
			catch
			{
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Subscribes to an activity.
		/// </summary>
		/// <param name="ActivityName">Name of the activity.</param>
		/// <param name="aod">The aod.</param>
		/// <param name="Subscriber">The subscriber.</param>
		public void SubscribeToActivity(string ActivityName, ActivityOccuredDelegate aod, ServiceContext Subscriber)
		{
			if(Subscriber == null)
			{
				throw new ArgumentNullException("Subscriber", "The subscriber must be defined");
			}
			// The subscriber name is the ServiceID string; a null ServiceID throws here.
			this.AddSubscription(new SubscriptionSettings(ActivityName, aod, Subscriber.ServiceID.ToString()));
		}
		/// <summary>
		/// Remove a subscription
		/// </summary>
		/// <param name="ActivityName">Name of the activity subscribed to</param>
		/// <param name="aod">The callback</param>
		/// <param name="Subscriber">The subscriber name</param>
		public void RemoveSubscription(string ActivityName, ActivityOccuredDelegate aod, ServiceContext Subscriber)
		{
			try
			{
				this.RemoveSubscription(new SubscriptionSettings(ActivityName, aod, Subscriber.ServiceID.ToString()));
			}
			catch
			{
				PublishFault(FaultTypes.Error, MethodBase.GetCurrentMethod());
			}
		}
		/// <summary>
		///  Renew the subscriber.
		/// </summary>
		/// <param name="Subscriber">The subscriber to renew</param>
		public void RenewSubscriber(ServiceContext Subscriber)
		{
			// Make sure we have a valid handle to renew
			if(Subscriber != null && Subscriber.ServiceID != null)
			{
				// We need the subscriber name
				string subscriberName = Subscriber.ServiceID.ToString();
				// Only subscribers already in the expiration table are renewed; unknown names are
				// ignored.
				if(_SubscriberExpirations.Contains(subscriberName))
				{
					// Update the expiry date
					_SubscriberExpirations[subscriberName] = DateTime.UtcNow.AddSeconds(_SubscriberExpirySeconds);
				}
			}
		}
		#endregion
		#region Dispose PATTERN

		/// <summary>
		/// Release all internal resources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			//taken off the finalization queue to prevent
			//finalization code for this object from executing.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Release all internal resources
		/// </summary>
		/// <param name="disposing">Dispose state</param>
		private void Dispose(bool disposing)
		{
			if(!this._Disposed)
			{
				if(disposing)
				{
					if(this._SubscriberExpirationTimer != null)
					{
						this._SubscriberExpirationTimer.Close();
					}
					// Disposes the Provider part as well: delegate pool, timers and cached items.
					base.Dispose();
				}
				_Disposed = true;
			}
		}
		/// <summary>
		/// Destructor
		/// </summary>
		~Server()
		{
			Dispose(false);
		}
		#endregion
	}
}
