namespace LocksmithCore
{
    using System;
    using System.IO;

    using Common;
    using IXVEVO.Print.Utils.Configuration;

    /// <summary>
    /// CheckPcl - used to 'undo' a CheckOutCall - should only be called from command line to repair a licensing nightmare - NOT FOR PRODUCTION USE
    /// </summary>
    internal class CheckInPCLTool
    {
        #region Methods

        /// <summary>
        /// Main check in pcl main
        /// </summary>
        /// <param name="args">arguments - arg0 is IP, arg1 is the full path of the license file, arg2 the number of licenses to check in, arg3 the feature name</param>
        internal static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("ERROR - 4 arguments expected: ip, license file, # of licenses to check in, featureName");
                return;
            }

            ConfigurationHelper.InitializeNoConfigurationFile(typeof(MainPolicyRollout).Assembly);

            string ipAddress = args[0];
            string licenseFile = args[1];
            int numberLicenses = Convert.ToInt32(args[2]);
            string featureName = args[3];

            Console.WriteLine("checking in module: " + numberLicenses + " license(s) (" + featureName + ") -- ip: " + ipAddress + " license file: " + licenseFile);

            License license;

            if (!File.Exists(licenseFile + DataConstants.licenseFileExtension))
            {
                LocksmithLog.CommonLogger.Error(licenseFile + " ERROR -- license file does not exist.  Cannot process");
                return;
            }
            
            try
            {
                license = new License(licenseFile + DataConstants.licenseFileExtension);
            }
            catch (Exception e)
            {
                LocksmithLog.CommonLogger.Error("license file: " + licenseFile + " ERROR Loading: " + e.ToString());
                
                return;
            }

            LicenseWrapper lw = LicenseWrapper.Instance;

            // Check to see if the file exists.  This should only be checked for license servers
            lw.Init(ipAddress, license, false, false);

            if (!numberLicenses.Equals(0))
            {
                lw.CheckIn(numberLicenses);
            }

            LicenseData licenseData = lw.GetLicenseStatus();

            Console.WriteLine("done .. license data for: " + featureName);
            Console.WriteLine("Connection status ok? " + licenseData.connectionStatusOk);
            Console.WriteLine("total #: " + licenseData.numberLicensesTotal);
            Console.WriteLine("avail # of license: " + licenseData.numberLicensesAvailable);
            Console.WriteLine("assigned # of license: " + licenseData.numberLicensesAssigned);
            Console.WriteLine("license days left: " + licenseData.numberDaysUntilLicenseExpire);
        }
        #endregion Methods
    }
}
