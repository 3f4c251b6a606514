/*
 * Raises the Online event for its subscribers once, 5000 ms after construction, through a one-shot
 * threading timer. After that it raises the event every 1,800,000 ms (30 minutes) through an
 * auto-resetting timers timer. Each raise queues every subscriber separately on the thread pool
 * through DynamicDelegateInvocator, so a slow handler does not hold up the others or the timer.
 * Subscription changes use a compare-and-swap loop instead of a lock.
 */
using System;
using System.Threading;
using System.Timers;

namespace AlleNor.XMove.ActivityService
{
	internal sealed class SystemPresence
	{
		private System.Timers.Timer _OnlineEventTimer;
		private System.Threading.Timer _OneTimeInitEventTimer;

		internal SystemPresence()
		{
			//initialize and start the publication timer.
			_OnlineEventTimer = new System.Timers.Timer();
			_OnlineEventTimer.Elapsed += new ElapsedEventHandler(OnlineEventTimer_Elapsed);			
			InitializeTimer(_OnlineEventTimer,1800000);
					
						
		
			// Due time 5000 ms with an infinite period, so this timer fires once.
			_OneTimeInitEventTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnIsOnline),null,5000,System.Threading.Timeout.Infinite);
		}

		private EventHandler _Online;
		internal event System.EventHandler Online
		{
			add
			{
				EventHandler oldOnline;
				EventHandler newOnline;
				// Retries when another thread replaced _Online between the read and the swap, so
				// no concurrent add is lost.
				do
				{
					oldOnline =_Online;
					newOnline=(EventHandler) Delegate.Combine(oldOnline,value);
				}
				while( Interlocked.CompareExchange(ref _Online,newOnline,oldOnline)!=oldOnline);
			}

			remove
			{
				EventHandler oldOnline;
				EventHandler newOnline;
				do
				{
					oldOnline =_Online;
					newOnline=(EventHandler) Delegate.Remove(oldOnline,value);
				}
				while( Interlocked.CompareExchange(ref _Online,newOnline,oldOnline)!=oldOnline);
			}
		}

	 
		private void OnlineEventTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is stopped while raising so that another Elapsed can't overlap, and Start
			// then begins a new full interval.
			_OnlineEventTimer.Stop();
			OnIsOnline(null);
			_OnlineEventTimer.Start();
		}

		private void OnIsOnline(object state)
		{
			EventHandler online = _Online;
			if(online!=null)
			{
				//so that we can take out unresponsive delegates
				Delegate[] sink = online.GetInvocationList();

				foreach(Delegate del in sink)
				{
					Delegate _Del =del;
					// Both arguments stay null, so each handler receives a null sender and null
					// EventArgs.
					object[] _Params = new object[2];
					DynamicDelegateInvocator invocator = new DynamicDelegateInvocator(_Del,_Params);
					
					WaitCallback wc = new WaitCallback(invocator.Invoke);
					System.Threading.ThreadPool.QueueUserWorkItem(wc);
				}
			}
		}
	
		
		
		private void InitializeTimer(System.Timers.Timer timer, int interval)
		{
			if(timer==null)
			{
				timer = new System.Timers.Timer();
			}
			timer.Interval = (double)interval;
			timer.AutoReset=true;
			timer.Start();
		}	
	}
}
