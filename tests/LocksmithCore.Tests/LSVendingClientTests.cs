/*
 * Starts the refusing licence server in-process on its fixed net.tcp address and calls it through
 * the generated client with the same unsecured binding. It checks that a ping succeeds while a
 * session request gets -110 and no session.
 */
using System.ServiceModel;
using LicenseServerStandIn;
using Xunit;

namespace LocksmithCore.Tests
{
    /// <summary>
    /// The generated licence service client, against the stand-in licence server over net.tcp.
    /// </summary>
    public class LSVendingClientTests
    {
        [Fact]
        public void StandInAnswersPingAndRefusesASession()
        {
            using (ServiceHost host = RefusingLicenseServer.Open())
            {
                LSVendingClient client = new LSVendingClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(RefusingLicenseServer.Address));
                try
                {
                    Assert.Equal(0, client.LSPing());

                    string session;
                    Assert.Equal(-110, client.InitSession(out session));
                    Assert.Null(session);
                }
                finally
                {
                    // Abort drops the channel at once without a close exchange; the using block
                    // then disposes the host.
                    client.Abort();
                }
            }
        }
    }
}
