namespace Xtractor.DataAccess.DataEntities
{
    /// <summary>
    /// DeviceImported - a device read from an imported device list
    /// </summary>
    public class DeviceImported
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceImported"/> class.
        /// </summary>
        public DeviceImported()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceImported"/> class.
        /// </summary>
        /// <param name="macAddress">MAC address</param>
        /// <param name="ipAddress">IPv4 address</param>
        /// <param name="hostName">host name</param>
        /// <param name="model">model</param>
        public DeviceImported(string macAddress, string ipAddress, string hostName, string model)
        {
            this.MacAddress = macAddress;
            this.IPAddress = ipAddress;
            this.HostName = hostName;
            this.Model = model;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the MAC address
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets or sets the IPv4 address
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the host name
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// Gets or sets the model
        /// </summary>
        public string Model { get; set; }
        #endregion Properties
    }
}
