namespace LocksmithCore
{
    using System;

    using Common;
    using IXVEVO.Print.Utils.Configuration;

    /// <summary>
    /// CheckPcl - prints out the license status
    /// </summary>
    public class LicenseStatusCheckPCLTool
    {
        #region Methods

        /// <summary>
        /// Main check pcl main
        /// </summary>
        /// <param name="args">two arguments - arg0 is the IP, arg1 is the license file</param>
        internal static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("ERROR - 2 arguments expected: ip, license file");
                return;
            }

            ConfigurationHelper.InitializeNoConfigurationFile(typeof(MainPolicyRollout).Assembly);
            string ipAddress = args[0];
            string licenseFile = args[1];

            LocksmithLog.CommonLogger.Info("Checking status of : " + licenseFile + " -- ip: " + ipAddress);

            License license = new License(licenseFile + DataConstants.licenseFileExtension);

            LicenseWrapper lw = LicenseWrapper.Instance;

            // Check to see if the file exists.  This should only be checked for license servers
            lw.Init(ipAddress, license, false, false);

            LicenseData licenseData = lw.GetLicenseStatus();

            Console.WriteLine("Connection status ok? " + licenseData.connectionStatusOk);
            Console.WriteLine("Assigned # of license: " + licenseData.numberLicensesAssigned);
            Console.WriteLine("available # of license: " + licenseData.numberLicensesAvailable);
            Console.WriteLine("total # of license: " + licenseData.numberLicensesTotal);
            Console.WriteLine("license days left: " + licenseData.numberDaysUntilLicenseExpire);
        }
        #endregion Methods
    }
}
