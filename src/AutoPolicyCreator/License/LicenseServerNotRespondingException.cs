namespace LocksmithCore
{
    using System;

    /// <summary>
    /// Licensing server not responding class
    /// </summary>
    public class LicenseServerNotRespondingException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseServerNotRespondingException"/> class.
        /// </summary>
        /// <param name="message">message</param>
        public LicenseServerNotRespondingException(string message)
            : base(message)
        {
        }
        #endregion Constructors
    }
}
