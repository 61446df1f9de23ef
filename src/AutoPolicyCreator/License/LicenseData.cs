namespace LocksmithCore
{
    using System;

    /// <summary>
    /// License Data class
    /// </summary>
    public class LicenseData
    {
        #region Fields

        /// <summary>
        /// lastTimeConnectedToLicenseServer last time connected to licensing SW
        /// </summary>
        public DateTime lastTimeConnectedToLicenseServer = DateTime.MaxValue;

        /// <summary>
        /// current feature name
        /// </summary>
        public string currentFeatureName = string.Empty;

        /// <summary>
        /// serverSecurityToken server security token
        /// </summary>
        public string serverSecurityToken = string.Empty;

        /// <summary>
        /// clientSecurityToken client security token
        /// </summary>
        public string clientSecurityToken = string.Empty;

        /// <summary>
        /// licenseSession license session
        /// </summary>
        public string licenseSession = string.Empty;

        /// <summary>
        /// numberLicensesTotal number of licenses total - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        public int numberLicensesTotal;

        /// <summary>
        /// numberLicensesAssigned number of licenses assigned - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        public int numberLicensesAssigned;

        /// <summary>
        /// numberLicensesAvailable number of licenses available - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        public int numberLicensesAvailable;

        /// <summary>
        /// numberDaysUntilLicenseExpire number of days until the license expires - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        public int numberDaysUntilLicenseExpire;

        /// <summary>
        /// connectionStatusOk true if connection is ok - data is retrived from a licensing server. Every time a user clicks
        /// on the submit button, AutoPolicyCreator is connected the licensing server (this is information obtained at this time)
        /// </summary>
        public bool connectionStatusOk;
        #endregion Fields
    }
}
