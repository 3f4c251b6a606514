/*
 * Fans an activity notification out to subscribers on the thread pool. A non-terminal invocator
 * holds the combined subscriber delegate; when invoked, it wraps each subscriber in its own
 * terminal invocator carrying the activity name and data, and queues that invocator. A terminal
 * invocator calls its single delegate and swallows any exception, so one failing subscriber
 * neither stops the others nor reaches the caller.
 */
namespace AlleNor.XMove.ActivityService
{
	using System;
	using System.Threading;
	
	[Serializable]
	internal sealed class Invocator : IDisposable
	{
		string _ActivityName;			
		ActivityOccuredDelegate _AOD;
		object[] _Data;
		bool _IsTerminal=false;
		readonly object _EventAccessLock= new object();
		
		bool _disposed;

		internal event ActivityOccuredDelegate AOD
		{
			add
			{
				lock(_EventAccessLock)
				{
					_AOD += value;
				}
		
			}
			remove
			{
				lock(_EventAccessLock)
				{
					_AOD -= value;
				}
			}
		}

		internal object[] Data
		{
			get{return _Data;}
			set{_Data = value;}
		}
		
		/// <summary>
		/// Only Invoke uses this constructor, to build the per-subscriber terminal invocators.
		/// </summary>
		private Invocator(string activityName, ActivityOccuredDelegate aod, bool isTerminal):this(activityName,aod)
		{
			_IsTerminal=isTerminal;
		}

		internal Invocator(string activityName, ActivityOccuredDelegate aod)
		{
			_ActivityName=activityName;			
			_AOD = aod;
		}		
		internal ActivityOccuredDelegate GetDelegate()
		{
			return _AOD;
		}		
		
		/// <summary>
		/// The signature matches WaitCallback, and obj is ignored; Data should be set first,
		/// because both paths read _Data.
		/// </summary>
		internal void Invoke(object obj)		
		{
			//terminal-lowest-level invocator
			if(_IsTerminal)
			{
				try
				{
					_AOD.Invoke(_ActivityName,_Data);
				}
				//in case the previous invocation forgot to unsubscribe.
				//this catch just suppresses the exception the delegate will throw
				catch{}
			}
			//an outside-deliverable-delegate
			else if(_AOD != null)
			{
				//so that we can take out unresponsive delegates
				Delegate[] sink = _AOD.GetInvocationList();

				// Copies the invocation list into a typed array so that each entry can be wrapped
				// as an ActivityOccuredDelegate.
				ActivityOccuredDelegate[] aodList = new ActivityOccuredDelegate[sink.Length];
				sink.CopyTo(aodList,0);
				foreach(ActivityOccuredDelegate ao in aodList)
				{
					string acNm= _ActivityName;					
					// Every terminal invocator gets the same data array reference; the array is
					// not copied.
					object[] acDt = _Data;					

					Invocator terminator = new Invocator(acNm,ao,true);
					terminator.Data = acDt;
					
					
					WaitCallback wc= new WaitCallback(terminator.Invoke);
					ThreadPool.QueueUserWorkItem(wc);

				}
			}
		}

		internal Delegate[] GetInvocationList()
		{
			Delegate[] dels;
			
			// Returns an empty array instead of null when there are no subscribers.
			if (_AOD != null)
			{
				dels = ((ActivityOccuredDelegate)_AOD).GetInvocationList();
			}
			else
			{
				dels = new Delegate[0];
			}
			
			return dels;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}

		~Invocator()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this._disposed)
			{
				// If disposing equals true, dispose all managed 
				if(disposing)
				{					
					if(this._AOD != null)
					{
						// Removing each entry in turn leaves _AOD null; the finalizer path only
						// marks the object as disposed.
						Delegate[] delArray= _AOD.GetInvocationList();
						foreach(Delegate _d in delArray)
						{
							this._AOD -= (ActivityOccuredDelegate) _d;
						}
					}
				}
			}
			_disposed = true;
		}
	}
}
