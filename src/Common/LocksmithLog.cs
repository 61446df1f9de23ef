namespace Common
{
    using log4net;

    /// <summary>
    /// LocksmithLog - the log4net loggers of the Locksmith core
    /// </summary>
    public static class LocksmithLog
    {
        #region Fields

        /// <summary>
        /// ServiceLogger logger of the service code (licensing, SoH, TLS)
        /// </summary>
        public static readonly ILog ServiceLogger = LogManager.GetLogger(typeof(LocksmithLog).Assembly, "ServiceLogger");

        /// <summary>
        /// CommonLogger logger of the command line tools
        /// </summary>
        public static readonly ILog CommonLogger = LogManager.GetLogger(typeof(LocksmithLog).Assembly, "CommonLogger");

        #endregion Fields
    }
}
