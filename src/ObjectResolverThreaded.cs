using System;
using Xtractor.DataAccess.DataEntities;

namespace LocksmithCore
{
    /// <summary>
    /// Class wrapper to resolve Hostnames and IPv4s via the Direct Staging UI
    /// and IPV4 and SOHR service Adapters.
    /// </summary>
    public class ObjectResolverThreaded
    {
        DeviceImported result;
        bool valid;

        /// <summary>
        /// Constructor for threaded resolution of a device.
        /// </summary>
        /// <param name="input"> Device whose address is to be resolved; it is copied </param>
        public ObjectResolverThreaded(DeviceImported input)
        {
            this.result = new DeviceImported(input.MacAddress, input.IPAddress, input.HostName, input.Model);
            valid = false;
        }

        /// <summary>
        /// IT-134400.  Single resolve a hostname (or attempt to) to an IPv4.
        /// </summary>
        /// <param name="stateInfo"></param>
        public void CallbackResolveObject(Object stateInfo)
        {
            ThreadStateInfo state = (ThreadStateInfo)stateInfo;

            if (!state.Canceled)
            {
                bool hostnameValid = !String.IsNullOrEmpty(result.HostName);
                bool ipAddressValid = !String.IsNullOrEmpty(result.IPAddress);

                if (hostnameValid)
                {
                    string ip = DnsResolverStatic.ResolveHostnameToIp(result.HostName);
                    if (!String.IsNullOrEmpty(ip))
                    {
                        this.valid = true;
                        this.result.IPAddress = ip;
                    }
                }
                else if (ipAddressValid)
                {
                    string ip = DnsResolverStatic.FormatIPv4(result.IPAddress);
                    if (!string.IsNullOrEmpty(ip))
                    {
                        this.valid = true;
                        this.result.IPAddress = ip;
                        if (state.ResolveIPs)
                        {
                            this.result.HostName = DnsResolverStatic.ResolveIpToHostname(result.IPAddress);
                        }
                    }
                }
            }

            state.ThreadsFinishedCheck();
        }

        public DeviceImported Result
        {
            get
            {
                return result;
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
