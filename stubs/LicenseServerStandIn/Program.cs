// STAND-IN for the licence server (the vending service behind the ILSVending contract), which is
// outside code that can't be had here. It always refuses: LSPing answers 0 (it is up), every other
// operation answers -110 ("(Some) Feature(s) not valid") and hands out no session, seats, features
// or licence; AddFeature faults. Nothing makes it grant anything.
namespace LicenseServerStandIn
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    using Common;

    using IXVEVO.Print.License.Contract.Data;

    /// <summary>
    /// RefusingLicenseServer - a licence server that refuses every request
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RefusingLicenseServer : ILSVending
    {
        #region Fields

        /// <summary>
        /// Address the address LicenseWrapper.DetermineURL builds for 127.0.0.1
        /// </summary>
        public static readonly string Address = "net.tcp://127.0.0.1:" + DataConstants.licenseConnectPortNumber + "/LicensingService";

        /// <summary>
        /// REFUSED the answer to every request: (Some) Feature(s) not valid
        /// </summary>
        private const int REFUSED = -110;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Main - serve until the process is stopped
        /// </summary>
        public static void Main()
        {
            using (Open())
            {
                Console.WriteLine("Licence server stand-in (refuses every request) listening at " + Address + " - Ctrl+C stops it");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Open - host the stand-in at its address, with no transport or message security
        /// </summary>
        /// <returns>the open host</returns>
        public static ServiceHost Open()
        {
            ServiceHost host = new ServiceHost(new RefusingLicenseServer());
            host.AddServiceEndpoint(typeof(ILSVending), new NetTcpBinding(SecurityMode.None), Address);
            host.Open();
            return host;
        }

        public int LSPing()
        {
            return 0;
        }

        public int InitSession(out string lsSession)
        {
            lsSession = null;
            return REFUSED;
        }

        public int ResetSession(out string lsSession)
        {
            lsSession = null;
            return REFUSED;
        }

        public int CheckoutFeature(string lsSession, Feature feature)
        {
            return REFUSED;
        }

        public int CheckinFeature(string lsSession, Feature feature)
        {
            return REFUSED;
        }

        public int AreFeaturesValid(out bool[] valid, ref Feature[] featureNames, string sessionCode)
        {
            valid = null;
            featureNames = null;
            return REFUSED;
        }

        public int CloseSession(string lsSession)
        {
            return REFUSED;
        }

        public int GetExpiryForFeaturesInNDays(out int[] daysToExpire, ref Feature[] features, string sessionCode, int numberOfDays)
        {
            daysToExpire = null;
            features = null;
            return REFUSED;
        }

        public int GetSeatsInfoForFeature(out int totalSeats, out int seatsInUse, string lsSession, Feature feature)
        {
            totalSeats = 0;
            seatsInUse = 0;
            return REFUSED;
        }

        public int GetNoticeStringForFeature(out string noticeString, string featureName, string featureVersion)
        {
            noticeString = null;
            return REFUSED;
        }

        public int GetSeatsInfoForFeatures(out int[] totalSeats, out int[] seatsInUse, string lsSession, Feature[] feature)
        {
            totalSeats = null;
            seatsInUse = null;
            return REFUSED;
        }

        public int GetFeatureDetails(string lsSession, ref Feature[] features)
        {
            features = null;
            return REFUSED;
        }

        public int GetContractVersion(out string version)
        {
            version = null;
            return REFUSED;
        }

        public int GetCompositeHostId(out string[] compositeHostIds)
        {
            compositeHostIds = null;
            return REFUSED;
        }

        public int GetAllFeaturesInUse(out string[] lsSessions, out Feature[] features, out string[] users)
        {
            lsSessions = null;
            features = null;
            users = null;
            return REFUSED;
        }

        public int RevokeFeature(string lsSession, Feature[] features)
        {
            return REFUSED;
        }

        public int AddLicense(string licenseFileText)
        {
            return REFUSED;
        }

        public AddFeatureResponse AddFeature(LicenseFileData request)
        {
            throw new FaultException("licence refused");
        }
        #endregion Methods
    }
}
