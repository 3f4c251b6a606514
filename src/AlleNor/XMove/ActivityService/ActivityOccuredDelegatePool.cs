/*
 * Maps activity names to an Invocator holding that name's combined handlers, and runs them on
 * thread-pool threads when the name is published. Add and Remove create and drop entries, so a
 * name keeps a key only while it still has handlers. Publishing holds _PublishSyncLock, and count
 * lookups hold _GetDelegatesSyncLock. Add and Remove take both locks, publish lock first, so a
 * publish cannot run while an entry is being changed.
 */
using System;
using System.Collections.Generic;
using System.Messaging;
using System.Threading;
using AlleNor.Serialization;

namespace AlleNor.XMove.ActivityService
{
    /// <summary>
    /// <para>Object only lives within interval Subscribe/UnSubscribe
    /// </para>
    /// </summary>
    [Serializable]
    sealed class ActivityOccuredDelegatePool : Dictionary<string, Invocator>, IDisposable
    {
        #region Fields
        private bool _disposed;
        private object _PublishSyncLock;
        /// <summary>
        /// GetDelegates and Count use this lock, InvokeDelegates uses _PublishSyncLock, and Add and
        /// Remove take both.
        /// </summary>
        private object _GetDelegatesSyncLock;
        #endregion
        #region Constructors
        public ActivityOccuredDelegatePool()
        {
            _PublishSyncLock = new Object();
            _GetDelegatesSyncLock = new Object();
        }
        #endregion
        #region Interals methods
        /// <summary>
        /// Returns an empty array, not null, when the name has no key or the invocation list cannot
        /// be read, so Count gives 0 in both cases.
        /// </summary>
        private Delegate[] GetDelegates(string ActivityName)
        {
            Delegate[] dels = new Delegate[0];
            lock (_GetDelegatesSyncLock)
            {
                if (ContainsKey(ActivityName))
                {
                    try { dels = this[ActivityName].GetInvocationList(); }
                    catch { }
                }
            }
            return dels;
        }
        public int Count(string ActivityName)
        {
            return GetDelegates(ActivityName).Length;
        }
        #endregion
        #region Public functions
        public void Remove(string ActivityName, ActivityOccuredDelegate aod)
        {
            if (ActivityName == null || ActivityName == String.Empty) { throw new ArgumentException("ActivityName"); }
            if (aod == null) { throw new ArgumentException("aod"); }
            lock (_PublishSyncLock)
            lock (_GetDelegatesSyncLock)
            {
                if (ContainsKey(ActivityName))
                {
                    // The key is dropped only when Count then reports no handlers left, so a later
                    // Add for the name starts a new Invocator.
                    this[ActivityName].AOD -= aod;
                    if (this.Count(ActivityName) == 0) //Remove key from dict for freeing mem
                        base.Remove(ActivityName);
                }
            }
        }
        public void Add(string ActivityName, ActivityOccuredDelegate aod)
        {
            if (ActivityName == null || ActivityName == String.Empty) { throw new ArgumentException("ActivityName"); }
            if (aod == null) { throw new ArgumentException("aod"); }
            lock (_PublishSyncLock)
            lock (_GetDelegatesSyncLock)
            {
                // The first handler for a name creates its Invocator, and later handlers are
                // combined into its AOD with +=.
                if (!ContainsKey(ActivityName))
                    base.Add(ActivityName, new Invocator(ActivityName, aod));
                else
                    this[ActivityName].AOD += aod;
            }
        }
        public void InvokeDelegates(string ActivityName, object[] data)
        {
            lock (_PublishSyncLock)
            {
                if (ContainsKey(ActivityName))
                {
                    // The data is set on a fresh Invocator built from the entry's delegate, not on
                    // the pooled entry, so each publish carries its own array into its work item.
                    Invocator invoc = this[ActivityName];
                    //logic to invoke delegates
                    Invocator disposableinvocator = new Invocator(ActivityName, invoc.GetDelegate());
                    disposableinvocator.Data = data;
                    WaitCallback workcall = new WaitCallback(disposableinvocator.Invoke);
                    // Handlers run later on a pool thread, so this call returns without waiting
                    // for them; a name with no key queues nothing.
                    System.Threading.ThreadPool.QueueUserWorkItem(workcall);
                }
            }
        }
        public void InvokeDelegates(ActivityMessage aMessage)
        {
            if (aMessage == null) { throw new ArgumentNullException("aMessage"); }
            // The message is checked before the name lookup, whereas the string overload does
            // nothing for an unknown name.
            if (String.IsNullOrEmpty(aMessage.ActivityName)) { throw new ArgumentException("ActivityMessage.ActivityName can't be null or empty string"); }
            InvokeDelegates(aMessage.ActivityName, aMessage.Data);
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Only the managed path disposes entries, and _disposed is set on either path,
                    // so a second Dispose call does nothing.
                    ICollection<Invocator> invocs = Values;
                    foreach (Invocator invoc in invocs)
                    {
                        invoc.Dispose();
                    }
                }
            }
            _disposed = true;
        }
        ~ActivityOccuredDelegatePool()
        {
            Dispose(false);
        }
        #endregion
    }
}
