using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xtractor.DataAccess.DataEntities;

namespace LocksmithCore
{
    /// <summary>
    /// Sequential resolver. Its fields hold per-call progress for PercentComplete. Nothing in this
    /// class clears canceled, so after Cancel every later Resolve stops before its first item.
    /// </summary>
    public class DnsResolver : IDnsResolver, IDisposable
    {
        private int numOfAddressesResolved;
        private int totalNumOfAddressesToResolve;
        private Dictionary<string, string> ipHostnamePairsToReturn;
        private List<string> invalidAddressesToReturn;
        private bool canceled;

        private bool resolveIPs;

        public DnsResolver()
        {
        }

        public void Dispose()
        {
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
            // Null input returns null and leaves invalidAddresses untouched. An empty list returns
            // an empty list and leaves PercentComplete at 0.
            if (addressesToResolve == null)
            {
                return null;
            }

            // The counters are reset on each call, so PercentComplete reflects only the current
            // call.
            numOfAddressesResolved = 0;
            totalNumOfAddressesToResolve = addressesToResolve.Count;

            List<DeviceImported> devicesResolved = new List<DeviceImported>();
            invalidAddresses = new List<DeviceImported>();

            foreach (DeviceImported device in addressesToResolve)
            {
                if (canceled)
                {
                    break;
                }

                bool validResolution = false;

                // The hostname takes priority over the IP address. A device with both is resolved
                // by name and gets the looked-up IP. If the name yields no IPv4 address, the
                // device is invalid even when its own IPAddress is valid.
                bool hostNameValid = !String.IsNullOrEmpty(device.HostName);
                if (hostNameValid)
                {
                    // To properly record the hostname, an IP translation must be done.
                    string resolvedIP = DnsResolverStatic.ResolveHostnameToIp(device.HostName);
                    // ResolveHostnameToIp returns an empty string on failure, and IsIPv4Type
                    // rejects it.
                    if (DnsResolverStatic.IsIPv4Type(resolvedIP))
                    {
                        DeviceImported deviceToReturn = new DeviceImported(device.MacAddress, resolvedIP, device.HostName, device.Model);
                        devicesResolved.Add(deviceToReturn);
                        validResolution = true;
                    }
                }
                else if (DnsResolverStatic.IsIPv4Type(device.IPAddress))
                {
                    string ip = DnsResolverStatic.FormatIPv4(device.IPAddress);

                    // If requested, resolve IPs and add to Dictionary as appropriate.
                    string hostname = string.Empty;
                    if (resolveIPs)
                    {
                        // The hostname stays empty when resolveIPs is off or the reverse lookup
                        // fails, and the device still counts as valid.
                        hostname = DnsResolverStatic.ResolveIpToHostname(ip);
                    }

                    DeviceImported deviceToReturn = new DeviceImported(device.MacAddress, ip, hostname, device.Model);
                    devicesResolved.Add(deviceToReturn);
                    validResolution = true;
                }

                if (!validResolution)
                {
                    // The input device object itself is listed, not a rebuilt one.
                    invalidAddresses.Add(device);
                }

                // Invalid entries are counted too, so PercentComplete reaches 100 unless the call
                // is cancelled.
                numOfAddressesResolved++;
            }

            return devicesResolved;
        }
        /// <summary>
        /// Results are keyed by IP, so duplicate inputs, or several hostnames that resolve to one
        /// IP, keep only the last pair. An IPv6 address type matches no branch, so the call returns
        /// an empty dictionary and an empty invalid list.
        /// </summary>
        public Dictionary<string, string> Resolve(List<string> addressesToResolve, DnsResolverStatic.AddressType typeOfAddresses, ref List<string> invalidAddresses)
        {
            if (addressesToResolve == null)
            {
                return null;
            }

            numOfAddressesResolved = 0;
            totalNumOfAddressesToResolve = addressesToResolve.Count;

            ipHostnamePairsToReturn = new Dictionary<string, string>();
            invalidAddressesToReturn = new List<string>();

            if (typeOfAddresses == DnsResolverStatic.AddressType.Hostname)
            {
                ResolveHostnameList(addressesToResolve);
            }
            else if (typeOfAddresses == DnsResolverStatic.AddressType.IPv4)
            {
                ResolveIpList(addressesToResolve);
            }
            else if (typeOfAddresses == DnsResolverStatic.AddressType.Unknown)
            {
                ResolveMixedList(addressesToResolve);
            }

            // The caller receives the same list instance the field holds until the next call
            // replaces it.
            invalidAddresses = invalidAddressesToReturn;
            return ipHostnamePairsToReturn;
        }

        private void ResolveHostnameList(List<string> addressesToResolve)
        {
            foreach (string hostname in addressesToResolve)
            {
                if (canceled)
                {
                    break;
                }

                string resolvedIP = DnsResolverStatic.ResolveHostnameToIp(hostname);
                if (!String.IsNullOrEmpty(resolvedIP))
                {
                    // Add the hostname and the resolved ip to the Dictionary.
                    ipHostnamePairsToReturn[resolvedIP] = hostname;
                }
                else
                {
                    // Couldn't resolve the hostname to an IP.
                    invalidAddressesToReturn.Add(hostname);
                }

                numOfAddressesResolved++;
            }
        }
        private void ResolveIpList(List<string> addressesToResolve)
        {
            foreach (string ipAddress in addressesToResolve)
            {
                if (canceled)
                {
                    break;
                }

                // Entries are not checked here. An address that fails to parse formats to an empty
                // string and is still added, so it never appears in the invalid list.
                string ip = DnsResolverStatic.FormatIPv4(ipAddress);

                // If requested, resolve IPs and add to Dictionary as appropriate.
                string hostname = string.Empty;
                if (resolveIPs)
                {
                    hostname = DnsResolverStatic.ResolveIpToHostname(ip);
                }

                ipHostnamePairsToReturn[ip] = hostname;
                numOfAddressesResolved++;
            }
        }
        private void ResolveMixedList(List<string> addressesToResolve)
        {
            foreach (string address in addressesToResolve)
            {
                if (canceled)
                {
                    break;
                }

                // The hostname check runs first. An IPv6 address, or a null or empty string, is
                // neither a hostname nor IPv4, so it falls through to the invalid list.
                if (DnsResolverStatic.IsHostnameType(address))
                {
                    // To properly record the hostname, an IP translation must be done.
                    string resolvedIP = DnsResolverStatic.ResolveHostnameToIp(address);
                    if (!String.IsNullOrEmpty(resolvedIP))
                    {
                        // Add the hostname and the resolved ip to the Dictionary.
                        ipHostnamePairsToReturn[resolvedIP] = address;
                    }
                    else
                    {
                        // Couldn't resolve the hostname to an IP.
                        invalidAddressesToReturn.Add(address);
                    }
                }
                else if (DnsResolverStatic.IsIPv4Type(address))
                {
                    string ip = DnsResolverStatic.FormatIPv4(address);

                    // If requested, resolve IPs and add to Dictionary as appropriate.
                    string hostname = string.Empty;
                    if (resolveIPs)
                    {
                        hostname = DnsResolverStatic.ResolveIpToHostname(ip);
                    }

                    ipHostnamePairsToReturn[ip] = hostname;
                }
                else
                {
                    // Neither a hostname nor an IPv4 address.
                    invalidAddressesToReturn.Add(address);
                }

                numOfAddressesResolved++;
            }
        }

        public void Cancel()
        {
            canceled = true;
        }

        public double PercentComplete
        {
            get
            {
                return GetPercentComplete();
            }
        }
        /// <summary>
        /// Returns 0 before any call and for an empty list. For example, 3 of 12 done gives 25.0.
        /// </summary>
        private double GetPercentComplete()
        {
            if (totalNumOfAddressesToResolve == 0)
            {
                return 0.0;
            }

            return (numOfAddressesResolved / (double)totalNumOfAddressesToResolve) * 100.0;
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
