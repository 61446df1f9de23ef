/*
 * Tracks a batch of queued work items: the counter starts at the batch size, each item's callback
 * decrements it, and the callback that brings it to zero signals the event that WaitForAllThreads
 * blocks on. A batch of zero or fewer starts already signaled, so waiting returns at once. The
 * cancel flag and the resolveIPs option reach every callback through this object.
 */
using System;
using System.Threading;

namespace LocksmithCore
{
    /// <summary>
    /// Class that holds the current threads running
    /// and contains the ManualResetEvent that is used
    /// to finish threads.
    /// </summary>
    public class ThreadStateInfo : IDisposable
    {
        private int currentNumThreadsQueued;
        private ManualResetEvent threadsFinished;
        private bool canceled;
        private bool resolveIPs;

        public ThreadStateInfo(int totalNumThreadsQueued, bool resolveIPs)
        {
            currentNumThreadsQueued = totalNumThreadsQueued;
            threadsFinished = new ManualResetEvent(totalNumThreadsQueued <= 0);
            canceled = false;

            this.resolveIPs = resolveIPs;
        }

        public void WaitForAllThreads()
        {
            threadsFinished.WaitOne();
        }
        public void ThreadsFinishedCheck()
        {
            // Interlocked keeps concurrent decrements exact, so only one caller sees zero; each
            // queued item must call this exactly once, or the wait never ends or ends early.
            if (Interlocked.Decrement(ref currentNumThreadsQueued) == 0)
            {
                threadsFinished.Set();
            }
        }
        public void CancelThreads()
        {
            canceled = true;
        }

        public void Dispose()
        {
            if (threadsFinished != null)
            {
                threadsFinished.Dispose();
            }
        }

        public int CurrentNumThreadsQueued
        {
            get
            {
                return currentNumThreadsQueued;
            }
        }

        public bool Canceled
        {
            get
            {
                return canceled;
            }
        }

        public bool ResolveIPs
        {
            get
            {
                return resolveIPs;
            }
        }
    }
}
