namespace LocksmithCore
{
    using System;

    using Common;
    using IXVEVO.Print.Utils.Configuration;

    /// <summary>
    /// LicenseAdder - add a license to the license server - used only for testing
    /// this code is hard-coded to login to the policy distribution .client host name is license user name///
    /// </summary>
    public class LoadLicenseToLicenseServerTool
    {
        #region Methods

        /// <summary>
        /// Main AddLicense
        /// </summary>
        /// <param name="args">license file name - fully qualified path .. is set to default if not supplied!!!</param>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("ERROR - 2 arguments expected: Feature name, license fully qualified path");
                return;
            }

            ConfigurationHelper.InitializeNoConfigurationFile(typeof(MainPolicyRollout).Assembly);

            string featureName = args[0];

            string licenseFile = args[1];

            try
            {
                // do not change this way - Load license information from the license file ...
                License currentLicense = null;

                // std license
                Console.WriteLine("reading in license file " + licenseFile);

                currentLicense = new License(licenseFile);

                if (currentLicense == null)
                {
                    Console.WriteLine("error reading licence file: " + licenseFile);
                    return;
                }

                if (!currentLicense.CheckValid(featureName))
                {
                    Console.WriteLine("invalid license file: " + licenseFile);
                    return;
                }
 
                Console.WriteLine("success load license for feature: " + featureName);

                Console.Write("Remember to wait for the license server to permit you again to add a license - otherwise you will incorrectly see old license information ... ");
                Console.WriteLine("press [enter] to quit");
            }
            catch (Exception e)
            {
                LocksmithLog.CommonLogger.Error("license file: " + licenseFile + " ERROR Loading License: " + e.ToString());
            }
        }
        #endregion Methods
    }
}
