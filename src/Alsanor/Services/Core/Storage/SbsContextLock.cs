/*
 * Gives each context string its own lock object, shared by all callers using the same string and
 * dropped once no caller holds it. GetLock and ReturnLock keep a per-context count while holding a
 * lock on the dictionary, and With pairs them around a call.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Services.Core.Storage
{
 public class SbsContextLock
    {
        readonly Dictionary<string,LockObject> contextLocks = new Dictionary<string, LockObject> ();

        public SbsContextLock ()
        {
        }

        /// <summary>
        /// ReturnLock runs in finally, so the count drops even if func throws. For example, two
        /// threads on "save" raise the count to 2, and the entry is removed after both finish.
        /// </summary>
        public T With<T> (string context, Func<T> func)
        {
            T result;
            try {
                lock (GetLock(context)) {
                    result = func.Invoke ();
                }
            } finally {
                ReturnLock(context);
            }
            return result;
        }

        /// <summary>
        /// Every call raises the count, so a direct caller must call ReturnLock once for each
        /// GetLock, or the entry stays in the dictionary.
        /// </summary>
        public object GetLock (string context)
        {
            LockObject locker = null;
            lock (contextLocks) {
                if (!contextLocks.ContainsKey (context)) {
                    contextLocks [context] = new LockObject{ locker = new object () };
                }

                locker = contextLocks [context];
                locker.count++;
            }
            return locker.locker;
        }

        public void ReturnLock (string context)
        {
            lock (contextLocks) {
                if (contextLocks.ContainsKey (context)) {
                    var locker = contextLocks [context];
                    locker.count--;
                    if (locker.count < 1) {
                        contextLocks.Remove (context);
                    }
                }
            }
        }
        
        private class LockObject
        {
            public object locker;
            public volatile int count = 0;
        }
    }
}
