    /*
     * Provides timed locks of two kinds: numbered pool tokens that each own a one-slot
     * SemaphoreSlim and are awaited with LockAsync, and Monitor locks on any reference object
     * through Lock. Both hand back a handle whose disposal releases the lock, and when the wait
     * times out they either throw DeadLockException or return null. Tokens live in a shared array
     * guarded by _poolLock. GetNewToken reuses slots whose tokens have been disposed and grows the
     * array by 100 when every slot is live.
     */
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Reactive.Disposables;
    using System.Linq;

    namespace Evravan.Forms.Utils
    {
        public static class Locker
        {
            /// <summary>
            /// Disposing a token only marks its slot as reusable; the semaphore itself is left
            /// alone, and Id is the token's index in the pool.
            /// </summary>
            private class LockToken : ILockToken
            {
                public LockToken(int id)
                {
                    this.Id = id;
                    // Initial count 1 lets one holder in at a time.
                    this.Mutex = new SemaphoreSlim(1);
                }

                /// <summary>
                /// Use this to signal that the semaphore is no longer in use, all locks are closed and can be removed from the pool
                /// </summary>
                public bool IsDisposed { get; private set; }
                public SemaphoreSlim Mutex { get; private set; }

                public int Id { get; private set; }

                public void Dispose()
                {
                    if (IsDisposed) return;
                    IsDisposed = true;
                }
            }


            /// <summary>
            /// Holds either a semaphore or an entered monitor object, and disposal releases
            /// whichever one was set.
            /// </summary>
            private class LockHandle<T> : IDisposable where T : class
            {
                public LockHandle(SemaphoreSlim sem)
                {
                    semaphoreSlim = sem;
                }

                public LockHandle(T lockObj)
                {
                    this.lockObject = lockObj;
                }

                public void Dispose()
                {
                    // A second Dispose, even from another thread, returns here, so the lock is
                    // released exactly once; the release itself happens outside this lock.
                    lock (this)
                    {
                        if (isDisposed) return;
                        isDisposed = true;
                    }
                    if (semaphoreSlim != null)
                        semaphoreSlim.Release();
                    else
                        Monitor.Exit(lockObject);

                    semaphoreSlim = null;
                    lockObject = null;
                }


                private bool isDisposed;
                private T lockObject;
                private SemaphoreSlim semaphoreSlim;
            }

            public class DeadLockException : Exception
            {
                public DeadLockException(string message) : base(message)
                {
                }
            }

            public const int DefaultTimeoutMS = 30000;
            public interface ILockToken : IDisposable
            {
                int Id { get; }
            }

            private static readonly object _poolLock = new object();

            private static volatile int nextId = 0;

            private static LockToken[] semaphorePool = new LockToken[100];

            private static LockToken GetNewToken()
            {
                lock (_poolLock)
                {
                    try
                    {
                        int count = 0;
                        // Probes at most Length slots starting at nextId and wrapping around,
                        // stopping at the first empty or disposed slot.
                        while (count < semaphorePool.Length && semaphorePool[nextId] != null && !semaphorePool[nextId].IsDisposed)
                        {
                            nextId = (nextId + 1) % semaphorePool.Length;
                            count++;
                        }
                        // All slots are live: copy them into an array 100 longer and use the first
                        // new slot, for example 100 live slots give length 200 and nextId 100.
                        if (count == semaphorePool.Length)
                        {
                            var poolOld = semaphorePool;
                            semaphorePool = new LockToken[poolOld.Length + 100];
                            Array.Copy(poolOld, semaphorePool, poolOld.Length);
                            nextId = poolOld.Length;
                        }

                        // The token's Id equals the slot it is stored in.
                        return semaphorePool[nextId] = new LockToken(nextId);
                    }
                    finally
                    {
                        // Runs after the return value is stored and moves the next search past
                        // that slot, for example after slot 100 of 200 the next probe starts at
                        // 101.
                        nextId = (nextId + 1) % semaphorePool.Length;
                    }
                }
            }

            public static ILockToken GetLockToken(int? id = null)
            {
                // A live token is handed back for a known id; otherwise a new token with its own
                // id is created. An id outside the array throws.
                if (id.HasValue && semaphorePool[id.Value] != null && !semaphorePool[id.Value].IsDisposed)
                {
                    return semaphorePool[id.Value];
                }
                return GetNewToken();
            }

            public static async Task<IDisposable> LockAsync(ILockToken lockToken, bool throwExceptionIfCannotGetLock = true)
            {
                return await LockAsync(lockToken, TimeSpan.FromMilliseconds(DefaultTimeoutMS), throwExceptionIfCannotGetLock);
            }
            public static async Task<IDisposable> LockAsync(ILockToken lockToken, TimeSpan timeout, bool throwExceptionIfCannotGetLock = true)
            {
                // The cast means only tokens created by this class can be locked; any other
                // ILockToken implementation throws InvalidCastException.
                var mutex = ((LockToken)lockToken).Mutex;
                if (!await mutex.WaitAsync(timeout))
                {
                    if (throwExceptionIfCannotGetLock)
                        throw new DeadLockException(String.Format("Could not get lock for token {0} within {1}ms",
                            lockToken.Id, timeout.TotalMilliseconds));
                    else
                        return null;
                }
                // Disposing the handle releases the semaphore slot so the next waiter can enter.
                return new LockHandle<object>(mutex);
            }

            public static IDisposable Lock<T>(T lockObject, bool throwExceptionIfCannotGetLock = true) where T : class
            {
                return Lock<T>(lockObject, TimeSpan.FromMilliseconds(DefaultTimeoutMS), throwExceptionIfCannotGetLock);
            }

            public static IDisposable Lock<T>(T lockObject, TimeSpan timeout, bool throwExceptionIfCannotGetLock = true) where T : class
            {
                // Monitor locks are re-entrant on the same thread, and Monitor.Exit must run on
                // the owning thread, so the returned handle has to be disposed there.
                if (!Monitor.TryEnter(lockObject, timeout))
                {
                    if (throwExceptionIfCannotGetLock)
                        throw new DeadLockException(String.Format("Could not get lock for object {0} within time:{1}",
                            lockObject, timeout));
                    else
                        return null;
                }
                else
                    return new LockHandle<T>(lockObject);
            }
        }
    }
