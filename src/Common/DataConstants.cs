namespace Common
{
    /// <summary>
    /// DataConstants - values shared by the Locksmith core
    /// </summary>
    public static class DataConstants
    {
        #region Fields

        /// <summary>
        /// licenseFileExtension extension of a license file
        /// </summary>
        public const string licenseFileExtension = ".lic";

        /// <summary>
        /// licenseConnectPortNumber net.tcp port of the license server
        /// </summary>
        public const int licenseConnectPortNumber = 8733;

        /// <summary>
        /// inDebugMode true to log extra debug details
        /// </summary>
        public static bool inDebugMode;

        #endregion Fields
    }
}
