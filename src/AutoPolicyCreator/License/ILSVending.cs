namespace LocksmithCore
{
    using System.ServiceModel;

    using IXVEVO.Print.License.Contract;
    using IXVEVO.Print.License.Contract.Data;

    /// <summary>
    /// ILSVending interface
    /// </summary>
    [ServiceContract(
        CallbackContract = typeof(ILSClientCallback),
        Namespace = "http://IXVEVO.Print.License.Contract.ILSVending")]
    public interface ILSVending
    {
        #region Public Methods

        /// <summary>
        /// GetLicenseType method to get license type present in license server.  This will return one of the sdl, fl 
        /// or cl based on the license type.
        /// </summary>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetLicenseType();

        /// <summary>
        /// AddLicense Method to add license file to license database
        /// </summary>
        /// <param name="fileContent">file content</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int AddLicense(string fileContent);

        /// <summary>
        /// GetValidFeatures Method to checks given set of active licenses are valid for which all features.
        /// </summary>
        /// <param name="asessionIdentifier">session Identifier created while establishing sessions</param>
        /// <param name="infeatureList">infeatureList</param>
        /// <param name="an_validfeatureList">an_validfeatureList</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetValidFeatures(string asessionIdentifier, Feature[] infeatureList, out Feature[] an_validfeatureList);

        /// <summary>
        /// GetLicenseList Method to get list of licenses which are added to licen server
        /// </summary>
        /// <param name="asessionIdentifier">session Identifier created while establishing session</param>
        /// <param name="outlicenseList">outlicenseList</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetLicenseList(string asessionIdentifier, out string[] outlicenseList);

        /// <summary>
        /// GetSeatsInfoForFeature Method to get seat info for requested features(number of licenses available and in use).
        /// </summary>
        /// <param name="an_Available">an_Available</param>
        /// <param name="an_InUse">an_InUse</param>
        /// <param name="asessionIdentifier">session Identifier created while establishing sessions</param>
        /// <param name="afeature">feature</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetSeatsInfoForFeature(
            out int an_Available,
            out int an_InUse,
            string asessionIdentifier,
            Feature afeature);

        /// <summary>
        ///  GetExpiryForFeaturesInNDays Method to get the expiration count in days for requested feature(based on current date).
        /// </summary>
        /// <param name="an_ExpiryInDays">an_ExpiryInDays</param>
        /// <param name="infeatureNamelist">infeatureNamelist</param>
        /// <param name="asessionid">asessionid</param>
        /// <param name="inDays">daysLeft</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetExpiryForFeaturesInNDays(out int[] an_ExpiryInDays, ref Feature[] infeatureNamelist, string asessionid, int inDays);

        /// <summary>
        ///  CloseSession Method to close the session from client side.
        /// </summary>
        /// <param name="asessionIdentifier">session Identifier to store details at server</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int CloseSession(string asessionIdentifier);

        /// <summary>
        ///  ClearExpiredUsage Method to clear expired license usage's
        /// </summary>
        /// <param name="an_ClearUsageCount">an_ClearUsageCount</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int ClearExpiredUsage(out int an_ClearUsageCount);

        /// <summary>
        ///  InitSession Method to open a session with the license server.
        /// </summary>
        /// <param name="asessionIdentifier">new session Identifier</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int InitSession(out string asessionIdentifier);

        /// <summary>
        ///  LSPing Method to check that the license server responds.
        /// </summary>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int LSPing();
        #endregion Public Methods
    }
}
