using System.Runtime.Serialization;

namespace IXVEVO.Print.License.Contract.Data
{
    /// <summary>
    /// Feature class
    /// </summary>
    [DataContract]
    public class Feature : DataContainer
    {
        #region Fields

        /// <summary>
        /// NumberOfLicenseTransact number of license transact
        /// </summary>
        [DataMember]
        public int NumberOfLicenseTransact;

        #endregion Fields
    }
}
