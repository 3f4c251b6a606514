/*
 * Watches a directory tree, named by the first connection parameter, and merges bursts of file
 * changes into one ResourceChanged event. Each watcher handler adds a kind name to a synchronized
 * list and, if no batch is pending, calls StartClock. StartClock sets the trigger flag and queues
 * SendExternalEvent on the thread pool. That worker sleeps for the notification delay, clears the
 * flag, then drains the list and raises the event. The flag, guarded by a reader-writer lock, is
 * the state shared between watcher threads and the worker.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections;

namespace AlleNor.Configuration
{
	public class ChangeNotification : IDisposable
	{
		// Flag: Has Dispose already been called? 
		private bool _disposed = false; 

		/// <summary>
		/// Window in milliseconds used when the constructor receives 0 or Int32.MinValue.
		/// </summary>
		private const int DELAY_INITIAL = 1000;

		/// <summary>
		/// AssignFSNotification applies only the first entry as the watcher filter.
		/// </summary>
		private string[] _FSWFilters;
		private FileSystemWatcher _FSW;

		private DatastoreTypes _Datastoretype;
		private string[] _ConnectionParameters;

		/// <summary>
		/// Holds one kind name per watcher event until the worker drains it.
		/// </summary>
		private ArrayList _events = new ArrayList();

		private bool _IsTriggered = false;
		/// <summary>
		/// Milliseconds used both as the batching window and as the lock acquisition timeout.
		/// </summary>
		private int _NotificationDelay;
		private ReaderWriterLock _TriggerStateGuard = new ReaderWriterLock();
		private bool IsTriggered
		{
			get
			{
				try
				{
					_TriggerStateGuard.AcquireReaderLock(_NotificationDelay);
					return _IsTriggered;
				}
				finally
				{
					_TriggerStateGuard.ReleaseReaderLock();
				}
			}
			set
			{
				try
				{
					_TriggerStateGuard.AcquireWriterLock(_NotificationDelay);
					_IsTriggered = value;
				}
				finally
				{
					_TriggerStateGuard.ReleaseWriterLock();
				}
			}
		}

		public event EventHandler ResourceChanged;

		/// <summary>
		/// AssignFSNotification runs last, so events can arrive as soon as construction ends. The
		/// datastore type is stored, but only the first connection parameter, the path, is read.
		/// </summary>
		public ChangeNotification(DatastoreTypes datastoretype, string[] ConnectionParameters, int NotificationDelay, string[] Filters)
		{
			_Datastoretype = datastoretype;
			_ConnectionParameters = ConnectionParameters;
			_events = new ArrayList();
			// Replaced by a synchronized wrapper so handlers on several watcher threads can add to
			// it at once.
			_events = ArrayList.Synchronized(_events);
			_FSWFilters = Filters;

			// For example, a delay of 0 gives a 1000 ms window, while 500 gives 500 ms.
			if (NotificationDelay == Int32.MinValue || NotificationDelay == 0)
			{
				_NotificationDelay = DELAY_INITIAL;
			}
			else
			{
				_NotificationDelay = NotificationDelay;
			}
			AssignFSNotification();
		}
		/// <summary>
		/// Int32.MinValue selects the 1000 ms default.
		/// </summary>
		public ChangeNotification(DirectoryInfo dInfo, string[] Filters) : this(DatastoreTypes.FS_Win32, new string[]{dInfo.FullName}, Int32.MinValue, Filters) {}
		private void AssignFSNotification()
		{
			string sPath = _ConnectionParameters[0];
			_FSW = new FileSystemWatcher(sPath);
			_FSW.InternalBufferSize = 40960;
			_FSW.IncludeSubdirectories = true;
			_FSW.Filter = _FSWFilters[0];
			_FSW.Changed+=new FileSystemEventHandler(FSW_Changed);
			_FSW.Created+=new FileSystemEventHandler(FSW_Created);
			_FSW.Deleted+=new FileSystemEventHandler(FSW_Deleted);
			_FSW.Renamed+=new RenamedEventHandler(FSW_Renamed);
			_FSW.EnableRaisingEvents = true;
		}
		private void StartClock()
		{
			// Set before queueing, so events arriving in the same window join this batch instead
			// of starting another timer. Handlers on other threads may have seen the flag unset
			// at the same time, so it is tested again under the lock.
			_TriggerStateGuard.AcquireWriterLock(_NotificationDelay);
			try
			{
				if (_IsTriggered) return;
				_IsTriggered = true;
			}
			finally
			{
				_TriggerStateGuard.ReleaseWriterLock();
			}

			WaitCallback waitCallback = new WaitCallback(SendExternalEvent);
			ThreadPool.QueueUserWorkItem(waitCallback);
		}
		private void SendExternalEvent(object obj)
		{
			Thread.Sleep(_NotificationDelay);
			// Cleared before draining, so any event from here on starts a new timer and lands in
			// this batch or the next.
			IsTriggered = false;
			if (_events.Count > 0)
			{
				object[] temp;
				// The wrapper's Add locks the same SyncRoot, so no name added between the copy and
				// the clear is dropped.
				lock (_events.SyncRoot)
				{
					temp = new object[_events.Count];
					_events.CopyTo(temp);
					_events.Clear();
				}
				// The sender is the array of kind names, for example {"FSW_Created",
				// "FSW_Changed"}, not this instance.
				if (ResourceChanged != null) ResourceChanged(temp, new EventArgs());
			}
		}
		#region Event Handlers
		void FSW_Changed(object sender, FileSystemEventArgs e)
		{
			_events.Add("FSW_Changed");
			// This unlocked read is only a quick check; StartClock tests the flag again under the
			// lock.
			if (!_IsTriggered) { StartClock(); }
		}
		void FSW_Created(object sender, FileSystemEventArgs e)
		{
			_events.Add("FSW_Created");
			if (!_IsTriggered) { StartClock(); }
		}
		void FSW_Deleted(object sender, FileSystemEventArgs e)
		{
			_events.Add("FSW_Deleted");
			if (!_IsTriggered) { StartClock(); }
		}
		void FSW_Renamed(object sender, RenamedEventArgs e)
		{
			_events.Add("FSW_Renamed");
			if (!_IsTriggered) { StartClock(); }
		}
		#endregion
	
		private void Dispose(bool disposing) 
		{ 
			// Only the disposing path turns the watcher off; the finalizer path just marks the
			// instance disposed.
			if(!_disposed && disposing && _FSW != null) { _FSW.EnableRaisingEvents = false; }
			_disposed = true;        
		}
		public void Dispose() 
		{ 
			Dispose(true); 
			GC.SuppressFinalize(this); 
		}                
		~ChangeNotification() 
		{ 
			Dispose(false); 
		}
	}
}
