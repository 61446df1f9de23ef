/*
 * Checks that Decrypt reverses Encrypt only when given the same product, address and code, and
 * gives null for a different address. It also checks that an empty plaintext or an empty address
 * yields null.
 */
using Xunit;

namespace LocksmithCore.Tests
{
    /// <summary>
    /// The licensing crypto.
    /// </summary>
    public class LicensingSecurityProviderTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptMade()
        {
            string encrypted = LicensingSecurityProvider.Encrypt("!@#+IPSC+key+1+#$%", "IPSC", "127.0.0.1", "Licensing Service Manager");

            Assert.NotEqual("!@#+IPSC+key+1+#$%", encrypted);
            Assert.Equal("!@#+IPSC+key+1+#$%", LicensingSecurityProvider.Decrypt(encrypted, "IPSC", "127.0.0.1", "Licensing Service Manager"));
            Assert.Null(LicensingSecurityProvider.Decrypt(encrypted, "IPSC", "127.0.0.2", "Licensing Service Manager"));
        }

        [Fact]
        public void EmptyArgumentGivesNull()
        {
            Assert.Null(LicensingSecurityProvider.Encrypt(string.Empty, "IPSC", "127.0.0.1", "code"));
            Assert.Null(LicensingSecurityProvider.Decrypt("dGV4dA==", "IPSC", string.Empty, "code"));
        }
    }
}
