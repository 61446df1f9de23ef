using System;
using System.Collections.Generic;
using Xunit;

namespace LocksmithCore.Tests
{
    /// <summary>
    /// The licence file and LicenseWrapper's seat rules.
    /// </summary>
    public class LicenseTests
    {
        [Fact]
        public void LicenseKeepsTheFileOrderAndChecksFeatures()
        {
            // Blank lines and runs of spaces are dropped by the split, so three pairs result.
            // CheckValid compares names only, so a version such as 1.0 is not found.
            License license = new License(ToolTests.WriteLicense("IPSC_LIMITED_POLICY 1.0\n\n  IPSC_DEVICES   2.0\nIPSC_DEMO 3.0\n") + ".lic");

            Assert.Equal(
                new[]
                {
                    new KeyValuePair<string, string>("IPSC_LIMITED_POLICY", "1.0"),
                    new KeyValuePair<string, string>("IPSC_DEVICES", "2.0"),
                    new KeyValuePair<string, string>("IPSC_DEMO", "3.0")
                },
                license.Features);
            Assert.True(license.CheckValid("IPSC_DEVICES"));
            Assert.False(license.CheckValid("IPSC_CMPS"));
            Assert.False(license.CheckValid("1.0"));
        }

        [Fact]
        public void MalformedLicenseFileThrows()
        {
            // The second line splits into one part, not two, so the constructor throws after
            // accepting the first line.
            Assert.Throws<FormatException>(() => new License(ToolTests.WriteLicense("IPSC_DEMO 1.0\nIPSC_DEVICES\n") + ".lic"));
        }

        [Fact]
        public void SeatsAfterInitWithNoServer()
        {
            LicenseWrapper lw = LicenseWrapper.Instance;
            // Init is expected to throw, and the assertions below rely on the state the singleton
            // keeps after that failure.
            Assert.ThrowsAny<Exception>(() => lw.Init("127.0.0.1", new License(ToolTests.WriteLicense(ToolTests.GoodLicense) + ".lic"), false, false));

            int numSeatsMissing;
            // With no server, CheckOut of 3 still returns true but reports all 3 seats missing.
            // The status shows nothing assigned or available and the connection down.
            Assert.True(lw.CheckOut(3, out numSeatsMissing));
            Assert.Equal(3, numSeatsMissing);
            LicenseData status = lw.GetLicenseStatus();
            Assert.Equal(0, status.numberLicensesAssigned);
            Assert.Equal(0, status.numberLicensesAvailable);
            Assert.False(status.connectionStatusOk);

            Assert.True(lw.CheckIn(2));
            status = lw.GetLicenseStatus();
            Assert.Equal(0, status.numberLicensesAssigned);
            Assert.Equal(0, status.numberLicensesTotal);
        }
    }
}
