using System;
using System.Net;
using System.Net.Sockets;

namespace LocksmithCore
{
    public static class DnsResolverStatic
    {
        public enum AddressType
        {
            Unknown = 0,
            IPv4 = 1,
            IPv6 = 2,
            Hostname = 3
        }

        /// <summary>
        /// Any non-empty string that IPAddress.Parse rejects counts as Hostname, with no syntax
        /// check. IPAddress.Parse also accepts short forms such as "10.1", which is classed as
        /// IPv4.
        /// </summary>
        public static AddressType DetermineAddressType(string addressToCheck)
        {
            if (String.IsNullOrEmpty(addressToCheck))
            {
                return AddressType.Unknown;
            }

            AddressType addressType = AddressType.Unknown;

            try
            {
                IPAddress parsedIP = IPAddress.Parse(addressToCheck);
                if (parsedIP.AddressFamily == AddressFamily.InterNetwork)
                {
                    addressType = AddressType.IPv4;
                }
                else
                {
                    // IPv6 address
                    addressType = AddressType.IPv6;
                }
            }
            catch (Exception)
            {
                // Hostname
                addressType = AddressType.Hostname;
            }

            return addressType;
        }

        /// <summary>
        /// Parses an IP address and returns it in its standard string form,
        /// or an empty string if it cannot be parsed.
        /// </summary>
        /// <param name="ipAddress"></param>
        public static string FormatIPv4(string ipAddress)
        {
            IPAddress resultingIPAddress = null;

            try
            {
                resultingIPAddress = IPAddress.Parse(ipAddress);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return resultingIPAddress.ToString();
        }

        /// <summary>
        /// Match two hostnames by comparing machine name and domain together
        /// </summary>
        /// <param name="hostname1"></param>
        /// <param name="hostname2"></param>
        /// <returns> True for equal hostnames </returns>
        public static bool HostnamesAreEquivalent(string hostname1, string hostname2)
        {
            // A null argument throws from ToLower, and that exception is not caught. The first
            // labels must match, and a missing domain on either side matches any domain. For
            // example, "host" equals "HOST.a.com", while "host.a.com" differs from "host.b.com".
            bool result = false;

            // Convert to lowercase for comparison.
            hostname1 = hostname1.ToLower();
            hostname2 = hostname2.ToLower();

            // See if we're dealing with FQDNs.
            string name1 = hostname1;
            string domain1 = string.Empty;
            int periodIndex = hostname1.IndexOf('.');
            if (periodIndex > -1)
            {
                name1 = hostname1.Substring(0, periodIndex);
                domain1 = hostname1.Substring(periodIndex + 1);
            }

            string name2 = hostname2;
            string domain2 = string.Empty;
            periodIndex = hostname2.IndexOf('.');
            if (periodIndex > -1)
            {
                name2 = hostname2.Substring(0, periodIndex);
                domain2 = hostname2.Substring(periodIndex + 1);
            }

            // Compare names.
            if (name1 == name2)
            {
                // See if both or either of our domains are empty.
                if (string.IsNullOrEmpty(domain1) || string.IsNullOrEmpty(domain2))
                {
                    result = true;
                }
                // Both domains exist, need to test them.
                else if (domain1 == domain2)
                {
                    result = true;
                }
            }

            return result;
        }
        public static bool IsIPv4Type(string ipAddress)
        {
            return DetermineAddressType(ipAddress) == AddressType.IPv4;
        }
        public static bool IsHostnameType(string hostname)
        {
            return DetermineAddressType(hostname) == AddressType.Hostname;
        }

        /// <summary>
        /// Helper method for Resolve().
        /// </summary>
        /// <param name="hostnameToResolve"></param>
        /// <returns></returns>
        public static string ResolveHostnameToIp(string hostnameToResolve)
        {
            if (String.IsNullOrEmpty(hostnameToResolve))
            {
                return string.Empty;
            }

            string resolvedIP = string.Empty;

            try
            {
                // Returns the first IPv4 address in the order the lookup gives. It returns an
                // empty string when there is none or when the lookup throws.
                IPHostEntry hostEntry = Dns.GetHostEntry(hostnameToResolve);
                foreach (IPAddress ip in hostEntry.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        resolvedIP = ip.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return resolvedIP;
        }

        /// <summary>
        /// Helper method for Resolve().
        /// </summary>
        /// <param name="ipAddressToResolve"></param>
        /// <returns></returns>
        public static string ResolveIpToHostname(string ipAddressToResolve)
        {
            if (String.IsNullOrEmpty(ipAddressToResolve))
            {
                return string.Empty;
            }

            string resolvedHostname = string.Empty;

            try
            {
                // Use Dns to create an IPHostEntry for the IP Address
                // and from this use the IP Address to determine HostName.

                IPHostEntry hostEntry = Dns.GetHostEntry(ipAddressToResolve);

                bool hostnameDifferent = hostEntry.HostName != ipAddressToResolve;
                bool hostnameExists = hostEntry.HostName != string.Empty;
                if (hostnameDifferent)
                {
                    if (hostnameExists)
                    {
                        foreach (IPAddress ip in hostEntry.AddressList)
                        {
                            if ((ip.AddressFamily == AddressFamily.InterNetwork) && (ipAddressToResolve == ip.ToString()))
                            {
                                resolvedHostname = hostEntry.HostName;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return resolvedHostname;
        }
    }
}
