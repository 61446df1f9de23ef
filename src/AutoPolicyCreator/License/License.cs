namespace LocksmithCore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// License - the features a license file holds, one "NAME VERSION" line each
    /// </summary>
    public class License
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="License"/> class from a license file.
        /// </summary>
        /// <param name="licenseFile">full path of the license file</param>
        public License(string licenseFile)
        {
            this.Features = new List<KeyValuePair<string, string>>();

            foreach (string line in File.ReadAllLines(licenseFile))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length == 0)
                {
                    continue;
                }

                if (parts.Length != 2)
                {
                    throw new FormatException("license file: " + licenseFile + " - line is not 'NAME VERSION': " + line);
                }

                this.Features.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
            }
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the features (name, version) in the order of the file: limited policy, devices, demo
        /// </summary>
        public List<KeyValuePair<string, string>> Features { get; private set; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// CheckValid - check the license file holds the feature
        /// </summary>
        /// <param name="featureName">feature name</param>
        /// <returns>true if the file holds the feature</returns>
        public bool CheckValid(string featureName)
        {
            return this.Features.Any(feature => feature.Key == featureName);
        }
        #endregion Methods
    }
}
