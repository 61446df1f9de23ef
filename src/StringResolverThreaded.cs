using System;

namespace LocksmithCore
{
    /// <summary>
    /// Class wrapper to resolve Hostnames and IPv4s via the Direct Staging UI
    /// and IPV4 and SOHR service Adapters.
    /// </summary>
    public class StringResolverThreaded
    {
        string ipAddress;
        string hostname;
        bool valid;

        /// <summary>
        /// Constructor for threaded resolution of a string.
        /// </summary>
        /// <param name="addressProvided"> Specified target address for computer to resolve </param>
        /// <param name="addressType"> Specified addresstype of either Unknown, IPv4, or Hostname </param>
        public StringResolverThreaded(string addressProvided, DnsResolverStatic.AddressType addressType)
        {
            this.ipAddress = string.Empty;
            this.hostname = string.Empty;
            valid = false;

            if (addressType == DnsResolverStatic.AddressType.Unknown)
            {
                addressType = DnsResolverStatic.DetermineAddressType(addressProvided);
            }
            if (addressType == DnsResolverStatic.AddressType.IPv4)
            {
                this.ipAddress = addressProvided;
            }
            else if (addressType == DnsResolverStatic.AddressType.Hostname)
            {
                this.hostname = addressProvided;
            }
        }

        /// <summary>
        /// IT-134400.  Single resolve a hostname (or attempt to) to an IPv4.
        /// </summary>
        /// <param name="stateInfo"></param>
        public void CallbackResolveString(Object stateInfo)
        {
            ThreadStateInfo state = (ThreadStateInfo)stateInfo;

            if (!state.Canceled)
            {
                bool hostnameValid = !String.IsNullOrEmpty(hostname);
                bool ipAddressValid = !String.IsNullOrEmpty(ipAddress);

                if (hostnameValid)
                {
                    string ip = DnsResolverStatic.ResolveHostnameToIp(hostname);
                    if (!String.IsNullOrEmpty(ip))
                    {
                        this.valid = true;
                        this.ipAddress = ip;
                    }
                }
                else if (ipAddressValid)
                {
                    string ip = DnsResolverStatic.FormatIPv4(ipAddress);
                    if (!string.IsNullOrEmpty(ip))
                    {
                        this.valid = true;
                        this.ipAddress = ip;
                        if (state.ResolveIPs)
                        {
                            this.hostname = DnsResolverStatic.ResolveIpToHostname(ipAddress);
                        }
                    }
                }
            }

            state.ThreadsFinishedCheck();
        }

        public string IpAddress
        {
            get
            {
                return ipAddress;
            }
        }
        public string Hostname
        {
            get
            {
                return hostname;
            }
        }
        public bool Valid
        {
            get
            {
                return valid;
            }
        }
    }
}
