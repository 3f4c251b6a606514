/*
 * Holds a delegate and its argument array so that one call can be queued on the thread pool;
 * Invoke matches WaitCallback and ignores its state.
 */
namespace AlleNor.XMove.ActivityService
{
	using System;

	internal class DynamicDelegateInvocator
	{


		private Delegate _Del;
		private object[] _Params;

		internal DynamicDelegateInvocator(Delegate del, object[] parameters)
		{
			if(del == null)
			{
				throw new ArgumentNullException("The Delegate can't be null");
			}
			_Del = del;
			_Params = parameters;
		}

		internal void Invoke(object state)
		{
			//terminal-lowest-level invocator
			_Del.DynamicInvoke(_Params);		
		}
		
	}
}
