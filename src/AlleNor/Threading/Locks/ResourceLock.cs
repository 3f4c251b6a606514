using System;
using System.Threading;

namespace AlleNor.Threading.Locks
{
	/// <summary>
	/// Guards a resource: WaitToRead and WaitToWrite block until the lock is held and return the
	/// hold, which releases it when disposed (use them in a using block).
	/// </summary>
	public class ResourceLock
	{
		private readonly ReaderWriterLockSlim _Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

		public IDisposable WaitToRead()
		{
			_Lock.EnterReadLock();
			return new Hold(_Lock.ExitReadLock);
		}

		public IDisposable WaitToWrite()
		{
			_Lock.EnterWriteLock();
			return new Hold(_Lock.ExitWriteLock);
		}

		private sealed class Hold : IDisposable
		{
			private Action _Release;

			public Hold(Action release)
			{
				_Release = release;
			}

			public void Dispose()
			{
				Action release = Interlocked.Exchange(ref _Release, null);
				if (release != null)
					release();
			}
		}
	}
}
