namespace LocksmithCore
{
    using System;
    /// <summary>
    /// Licensing exception class
    /// </summary>
    public class LicensingException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingException"/> class.
        /// </summary>
        /// <param name="message">message</param>
        public LicensingException(string message)
            : base(message)
        {
        }
        #endregion Constructors
    }
}
