namespace LocksmithCore
{
    using System;
    using System.Diagnostics;

    using Common;

    using IXVEVO.Print.Utils.Configuration;

    /// <summary>
    /// LicenseStatusCheckTool - prints out the license status
    /// </summary>
    public class LicenseStatusCheckTool
    {
        #region Methods

        /// <summary>
        /// Main check 
        /// </summary>
        /// <param name="args">two arguments - arg0 is the IP, arg1 is the license file</param>
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("ERROR - 2 arguments expected: ip, license file");
                Debugger.Launch();
                return;
            }

            ConfigurationHelper.InitializeNoConfigurationFile(typeof(MainPolicyRollout).Assembly);
            string ipAddress = args[0];
            string licenseFile = args[1];

            LocksmithLog.CommonLogger.Info("Checking status of : " + licenseFile + " -- ip: " + ipAddress);

            License license = new License(licenseFile + ".lic");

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
