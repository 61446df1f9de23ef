namespace IXVEVO.Print.Utils.Configuration
{
    using System.Reflection;

    using log4net;
    using log4net.Config;
    using log4net.Repository;

    /// <summary>
    /// ConfigurationHelper - sets up the program when it has no configuration file
    /// </summary>
    public static class ConfigurationHelper
    {
        #region Methods

        /// <summary>
        /// InitializeNoConfigurationFile - sends the log of the given assembly to the console
        /// </summary>
        /// <param name="assembly">assembly whose log repository is set up</param>
        public static void InitializeNoConfigurationFile(Assembly assembly)
        {
            ILoggerRepository repository = LogManager.GetRepository(assembly);

            if (!repository.Configured)
            {
                BasicConfigurator.Configure(repository);
            }
        }
        #endregion Methods
    }
}
