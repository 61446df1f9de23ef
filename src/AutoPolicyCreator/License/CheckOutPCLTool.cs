namespace LocksmithCore
{
    using System;
    using System.IO;

    using Common;
    using IXVEVO.Print.Utils.Configuration;

    /// <summary>
    /// CheckOutPCL - used to check out the given number of licenses
    /// </summary>
    internal class CheckOutPCLTool
    {
        #region Methods

        /// <summary>
        /// Main check out pc load
        /// </summary>
        /// <param name="args">three arguments, arg0 is the IP, arg1 is the fully qualified location of the policy file and arg2 is the # of checked out licenses</param>
        internal static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("ERROR - 3 arguments expected: ip, license file, # of licenses to check out");
                return;
            }

            ConfigurationHelper.InitializeNoConfigurationFile(typeof(MainPolicyRollout).Assembly);

            string ipAddress = args[0];
            string licenseFile = args[1];
            int numberLicenses = Convert.ToInt32(args[2]);

            // Check to see if the file exists.  This should only be checked for license servers
            Console.WriteLine("About to check out # of licenses: " + numberLicenses);
            Console.WriteLine("ip: " + ipAddress);
            Console.WriteLine("license path: " + licenseFile);

            License license;

            if (!File.Exists(licenseFile + DataConstants.licenseFileExtension))
            {
                LocksmithLog.CommonLogger.Error(licenseFile + " ERROR -- license file does not exist.  Cannot process");
                return;
            }

            Console.WriteLine("About to read in license file");
            
            try
            {
                license = new License(licenseFile + DataConstants.licenseFileExtension);
            }
            catch (Exception e)
            {
                LocksmithLog.CommonLogger.Error("license file: " + licenseFile + " ERROR Loading: " + e.ToString());
                
                return;
            }

            Console.WriteLine("About to contact " + ipAddress);

            LicenseWrapper lw = LicenseWrapper.Instance;

            lw.Init(ipAddress, license, false, false);

            int numSeatsMissing;

            if (!numberLicenses.Equals(0))
            {
                lw.CheckOut(numberLicenses, out numSeatsMissing);
            }
            else
            {
                Console.WriteLine("0 licenses requested -- clearing out the session");
            }

            LicenseData licenseData = lw.GetLicenseStatus();

            Console.WriteLine("done .. license data for: " + licenseData.currentFeatureName);
            Console.WriteLine("Connection status ok? " + licenseData.connectionStatusOk);
            Console.WriteLine("total #: " + licenseData.numberLicensesTotal);
            Console.WriteLine("avail # of license: " + licenseData.numberLicensesAvailable);
            Console.WriteLine("assigned # of license: " + licenseData.numberLicensesAssigned);
            Console.WriteLine("license days left: " + licenseData.numberDaysUntilLicenseExpire);
        }
        #endregion Methods
    }
}
