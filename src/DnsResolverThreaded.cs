using System;
using System.Collections.Generic;
using System.Threading;
using Xtractor.DataAccess.DataEntities;

namespace LocksmithCore
{
    /// <summary>
    /// Queues one thread-pool work item per address and blocks until all have finished. The pool's
    /// minimum worker count is raised for the duration of the call.
    /// </summary>
    public class DnsResolverThreaded : IDnsResolver, IDisposable
    {
        // Mutliple is an approximation on number of IPs we can resolve at a time before we significantly slow the rest of the process.
        private const int minThreadCountMultiplier = 20;
        /// <summary>
        /// Captured once in the constructor and restored after each Resolve call.
        /// </summary>
        private int minThreadCountToRestore;
        private int minIOThreads;

        private int totalNumThreadsQueued;
        private ThreadStateInfo threadStateInfo;

        // Options that will only be used after the first Resolve() call is made.
        private bool resolveIPs;

        public DnsResolverThreaded()
        {
            ThreadPool.GetMinThreads(out minThreadCountToRestore, out minIOThreads);
        }

        /// <summary>
        /// Resolves the IP (v4) or Hostname addresses of the given devices to their complementary type.
        /// </summary>
        /// If a Hostname is provided, attempts to resolve its IP address.
        /// Otherwise, if an IPv4 address is provided, formats it and, if requested,
        /// resolves its associated hostname.
        /// <param name="addressesToResolve"> List of devices with IPv4 or Hostnames </param>
        /// <param name="invalidAddresses"> List of devices without valid hostnames or IPs </param>
        /// <returns> List of resolved devices </returns>
        public List<DeviceImported> Resolve(List<DeviceImported> addressesToResolve, ref List<DeviceImported> invalidAddresses)
        {
            if (addressesToResolve == null)
            {
                return null;
            }

            List<ObjectResolverThreaded> objectResolvers = new List<ObjectResolverThreaded>();
            List<DeviceImported> devicesResolved = new List<DeviceImported>();
            invalidAddresses = new List<DeviceImported>();

            // Releases the previous call's wait event before it is replaced.
            totalNumThreadsQueued = addressesToResolve.Count;
            // Release the thread state of the previous Resolve() call.
            Dispose();
            // resolveIPs is copied at the start of the call, so changing ResolveIPs during a call
            // has no effect on it.
            threadStateInfo = new ThreadStateInfo(totalNumThreadsQueued, resolveIPs);

            // See if we need to increase the available thread pool.
            CalculateAndSetMinThreadCount(totalNumThreadsQueued);

            // Resolve the IP / Hostname to its complementary type.
            ObjectResolverThreaded objectResolver = null;
            foreach (DeviceImported item in addressesToResolve)
            {
                objectResolver = new ObjectResolverThreaded(item);
                objectResolvers.Add(objectResolver);

                // WaitForAllThreads returns only when the counter reaches zero, so each queued
                // callback must call ThreadsFinishedCheck exactly once.
                ThreadPool.QueueUserWorkItem(new WaitCallback(objectResolver.CallbackResolveObject), threadStateInfo);
            }

            // Wait for all threads to finish.
            threadStateInfo.WaitForAllThreads();

            // Back to defaults.
            SetMinThreadCount(minThreadCountToRestore);

            // Eject the results.
            foreach (ObjectResolverThreaded resolver in objectResolvers)
            {
                if (resolver.Valid)
                {
                    devicesResolved.Add(resolver.Result);
                }
                else
                {
                    invalidAddresses.Add(resolver.Result);
                }
            }

            return devicesResolved;
        }
        public Dictionary<string, string> Resolve(List<string> addressesToResolve, DnsResolverStatic.AddressType typeOfAddresses, ref List<string> invalidAddresses)
        {
            if (addressesToResolve == null)
            {
                return null;
            }

            List<StringResolverThreaded> stringResolvers = new List<StringResolverThreaded>();
            Dictionary<string, string> ipHostnamePairsToReturn = new Dictionary<string, string>();

            invalidAddresses = new List<string>();

            totalNumThreadsQueued = addressesToResolve.Count;
            // Release the thread state of the previous Resolve() call.
            Dispose();
            threadStateInfo = new ThreadStateInfo(totalNumThreadsQueued, resolveIPs);

            // See if we need to increase the available thread pool.
            CalculateAndSetMinThreadCount(totalNumThreadsQueued);

            // Resolve the IP / Hostname to its complementary type.
            StringResolverThreaded threadedResolver = null;
            foreach (string address in addressesToResolve)
            {
                threadedResolver = new StringResolverThreaded(address, typeOfAddresses);
                stringResolvers.Add(threadedResolver);

                ThreadPool.QueueUserWorkItem(new WaitCallback(threadedResolver.CallbackResolveString), threadStateInfo);
            }

            // Wait for all threads to finish.
            threadStateInfo.WaitForAllThreads();

            // Back to defaults.
            SetMinThreadCount(minThreadCountToRestore);

            // Eject the results.
            for (int i = 0; i < stringResolvers.Count; i++)
            {
                StringResolverThreaded resolver = stringResolvers[i];
                if (resolver.Valid)
                {
                    // Keyed by IP, so when two inputs resolve to one IP, the later one in input
                    // order wins.
                    ipHostnamePairsToReturn[resolver.IpAddress] = resolver.Hostname;
                }
                else
                {
                    // stringResolvers was built in input order, so index i refers to the same
                    // address in both lists.
                    invalidAddresses.Add(addressesToResolve[i]);
                }
            }

            return ipHostnamePairsToReturn;
        }

        /// <summary>
        /// Only sets a flag for running work items to check, and does nothing before the first
        /// Resolve call.
        /// </summary>
        public void Cancel()
        {
            if (threadStateInfo != null)
            {
                threadStateInfo.CancelThreads();
            }
        }

        /// <summary>
        /// Approximation of the thread count to resolve the list provided.
        /// addressListCount / 5 is just what was observed to be reasonable.
        /// </summary>
        /// <param name="addressListCount"></param>
        /// <returns> Whether the thread count was set. </returns>
        private bool CalculateAndSetMinThreadCount(int addressListCount)
        {
            // For example, 1000 addresses give 200 threads, capped to 80 on 4 cores. 10 addresses
            // give 2 threads, which SetMinThreadCount ignores because it is below the core count.
            int threadCount = addressListCount / 5;
            int cpuThreadLimit = Environment.ProcessorCount * minThreadCountMultiplier;

            if(threadCount > cpuThreadLimit)
            {
                threadCount = cpuThreadLimit;
            }

            return SetMinThreadCount(threadCount);
        }

        /// <summary>
        /// Convience method to set thread count correctly.
        /// </summary>
        /// <param name="minThreadCountToSet"></param>
        /// <returns></returns>
        private bool SetMinThreadCount(int minThreadCountToSet)
        {
            // Values below the core count are ignored and report false, so the minimum is never
            // set below ProcessorCount here.
            if (minThreadCountToSet < Environment.ProcessorCount)
            {
                return false;
            }

            // The I/O minimum stays at the captured value. SetMinThreads returns false when it
            // rejects the value, for example when the value is above the pool maximum.
            if (ThreadPool.SetMinThreads(minThreadCountToSet, minIOThreads))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For example, 50 queued with 20 still pending gives 60.0.
        /// </summary>
        private double GetPercentComplete()
        {
            if (threadStateInfo == null || totalNumThreadsQueued == 0)
            {
                return 0.0;
            }

            // The smaller the count, more are finished.
            int numCompleted = totalNumThreadsQueued - threadStateInfo.CurrentNumThreadsQueued;
            return (numCompleted / (double)totalNumThreadsQueued) * 100.0;
        }

        /// <summary>
        /// Resolve also calls this itself, so the last call's event is kept until the next Resolve
        /// call or an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            if(threadStateInfo != null)
            {
                threadStateInfo.Dispose();
            }
        }

        public double PercentComplete
        {
            get
            {
                return GetPercentComplete();
            }
        }

        public bool ResolveIPs
        {
            get
            {
                return resolveIPs;
            }
            set
            {
                resolveIPs = value;
            }
        }
    }
}
