using System;
using AlleNor;
using System.Security.Principal; 

namespace AlleNor.XMove.ActivityService.Diagnostics
{
	/// <summary>
	/// Diagnostic client. It subscribes to and publishes Act1 through an EventConnector and
	/// re-raises each received activity as NotificationEvent.
	/// </summary>
	public class ClientBase:IDisposable
	{
		EventConnector<ActivityNames> _Connector;
		long _SequenceNr;
		object _SequenceNrSyncLock;
		
		object _NotificationEventSyncLock;
		bool _Disposed;

		ActivityOccuredDelegate _ActivityOccuredDelegate;
		EventHandler<NotificationEventArgs> _NotificationEvent;
		public event EventHandler<NotificationEventArgs> NotificationEvent
		{
			add
			{
				lock(_NotificationEventSyncLock)
				{
					_NotificationEvent += value;
				}
			}
			remove
			{
				lock(_NotificationEventSyncLock)
				{
					_NotificationEvent -= value;
				}
			}
		}
		
		/// <summary>
		/// A lock guards the long because 64-bit reads and writes are not guaranteed atomic on
		/// 32-bit runtimes.
		/// </summary>
		internal long SequenceNr
		{
			get
			{
				long rt;
				lock(_SequenceNrSyncLock)
				{
					rt= _SequenceNr;
				}
				return rt;
			}
			set
			{
				lock(_SequenceNrSyncLock)
				{
					_SequenceNr=value;
				}
			}
		}
		
		
		public ClientBase() 
		{
			_SequenceNrSyncLock = new object();
			_NotificationEventSyncLock = new object();			
			_Connector = new EventConnector<ActivityNames>();
			// Created once so the same delegate instance is used for every subscription.
			_ActivityOccuredDelegate = new ActivityOccuredDelegate(ActivityOccuredEventHandler);
		}

		private void ActivityOccuredEventHandler(string ActivityName, object[] data)
		{
			// Nothing is raised when no handler is attached. The sender is always this client.
			if(_NotificationEvent != null )
			{
				_NotificationEvent(this,new NotificationEventArgs(new ActivityMessage(ActivityName,data)));
			}
		}

		public void Subscribe()
		{
			_Connector.SubscribeToEvent(ActivityNames.Act1, _ActivityOccuredDelegate);
		}

		public void Publish()
		{
			// Sends the current sequence number and then advances it by one, so the first publish
			// carries 0.
			_Connector.PublishEvent(ActivityNames.Act1, new SampleData(SequenceNr++));
		}


		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this._Disposed)
			{
				// If disposing equals true, dispose all managed resources.
				if(disposing)
				{
					// Dispose managed resources.
					if(_Connector != null)
					{
						// Reached only from an explicit Dispose. The finalizer path leaves the
						// connector alone.
						_Connector.Dispose();
					}

				}
				
				// Note disposing has been done.
				_Disposed = true;

			}
		}

		// This finalizer will run only if the Dispose method 
		// does not get called.
		~ClientBase()      
		{
			Dispose(false);
		}
		
		#endregion
	}
}
