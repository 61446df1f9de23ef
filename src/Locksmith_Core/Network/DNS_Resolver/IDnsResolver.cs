using System;
using System.Collections.Generic;
using Xtractor.DataAccess.DataEntities;

namespace LocksmithCore
{
    public interface IDnsResolver : IDisposable
    {
        /// <summary>
        ///     Resolves the given <paramref name="addressesToResolve" /> and returns those that could not be resolved
        ///     as <paramref name="invalidAddresses" />.
        /// </summary>
        /// <param name="addressesToResolve">List of addresses to resolve.</param>
        /// <param name="invalidAddresses">List of addresses which could not be resolved.</param>
        List<DeviceImported> Resolve(List<DeviceImported> addressesToResolve,
            ref List<DeviceImported> invalidAddresses);

        /// <summary>
        ///     Resolves the given <paramref name="addressesToResolve" /> and returns those that could not be resolved
        ///     as <paramref name="invalidAddresses" />.
        /// </summary>
        /// <param name="addressesToResolve">List of addresses to resolve.</param>
        /// <param name="invalidAddresses">List of addresses which could not be resolved.</param>
        /// <returns>key=IP,value=hostname</returns>
        Dictionary<string, string> Resolve(List<string> addressesToResolve, DnsResolverStatic.AddressType typeOfAddresses,
            ref List<string> invalidAddresses);

        /// <summary>
        ///     Cancels DNS resolving if it is running.
        /// </summary>
        void Cancel();

        /// <summary>
        ///     Percent done of DNS resolving.
        /// </summary>
        double PercentComplete { get; }

        /// <summary>
        ///     Whether to also resolve IPs or not.
        /// </summary>
        bool ResolveIPs { get; set; }
    }
}
