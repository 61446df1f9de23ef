namespace LocksmithCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;

    using Common;

    using IXVEVO.Print.License.Contract;
    using IXVEVO.Print.License.Contract.Data;

    using log4net;

    /// <summary>
    /// LicenseWrapper class protects the Core code from IXVEVO License code
    /// </summary>
    public class LicenseWrapper
    {
        #region Fields

        /// <summary>
        /// featureNameDevices feature name for devices
        /// </summary>
        private string featureNameDevices = string.Empty;

        /// <summary>
        /// featureNameDemo feature name for demo
        /// </summary>
        private string featureNameDemo = string.Empty;

        /// <summary>
        /// CLIENT_PRODUCT_CODE product code
        /// </summary>
        private const string CLIENT_PRODUCT_CODE = "IPSC";

        /// <summary>
        /// SERVER_SECRET_CODE licensing server product code
        /// </summary>
        private const string SERVER_SECRET_CODE = "Licensing Service Manager";

        /// <summary>
        /// LICENSE_FILE_EXTENSION license file extension
        /// </summary>
        private const string LICENSE_FILE_EXTENSION = ".lic";

        /// <summary>
        /// URL_BASE URL base part
        /// </summary>
        private const string URL_BASE = "net.tcp://";

        /// <summary>
        /// URL_TAIL URL tail part
        /// </summary>
        private const string URL_TAIL = "/LicensingService";

        /// <summary>
        /// PRODUCT_REGISTRATION_KEY product registration key
        /// </summary>
        private const string PRODUCT_REGISTRATION_KEY = "<product-registration-key>";

        /// <summary>
        /// LICENSE_SESSION_EXPIRES_HOURS License session expiration time in hours
        /// </summary>
        private const int LICENSE_SESSION_EXPIRES_HOURS = 6;

        /// <summary>
        /// LICENSE_SERVER_NOT_INITIALIZED_EXCEPTION Not initialized License Server exception
        /// </summary>
        private readonly int LICENSE_SERVER_NOT_INITIALIZED_EXCEPTION = -130;

        /// <summary>
        /// errorLookup look up the detailed error information 
        /// </summary>
        private Dictionary<int, string> errorLookup = new Dictionary<int, string>
        {
            // @ Server Error
            { -100, "Licennse Server Error -100 - failure" },
            { -101, "Licennse Server Error -101 - null job handler" },
            { -102, "Licennse Server Error -102 - Invalid parameter" },
            { -103, "Licennse Server Error -103 - Null pointer" },
            { -104, "Licennse Server Error -104 - System error" },
            { -105, "Licennse Server Error -105 - Session already in use" },
            { -106, "Licennse Server Error -106 - No feature in use" },
            { -107, "Licennse Server Error -107 - Session is null" },
            { -108, "Licennse Server Error -108 - Server not available" },
            { -109, "Licennse Server Error -109 - Server not responding" },
            { -110, "Licennse Server Error -110 - (Some) Feature(s) not valid" },
            { -130, "Licennse Server Error -130 - Not initialized" }
        };

        /// <summary>
        /// serverIp server IP address
        /// </summary>
        private string serverIp = string.Empty;

        /// <summary>
        /// clientIp client IP address
        /// </summary>
        private string clientIp = string.Empty;

        /// <summary>
        /// versionDevices ? devices version
        /// </summary>
        private string versionDevices = string.Empty;

        /// <summary>
        /// versionDemo demo version
        /// </summary>
        private string versionDemo = string.Empty;

        /// <summary>
        /// serverSecurityToken return token from licensing SW
        /// </summary>
        private string serverSecurityToken = string.Empty;

        /// <summary>
        /// clientSecurityToken return from client
        /// </summary>
        private string clientSecurityToken = string.Empty;

        /// <summary>
        /// licenseSession license session
        /// </summary>
        private string licenseSession = string.Empty;

        /// <summary>
        /// lastTimeConnectedToLicenseServer last time connected to licensing SW
        /// </summary>
        private DateTime lastTimeConnectedToLicenseServer = DateTime.MaxValue;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseWrapper"/> class.
        /// Constructor
        /// </summary>
        private LicenseWrapper()
        {
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// IsLicenseCMPS Check to see if license is for CMPS - cannot interact with licensing server if currentFeature is null
        /// </summary>
        /// <param name="license">license</param>
        /// <returns>true if CMPS</returns>
        public bool IsLicenseCMPS(License license)
        {
            try
            {
                if (currentFeature != null)
                {
                    return currentFeature.FeatureName.Equals("IPSC_CMPS");
                }

                // get feature
                Heartbeat(license, true, false);

                // see if it is CMPS
                if (currentFeature.FeatureName.Equals("IPSC_CMPS"))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                LocksmithLog.ServiceLogger.Error("IsLicenseCMPS");
                return false;
            }
        }

        /// <summary>
        /// IsLicenseLimitedPolicy Check to see if license is for Limited Policy
        /// </summary>
        /// <param name="license">license</param>
        /// <returns>true if limited policy</returns>
        public bool IsLicenseLimitedPolicy(License license)
        {
            try
            {
                if (currentFeature != null)
                {
                    return currentFeature.FeatureName.Equals("IPSC_LIMITED_POLICY ");
                }

                // get feature
                Heartbeat(license, true, false);

                // see if it is limited policy
                if (currentFeature.FeatureName.Equals("IPSC_LIMITED_POLICY "))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                LocksmithLog.ServiceLogger.Error("IsLicenseLimitedPolicy");
                return false;
            }
        }

        #region publicMethods

        /// <summary>
        /// Gets Instance
        /// </summary>
        public static LicenseWrapper Instance
        {
            get
            {
                lock (licenseWrapperLock)
                {
                    try
                    {
                        if (LicenseWrapper.instance == null)
                        {
                            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Instance - *** first time LicenseWrapper call");
                            LicenseWrapper.instance = new LicenseWrapper();
                        }

                        return LicenseWrapper.instance;
                    }
                    catch (Exception e)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.Instance unexpected error: " + e.ToString());
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// ResetLicenseState Reset License state 
        /// </summary>
        private void ResetLicenseState()
        {
            this.numberDaysUntilLicenseExpire = 0;
            this.numberLicensesAssigned = 0;
            this.numberLicensesAvailable = 0;
            this.numberLicensesTotal = 0;
            this.serverSecurityToken = string.Empty;
            this.clientSecurityToken = string.Empty;
            this.licenseSession = string.Empty;
            this.connectionStatusOk = false;
        }

        /// <summary>
        /// DetermineURL get the URL 
        /// </summary>
        /// <param name="ipAddress"> ip address</param>
        /// <returns>URL</returns>
        private string DetermineURL(string ipAddress)
        {
            string url = URL_BASE
                + ipAddress + ":"
                + Convert.ToString(DataConstants.licenseConnectPortNumber)
                + URL_TAIL;

            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.DetermineURL : " + url);

            return url;
        }

        /// <summary>
        /// Init - init  license manager (MUST CALL THIS FIRST!!!)
        /// </summary>
        /// <param name="ipAddress">IP address of the licensing server</param>
        /// <param name="license">license</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <param name="firstTime">true if first time being called</param>
        public void Init(string ipAddress, License license, bool okToLogErrors, bool firstTime)
        {
            // record values
            this.serverIp = ipAddress;
            this.clientIp = ipAddress;

            // set flag to say Init() was called
            initWasCalled = true;

            // print current settings ...
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Init - limited feature: " + license.Features[0].Key + " version: " + license.Features[0].Value);
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Init - devices feature: " + license.Features[1].Key + " version: " + license.Features[1].Value);
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Init - demo feature: " + license.Features[2].Key + " version: " + license.Features[2].Value);

            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                try
                {
                    lsHostAddress = this.DetermineURL(ipAddress);

                    // open connection
                    this.Connect(okToLogErrors, firstTime);

                    // get feature from licensing server
                    if (this.DetermineFeatureSupportedAndSeatInfo(license, firstTime))
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Init - succeeded");
                    }
                    else
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Init - failed");
                    }
                }
                catch (Exception e)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.Init - unexpected ERROR: " + e.ToString());
                    this.ResetLicenseState();
                    throw;
                }
                finally
                {
                    // always close connection
                    this.Disconnect();
                }
            }
        }

        #endregion

        /// <summary>
        /// GetLicenseStatus get license status - data is retrived from a licensing server.  Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// 
        /// Refer to LicenseManagement.xlsx for a skeleton outline on what is expected to be displayed on the GUI
        /// </summary>
        /// <returns>license information retrived from a licensing server</returns>
        public LicenseData GetLicenseStatus()
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.GetLicenseStatus");

            if (!LicenseWrapper.initWasCalled)
            {
                LocksmithLog.ServiceLogger.Error("LicenseWrapper Instance ERROR - did not call Init() first");
                throw new LicensingWrapperException("LicenseWrapper Instance ERROR - did not call Init() first");
            }

            LicenseData licenseStatus = new LicenseData
            {
                currentFeatureName = currentFeature.FeatureName,
                serverSecurityToken = this.serverSecurityToken,
                clientSecurityToken = this.clientSecurityToken,
                licenseSession = this.licenseSession,
                connectionStatusOk = connectionStatusOk,
                lastTimeConnectedToLicenseServer = this.lastTimeConnectedToLicenseServer,
                numberLicensesAvailable = this.numberLicensesAvailable,
                numberLicensesAssigned = this.numberLicensesAssigned,
                numberLicensesTotal = this.numberLicensesTotal,
                numberDaysUntilLicenseExpire = this.numberDaysUntilLicenseExpire
            };

            return licenseStatus;
        }
        /// <summary>
        /// TestConnection test the connection 
        /// </summary>
        /// <returns>true if success , fail otherwise</returns>
        public bool TestConnection()
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.TestConnection");
            return PingTest();
        }

        /// <summary>
        /// Heartbeat - used to confirm connectivity to the license server
        /// </summary>
        /// <param name="license">license</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <param name="firstTime">true if first time being called</param>
        public void Heartbeat(License license, bool okToLogErrors, bool firstTime)
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.AddLicense: ok to LogErrors: " + okToLogErrors.ToString());

            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                try
                {
                    LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Heartbeat  calling DetermineFeatureSupportedAndSeatInfo ");

                    // open connection
                    this.Connect(okToLogErrors, firstTime);

                    // get seat info,  redetermined seat info every Heartbeat  ...
                    // may be in a state with no licenses
                    if (this.DetermineFeatureSupportedAndSeatInfo(license, okToLogErrors))
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Heartbeat - succeeded");
                    }
                    else
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Heartbeat - failed");
                    }
                }
                catch (Exception e)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.Heartbeat - (skipping) unexpected ERROR: " + e.ToString());
                    this.ResetLicenseState();
                    throw;
                }
                finally
                {
                    // always close connection
                    this.Disconnect();
                }
            }
        }

        /// <summary>
        /// CheckOut - check out 'required' number of licenses (records n number of licenses as assigned)
        /// </summary>
        /// <param name="required">total # required</param>
        /// <param name="numSeatsMissing">out variable - total # of seats requested - NEEDS TO NOT CALL THE LICENSE SERVER!!!
        /// if numSeatsMissing comes back non zero, then AutoPolicyCreator should stop writing policies immediately 
        /// and send the list of printers that do not have storm licenses to policy authority
        /// </param>
        /// <returns>true if success, false otherwise</returns>
        public bool CheckOut(int required, out int numSeatsMissing)
        {
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.CheckOut for feature: " + currentFeature.FeatureName + " total # required: " + required);

                if (!LicenseWrapper.initWasCalled)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper Instance ERROR - did not call Init() first");
                    throw new LicensingWrapperException("LicenseWrapper Instance ERROR - did not call Init() first");
                }

                if (required > numberLicensesTotal)
                {
                    this.numberLicensesAvailable = 0;
                    numSeatsMissing = required - numberLicensesTotal;
                    this.numberLicensesAssigned = numberLicensesTotal;
                }
                else
                {
                    this.numberLicensesAvailable = numberLicensesTotal - required;
                    numSeatsMissing = 0;
                    this.numberLicensesAssigned = required;
                }

                if (numSeatsMissing > 0)
                {
                    LocksmithLog.ServiceLogger.Debug("LicenseWrapper.CheckOut numSeatsMissing: " + numSeatsMissing);
                }

                return true;
            }
        }

        /// <summary>
        /// CheckIn - check in # of licenses (releases assigned licenses)
        /// </summary>
        /// <param name="numLicenses">number of licenses to check in</param>
        /// <returns>true if success, false otherwise</returns>
        public bool CheckIn(int numLicenses)
        {
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.CheckIn for feature: " + currentFeature.FeatureName + "  #: " + numLicenses);

                if (!LicenseWrapper.initWasCalled)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper Instance ERROR - did not call Init() first");
                    throw new LicensingWrapperException("LicenseWrapper Instance ERROR - did not call Init() first");
                }

                if (numberLicensesAssigned > numLicenses)
                {
                    this.numberLicensesAssigned -= numLicenses;
                    this.numberLicensesAvailable = numberLicensesTotal - numberLicensesAssigned;
                }
                else
                {
                    this.numberLicensesAssigned = 0;
                    this.numberLicensesAvailable = numberLicensesTotal;
                }

                return true;
            }
        }

        /// <summary>
        /// AddLicense - Used for TESTING ONLY (do not use in shippable code!!!)
        /// </summary>
        /// <param name="licensefile">license file as an array of bytes</param>
        /// <param name="licenseFileName">licensefile name</param>
        /// <param name="license">license</param>
        /// <returns>true if success, false otherwise</returns>
        public bool AddLicense(byte[] licensefile, string licenseFileName, License license)
        {
            bool ret = false;

            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.AddLicense ");

                try
                {
                    // open connection
                    this.Connect(true, true);

                    // try adding it
                    ret = this.AddLicensePrivate(licensefile, licenseFileName);

                    // if we were able to add a license, update our structures
                    if (ret)
                    {
                        // get feature from licensing server
                        this.DetermineFeatureSupportedAndSeatInfo(license, true);
                    }
                }
                catch (Exception e)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.AddLicense - unexpected ERROR: " + e.ToString());
                    this.ResetLicenseState();
                    throw;
                }
                finally
                {
                    // always close connection
                    Disconnect();
                }
            }

            return ret;
        }

        /// <summary>
        /// SetupWCFConnection setup WCF connection
        /// </summary>
        private void SetupWCFConnection()
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.SetupWCFConnection");

            // ... set your net tcp binding
            NetTcpBinding netNpBinding = new NetTcpBinding()
            {
                Security = new NetTcpSecurity
                {
                    Mode = SecurityMode.Message,
                    Message = new MessageSecurityOverTcp
                    {
                        ClientCredentialType = MessageCredentialType.Windows
                    }
                }
            };

            // create channel factory
            factory = new ChannelFactory<ILSVending>(netNpBinding, LicenseWrapper.lsHostAddress);
        }

        /// <summary>
        /// InitPrivate - init the license
        /// </summary>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        private void InitPrivate(bool okToLogErrors)
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.InitPrivate - ok to LogErrors: " + okToLogErrors.ToString());

            // avoid one thread reseting another thread 
            lock (licenseWrapperLock)
            {
                // set feature info
                currentFeature = new Feature()
                {
                    FeatureName = featureNameDevices,
                    Version = versionDevices,
                    NumberOfLicenseHolding = 0,
                    NumberOfLicenseTransact = 0
                };

                // init session
                this.InitSession(okToLogErrors);

                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.InitPrivate succeeded ");
            }
        }

        /// <summary>
        /// Connect - creates a seesion
        /// </summary>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <param name="firstTime">true if first time</param>
        private void Connect(bool okToLogErrors, bool firstTime)
        {
            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                try
                {
                    // setup WCF connection
                    this.SetupWCFConnection();

                    // only log the ping test and basic connection test  the first time we connect
                    if (firstTime)
                    {
                        LocksmithLog.ServiceLogger.Info(
                            "LicenseWrapper.Connect using IPs : " + clientIp + " : " + serverIp + " device features: " + featureNameDevices + " : " + featureNameDemo
                            + " devices version: " + versionDevices + " : " + versionDemo
                            + " host addr: " + lsHostAddress + " ok to LogErrors: " + okToLogErrors.ToString());
                        LocksmithLog.ServiceLogger.Info("LicenseWrapper.Connect ping test: " + PingTest().ToString());
                    }

                    // init. license
                    this.InitPrivate(okToLogErrors);

                    // record the connection time
                    lastTimeConnectedToLicenseServer = DateTime.Now;

                    if (firstTime)
                    {
                        LocksmithLog.ServiceLogger.Info("LicenseWrapper.Connect succeeded");
                    }
                }
                catch (Exception e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.Connect - unexpected ERROR: " + e.ToString());
                    }

                    this.ResetLicenseState();

                    throw;
                }
            }
        }

        /// <summary>
        /// Disconnect - closes the session
        /// </summary>
        private void Disconnect()
        {
            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Disconnect");

                try
                {
                    if (!sessionCode.Equals(string.Empty))
                    {
                        // create chanle if needed
                        this.CreateChannelIfNeeded();

                        using (new OperationContextScope((IContextChannel)LicenseWrapper.objectLicense))
                        {
                            int ret = LicenseWrapper.objectLicense.CloseSession(LicenseWrapper.sessionCode);

                            if (ret == 0)
                            {
                                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Disconnect - CloseSession succeeded");
                            }
                            else
                            {
                                LocksmithLog.ServiceLogger.Error("LicenseWrapper.Disconnect Error: " + ret.ToString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.Disconnect - unexpected ERROR: " + e.ToString());
                }
                finally
                {
                    // close factory
                    if (factory != null)
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Disconnect - closing the factory");
                        LicenseWrapper.factory.Close();
                        LicenseWrapper.factory = null;
                    }

                    // re set these
                    LicenseWrapper.objectLicense = null;
                    LicenseWrapper.sessionCode = string.Empty;
                    LicenseWrapper.clientSecretCode = LicenseWrapper.CLIENT_PRODUCT_CODE;
                    LicenseWrapper.serverSecretCode = LicenseWrapper.SERVER_SECRET_CODE;

                    LocksmithLog.ServiceLogger.Debug("LicenseWrapper.Disconnect - done ");
                }
            }
        }

        /// <summary>
        /// CreateChannelIfNeeded create a channel if needed
        /// </summary>
        private void CreateChannelIfNeeded()
        {
            // create a channel object
            LicenseWrapper.objectLicense = LicenseWrapper.factory.CreateChannel();
        }

        /// <summary>
        /// AddLicensePrivate allows the testing of an expired license by loading it with AddLicensePrivate - from old core code in PolicyDistrubution ..
        /// </summary>
        /// <param name="licenseFile"> the license file</param>
        /// <param name="licenseFileName"> the license file name</param>
        /// <returns>true if succeeded, false otherwise</returns>
        private bool AddLicensePrivate(byte[] licenseFile, string licenseFileName)
        {
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.AddLicensePrivate");

                string strLicDatafile = Encoding.Default.GetString(licenseFile);

                try
                {
                    // create channel if needed
                    this.CreateChannelIfNeeded();

                    LicenseWrapper.objectLicense.AddLicense(strLicDatafile);

                    LocksmithLog.ServiceLogger.Debug("LicenseWrapper.AddLicensePrivate successed");

                    return true;
                }
                catch (Exception e)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.AddLicense Unexpected exception: " + e.Message);
                    this.ResetLicenseState();
                    return false;
                }
            }
        }

        /// <summary>
        /// InitSession  new license - per IXVEVO engineer
        /// </summary>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        private void InitSession(bool okToLogErrors)
        {
            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.InitSession - create new session - ok to LogErrors: " + okToLogErrors.ToString());

            string secretClientNew = LicensingSecurityProvider.Encrypt(this.ClientToken(), LicenseWrapper.CLIENT_PRODUCT_CODE, LicenseWrapper.PRODUCT_REGISTRATION_KEY, LicenseWrapper.clientSecretCode);

            // avoid one thread reseting another thread 
            lock (licenseWrapperLock)
            {
                try
                {
                    // create channle if needed
                    this.CreateChannelIfNeeded();

                    using (new OperationContextScope((IContextChannel)LicenseWrapper.objectLicense))
                    {
                        // append token, etc ....
                        Helper.AppendSecurityToken(secretClientNew);
                        Helper.AppendProductCodeHash();
                        Helper.AppendClientHostNameHash();

                        string newSessionCode;

                        // init session
                        int ret = LicenseWrapper.objectLicense.InitSession(out newSessionCode);

                        // status does not fully let you know if we can talk to licensing server and is only valid if you're able to talk to the license server
                        if (this.ValidateApplicationIdentityAndGetDetailErrorMsg(ret, "Connected successfully to the Licensing Server", okToLogErrors))
                        {
                            sessionCode = newSessionCode;
                            clientSecretCode = secretClientNew;
                            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.InitSession succeeded using new session: " + sessionCode.ToString());
                        }
                        else
                        {
                            if (okToLogErrors)
                            {
                                LocksmithLog.ServiceLogger.Error("LicenseWrapper.InitSession Error: " + ret.ToString());
                            }

                            this.ResetLicenseState();

                            throw new LicensingException("InitSession error: " + ret.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.InitSession unexpected Error: " + e.ToString());
                    }

                    this.ResetLicenseState();

                    throw;
                }
            }
        }

        /// <summary>
        /// ClientToken - client security token
        /// </summary>
        /// <returns>client security token</returns>
        private string ClientToken()
        {
            return string.Format("!@#+{0}+{1}+{2}+#$%", LicenseWrapper.CLIENT_PRODUCT_CODE, LicenseWrapper.PRODUCT_REGISTRATION_KEY, DateTime.Now.Millisecond);
        }

        /// <summary>
        /// PingTest - ping the license server
        /// </summary>
        /// <returns>true if success, false otherwise</returns>
        private bool PingTest()
        {
            try
            {
                // create chanle if needed
                this.CreateChannelIfNeeded();

                // ping server !!! 
                int ret = LicenseWrapper.objectLicense.LSPing();

                return ret == 0;
            }
            catch (Exception)
            {
                this.ResetLicenseState();

                return false;
            }
        }

        /// <summary>
        /// DetermineFeatureSupportedAndSeatInfo - find the feature we are supporting and get seat info
        /// </summary>
        /// <param name="license">license</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <returns>true if found feature/seat info else false</returns>
        private bool DetermineFeatureSupportedAndSeatInfo(License license, bool okToLogErrors)
        {
            // avoid one thread reseting another thread  
            lock (licenseWrapperLock)
            {
                try
                {
                    // Determines whether the license server is up or not 
                    this.connectionStatusOk = this.PingTest();
                    currentFeature = new Feature();

                    LocksmithLog.ServiceLogger.Info("About to call the method GetSeatInfoForFeature");

                    if(license == null)
                    {
                        LocksmithLog.ServiceLogger.Info("License is null");
                    }

                    if (currentFeature == null)
                    {
                        LocksmithLog.ServiceLogger.Info(" currentFeature is null");
                    }

                    LocksmithLog.ServiceLogger.Info("License feature count = " + license.Features.Count);

                    if (!this.GetSeatInfoForFeature(license, okToLogErrors, out currentFeature))
                    {
                        this.SetSetInfoToDefaults();
                        return false;
                    }

                    return this.GetExpiredInformation(okToLogErrors);
                }
                catch (LicenseServerNotRespondingException)
                {
                    this.ResetLicenseState();
                    throw;
                }
                catch (Exception e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.DetermineFeatureSupportedAndSeatInfo unexpected error: " + e.ToString());
                    }

                    this.ResetLicenseState();

                    throw;
                }
            }
        }

        /// <summary>
        /// SetSetInfoToDefaults set seat info to defaults 
        /// </summary>
        private void SetSetInfoToDefaults()
        {
            LocksmithLog.ServiceLogger.Info("SetSetInfoToDefaults called");
            this.numberLicensesTotal = 0;
            this.numberLicensesAssigned = 0;
            this.numberLicensesAvailable = 0;
            this.connectionStatusOk = this.PingTest();

            if (this.connectionStatusOk)
            {
                this.lastTimeConnectedToLicenseServer = DateTime.Now;
            }

            this.numberDaysUntilLicenseExpire = 0;
        }

        /// <summary>
        /// GetSeatInfoForFeature get seat info for feature
        /// </summary>
        /// <param name="license">licence</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <param name="currentFeature">current licensed fetaure</param>
        /// <returns>true if success, false otherwise</returns>
        private bool GetSeatInfoForFeature(License license, bool okToLogErrors, out Feature currentFeature)
        {
            currentFeature = new Feature();

            currentFeature.FeatureName = license.Features.Where(t => t.Key == "IPSC_DEMO").ToList().First().Key;
            currentFeature.Version = license.Features.Where(t => t.Key == "IPSC_DEMO").ToList().First().Value;

            lock (licenseWrapperLock)
            {
                try
                {
                    // create chanle if needed
                    this.CreateChannelIfNeeded();

                    Feature theirFeature = new Feature();

                    foreach (KeyValuePair<string, string> feat in license.Features)
                    {
                        if (okToLogErrors)
                        {
                            LocksmithLog.ServiceLogger.Info("LicenseWrapper.GetSeatInfoForFeature Getting License counts for feature: " + feat.Key + " session: " + LicenseWrapper.sessionCode);
                        }
                        else
                        {
                            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.GetSeatInfoForFeature Getting License counts for feature: " + feat.Key + " session: " + LicenseWrapper.sessionCode);
                        }

                        theirFeature.FeatureName = feat.Key;
                        theirFeature.Version = feat.Value;
                        theirFeature.TotalSeatsAvailable = 0;
                        theirFeature.TotalSeatsinUse = 0;

                        int an_Available;

                        int an_Inuse;

                        int ret = LicenseWrapper.objectLicense.GetSeatsInfoForFeature(out an_Available, out an_Inuse, LicenseWrapper.sessionCode, theirFeature);

                        if (this.ValidateResponseAndGetDetailErrorMsg(ret, "Get seats information for feature: " + feat.Key, okToLogErrors))
                        {
                            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.GetSeatInfoForFeature returned for feature: " + feat.Key + "  total seats: " + an_Available + " inUse: " + an_Inuse);

                            this.numberLicensesTotal = an_Available;
                            this.numberLicensesAssigned = an_Inuse;

                            if ((this.numberLicensesTotal > 0) && (this.numberLicensesTotal > this.numberLicensesAssigned))
                            {
                                this.numberLicensesAvailable = this.numberLicensesTotal - this.numberLicensesAssigned;
                            }
                            else
                            {
                                this.numberLicensesAvailable = 0;
                            }

                            LocksmithLog.ServiceLogger.Debug("LicenseWrapper.GetSeatInfoForFeature succeeded for feature: " + feat.Key + " total seats: " + this.numberLicensesTotal + " available: " + this.numberLicensesAvailable + " seatsInUse: " + this.numberLicensesAssigned);

                            if (this.numberLicensesTotal > 0)
                            {
                                currentFeature.FeatureName = feat.Key;
                                currentFeature.Version = feat.Value;
                                return true;
                            }
                        }
                        else
                        {
                            if (okToLogErrors)
                            {
                                LocksmithLog.ServiceLogger.Warn("LicenseWrapper.GetSeatInfoForFeature ValidateResponse for feature: " + feat.Key + " Error: " + ret.ToString());
                            }
                        }
                    }
                }
                catch (LicenseServerNotRespondingException e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.GetSeatInfoForFeature LicenseServerNotRespondingException error: " + e.Message);
                    }

                    this.ResetLicenseState();

                    throw;
                }
                catch (Exception e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.GetSeatInfoForFeature unexpected error: " + e.Message);
                    }

                    this.ResetLicenseState();

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// ValidateApplicationIdentityAndGetDetailErrorMsg validate the return and get detailed error message - can throw a "can't talk to licensing server" exception or return false if the identity is wrong
        /// </summary>
        /// <param name="ret">the return code</param>
        /// <param name="msg">message</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <returns>true if valid response false otherwise</returns>
        private bool ValidateApplicationIdentityAndGetDetailErrorMsg(int ret, string msg, bool okToLogErrors)
        {
            if (ret == this.LICENSE_SERVER_NOT_INITIALIZED_EXCEPTION)
            {
                LocksmithLog.ServiceLogger.Error("LicenseWrapper.ValidateApplicationIdentity - ERROR code: " + ret + "  License server not responding");

                this.ResetLicenseState();

                throw new LicenseServerNotRespondingException(msg);
            }
            else
            {
                if (IsValidApplicationIdentity())
                {
                    if (ret == 0)
                    {
                        LocksmithLog.ServiceLogger.Debug("LicenseWrapper.ValidateApplicationIdentity - success: " + msg);
                        return true;
                    }
                    else
                    {
                        if (okToLogErrors)
                        {
                            LocksmithLog.ServiceLogger.Error("LicenseWrapper.ValidateApplicationIdentity - ERROR code: " + ret);
                        }
                    }
                }
                else
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.ValidateApplicationIdentity ERROR - Valid Application Identity code: " + ret + "  : " + msg);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ValidateResponseAndGetDetailErrorMsg validate the return  and get detailed error message - can throw a "can't talk to licensing server" exception 
        /// </summary>
        /// <param name="ret">the return code</param>
        /// <param name="msg">message</param>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <returns>true if valid response false otherwise</returns>
        private bool ValidateResponseAndGetDetailErrorMsg(int ret, string msg, bool okToLogErrors)
        {
            if (ret == this.LICENSE_SERVER_NOT_INITIALIZED_EXCEPTION)
            {
                if (okToLogErrors)
                {
                    LocksmithLog.ServiceLogger.Error("LicenseWrapper.ValidateResponseAndGetDetailErrorMsg - ERROR code: " + ret + "  License server not responding");
                }

                this.ResetLicenseState();

                throw new LicenseServerNotRespondingException(msg);
            }
            else
            {
                if (ret == 0)
                {
                    LocksmithLog.ServiceLogger.Debug("LicenseWrapper.ValidateResponseAndGetDetailErrorMsg - success: " + msg);
                    return true;
                }
                else
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.ValidateResponseAndGetDetailErrorMsg - ERROR code: " + ret);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// GetExpiredInformation get the number of days until license expires
        /// </summary>
        /// <param name="okToLogErrors">true if ok to log errors, false will skip logging errors</param>
        /// <returns>true if success, false if failee</returns>
        private bool GetExpiredInformation(bool okToLogErrors)
        {
            lock (licenseWrapperLock)
            {
                LocksmithLog.ServiceLogger.Debug("LicenseWrapper.GetExpiredInformation for feature: " + currentFeature.FeatureName);

                try
                {
                    Feature[] theirFeature = { currentFeature };

                    string[] clientsessions = { sessionCode };

                    // create chanle if needed
                    this.CreateChannelIfNeeded();

                    int[] an_ExpiryInDays;

                    int ret = LicenseWrapper.objectLicense.GetExpiryForFeaturesInNDays(out an_ExpiryInDays, ref theirFeature, LicenseWrapper.sessionCode, Int32.MaxValue);

                    if (this.ValidateResponseAndGetDetailErrorMsg(ret, "GetExpiredInformation for feature: " + currentFeature.FeatureName, okToLogErrors))
                    {
                        for (int i = 0; i < theirFeature.Length; i++)
                        {
                            if (theirFeature[i] != null && theirFeature[i].FeatureName.Equals(currentFeature.FeatureName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                LocksmithLog.ServiceLogger.Debug("Feature '" + theirFeature[i].FeatureName + "' will expire in : " + an_ExpiryInDays[i] + " days.");
                                this.numberDaysUntilLicenseExpire = an_ExpiryInDays[i];
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (okToLogErrors)
                        {
                            LocksmithLog.ServiceLogger.Error("LicenseWrapper.GetExpiredInformation for feature: " + currentFeature.FeatureName + " Error: " + ret.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    if (okToLogErrors)
                    {
                        LocksmithLog.ServiceLogger.Error("LicenseWrapper.GetExpiredInformation Unexpected error: " + e.Message);
                    }

                    this.ResetLicenseState();

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// IsValidApplicationIdentity verify the license server is propperly responding to AutoPolicyCreator
        /// </summary>
        /// <returns>true if success, false if failure</returns>
        private bool IsValidApplicationIdentity()
        {
            return Helper.IsValidApplicationIdentity(
                this.serverIp,
                ref LicenseWrapper.serverSecretCode,
                "Service Product Code");
        }
        #endregion Methods

        #region Fields

        /// <summary>
        /// licenseWrapperLock license wrapper lock object
        /// </summary>
        private static object licenseWrapperLock = new object();

        /// <summary>
        /// lsHostAddress license server host address
        /// </summary>
        private static string lsHostAddress = string.Empty;

        /// <summary>
        /// sessionCode current session code
        /// </summary>
        private static string sessionCode = string.Empty;

        /// <summary>
        /// clientSecretCode client secret code 
        /// </summary>
        private static string clientSecretCode = LicenseWrapper.CLIENT_PRODUCT_CODE;

        /// <summary>
        /// serverSecretCode server secret code 
        /// </summary>
        private static string serverSecretCode = LicenseWrapper.SERVER_SECRET_CODE;

        /// <summary>
        /// current feature requested (at this time, there is only one depending on license type)
        /// </summary>
        private static Feature currentFeature = new Feature();

        /// <summary>
        /// flag set to true if init was called (otherwise it's not safe to call LicenseWrapper.Instance)
        /// </summary>
        private static bool initWasCalled = false;

        /// <summary>
        /// licensing server factory (WCF)
        /// </summary>
        private static ChannelFactory<ILSVending> factory;

        /// <summary>
        /// LicenseWrapper instance
        /// </summary>
        private static LicenseWrapper instance;

        /// <summary>
        /// object license
        /// </summary>
        private static ILSVending objectLicense;

        /// <summary>
        /// number days until license expires - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        private int numberDaysUntilLicenseExpire;

        /// <summary>
        /// number of licenses assigned - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        private int numberLicensesAssigned;

        /// <summary>
        /// number of licenses available  - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        private int numberLicensesAvailable;

        /// <summary>
        /// number of licenses total - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        private int numberLicensesTotal;

        /// <summary>
        /// status of the connection to the license server
        /// </summary>
        private bool connectionStatusOk;
        #endregion Fields
    }
}
