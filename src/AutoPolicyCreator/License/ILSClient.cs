namespace LocksmithCore
{
    using System.ServiceModel;

    using IXVEVO.Print.License.Contract;
    using IXVEVO.Print.License.Contract.Data;

    /// <summary>
    /// ILSClient interface
    /// </summary>
    [ServiceContract(
        CallbackContract = typeof(ILSClientCallback),
        Namespace = "http://IXVEVO.Print.License.Contract.ILSClient")]
    public interface ILSClient
    {
        #region Public Methods

        /// <summary>
        /// InitSessionWithIdentifier Method to initialize the communication channel between server and client.
        /// </summary>
        /// <param name="asessionIdentifier">session Identifier to store details at server</param>
        /// <param name="clientSecurity">client security</param>
        /// <param name="serverSecurity">server security</param>
        /// <returns>return 0 , if success else error code.</returns>
        [OperationContract]
        int InitSessionWithIdentifier(
          string asessionIdentifier, 
          out string clientSecurity,
          out string serverSecurity);

        /// <summary>
        /// GetDeviceModelStatus Method to get device model status.
        /// </summary>
        /// <param name="outStatuses">outStatuses</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int GetDeviceModelStatus(out ModelStatus[] outStatuses);

        /// <summary>
        /// ProceedUsageMetering Method to proceed Usage Metering.  This Method will acquire count of licenses for the
        /// feature requested by the client.
        /// </summary>
        /// <param name="remainingDays">remainingDays</param>
        /// <param name="licenseIDs">licence ids</param>
        /// <param name="deviceID">device id</param>
        /// <param name="afeature">feature</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int ProceedUsageMetering(out int[] remainingDays, out string[] licenseIDs, int deviceID, Feature afeature);

        /// <summary>
        /// OptimizedProceedUsageMetering Optimized method  to proceed Usage Metering(Usage Metering and Device model status).
        /// </summary>
        /// <param name="outStatuses">out statuses</param>
        /// <param name="remainingDays">remaining days</param>
        /// <param name="licenseIDs">license ids</param>
        /// <param name="deviceID">device id</param>
        /// <param name="afeature">feature</param>
        /// <returns>return 0 , if success else error code. </returns>
        [OperationContract]
        int OptimizedProceedUsageMetering(out ModelStatus[] outStatuses, out int[] remainingDays, out string[] licenseIDs, int deviceID, Feature afeature);
        #endregion Public Methods
    }
}
