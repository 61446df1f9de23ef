namespace LocksmithCore
{
    using IXVEVO.Print.License.Common;

    /// <summary>
    /// LSRegKey class
    /// </summary>
    public class LSRegKey : RegKey
    {
        #region Constants

        /// <summary>
        /// reg_name is the service name
        /// </summary>
        [LSRegKey]
        public const string reg_name = "IPSC";

        /// <summary>
        /// reg_key is the service registration key
        /// </summary>
        [LSRegKey]
        public const string reg_key = "<product-registration-key>";
        #endregion Constants
    }
}
