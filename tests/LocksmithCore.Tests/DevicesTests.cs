/*
 * Checks device-list import and DNS resolution through their public calls. The two import document
 * types get inline XML, and their TryDevices output is compared field by field. Both resolver
 * kinds run through the same theories via the Resolvers member data, resolving loopback names and
 * addresses so no outside DNS is needed. The static helpers that classify addresses and compare
 * host names are checked with fixed strings.
 */
using System.Collections.Generic;
using System.Linq;
using Xtractor.DataAccess.DataEntities;
using Xunit;

namespace LocksmithCore.Tests
{
    /// <summary>
    /// Device list import (LSImportDocument, WjaImportDocument) and DNS resolving (DnsResolver, DnsResolverThreaded).
    /// </summary>
    public class DevicesTests
    {
        [Fact]
        public void LSImportReadsEachDevice()
        {
            List<DeviceImported> devices;
            // The IP address is padded with spaces in the XML, and the test expects it trimmed to
            // 127.0.0.1. A field absent from a Device element is expected to come back null rather
            // than empty.
            Assert.True(new LSImportDocument(
                "<HP_IPSC_Devices><Device><IpAddress> 127.0.0.1 </IpAddress></Device>"
                + "<Device><HostName>localhost</HostName><Model>M1</Model></Device></HP_IPSC_Devices>").TryDevices(out devices));

            Assert.Equal(new[] { "127.0.0.1", null }, devices.Select(d => d.IPAddress));
            Assert.Equal(new[] { null, "localhost" }, devices.Select(d => d.HostName));
        }

        [Fact]
        public void WjaImportStripsUnknownAndNoneAndTakesModelFromDisplayName()
        {
            List<DeviceImported> devices;
            // The markup &lt;Unknown&gt; and &lt;None&gt; decodes to the bracketed placeholders.
            // The expectations below show each placeholder turned into an empty string, while
            // absent elements stay null and the model is taken from DisplayName.
            Assert.True(new WjaImportDocument(
                "<Devices><Device><MacAddress>00:11:22:33:44:55</MacAddress><DisplayName>LaserJet</DisplayName>"
                + "<IPv4Address>127.0.0.1</IPv4Address><IPHostname>&lt;Unknown&gt;</IPHostname></Device>"
                + "<Device><DisplayName>&lt;None&gt;</DisplayName><IPHostname>localhost</IPHostname></Device></Devices>").TryDevices(out devices));

            Assert.Equal(new[] { "00:11:22:33:44:55", null }, devices.Select(d => d.MacAddress));
            Assert.Equal(new[] { "LaserJet", string.Empty }, devices.Select(d => d.Model));
            Assert.Equal(new[] { "127.0.0.1", null }, devices.Select(d => d.IPAddress));
            Assert.Equal(new[] { string.Empty, "localhost" }, devices.Select(d => d.HostName));
        }

        [Fact]
        public void ImportWithNoDeviceGivesFalseAndNull()
        {
            List<DeviceImported> devices;
            // A root with no Device element, or only elements of another name, must give false and
            // leave the out list null rather than an empty list.
            Assert.False(new LSImportDocument("<HP_IPSC_Devices/>").TryDevices(out devices));
            Assert.Null(devices);
            Assert.False(new WjaImportDocument("<Devices><Printer/></Devices>").TryDevices(out devices));
            Assert.Null(devices);
        }

        /// <summary>
        /// Each row hands one resolver instance to a theory, so both resolvers must meet the same
        /// expectations, and each theory disposes its instance at the end.
        /// </summary>
        public static IEnumerable<object[]> Resolvers()
        {
            yield return new object[] { new DnsResolver() };
            yield return new object[] { new DnsResolverThreaded() };
        }

        [Theory]
        [MemberData(nameof(Resolvers))]
        public void ResolveDevicesSplitsResolvedFromInvalid(IDnsResolver resolver)
        {
            // invalid starts null, and the assertions below expect Resolve to fill it through the
            // ref argument.
            List<DeviceImported> invalid = null;
            // This device has neither a parseable IP nor a host name, so it is the one expected in
            // the invalid list.
            DeviceImported neither = new DeviceImported("mac3", "not-an-ip", string.Empty, "M3");
            List<DeviceImported> resolved = resolver.Resolve(
                new List<DeviceImported>
                {
                    new DeviceImported("mac1", null, "localhost", "M1"),
                    new DeviceImported("mac2", "127.0.0.1", null, "M2"),
                    neither
                },
                ref invalid);

            // Resolved devices keep input order, MAC and model. mac1 gains its IP from its host
            // name, while mac2 keeps the IP it came with.
            Assert.Equal(new[] { "mac1", "mac2" }, resolved.Select(d => d.MacAddress));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.1" }, resolved.Select(d => d.IPAddress));
            Assert.Equal(new[] { "M1", "M2" }, resolved.Select(d => d.Model));
            Assert.Equal("localhost", resolved[0].HostName);
            Assert.Equal("mac3", Assert.Single(invalid).MacAddress);

            // With ResolveIPs set, a device known only by IP is expected to get its host name by
            // reverse lookup of 127.0.0.1. The invalid list from this call must be empty rather
            // than still holding mac3.
            resolver.ResolveIPs = true;
            resolved = resolver.Resolve(new List<DeviceImported> { new DeviceImported("mac2", "127.0.0.1", null, "M2") }, ref invalid);
            Assert.Equal("localhost", Assert.Single(resolved).HostName);
            Assert.Empty(invalid);
            resolver.Dispose();
        }

        [Theory]
        [MemberData(nameof(Resolvers))]
        public void ResolveStringsByAddressType(IDnsResolver resolver)
        {
            List<string> invalid = null;
            // The result maps IP to host name. A Hostname input is looked up forward, while an
            // IPv4 input with ResolveIPs false gets an empty host name.
            Assert.Equal(
                new Dictionary<string, string> { { "127.0.0.1", "localhost" } },
                resolver.Resolve(new List<string> { "localhost" }, DnsResolverStatic.AddressType.Hostname, ref invalid));
            Assert.Equal(
                new Dictionary<string, string> { { "127.0.0.1", string.Empty } },
                resolver.Resolve(new List<string> { "127.0.0.1" }, DnsResolverStatic.AddressType.IPv4, ref invalid));

            resolver.ResolveIPs = true;
            // With ResolveIPs on, an input given as Unknown is still expected to be taken as an
            // address and resolved back to localhost.
            Assert.Equal(
                new Dictionary<string, string> { { "127.0.0.1", "localhost" } },
                resolver.Resolve(new List<string> { "127.0.0.1" }, DnsResolverStatic.AddressType.Unknown, ref invalid));
            Assert.Empty(invalid);
            resolver.Dispose();
        }

        [Fact]
        public void CancelBeforeResolveResolvesNothing()
        {
            DnsResolver resolver = new DnsResolver();
            // Cancelling before any call is expected to make Resolve return an empty list and
            // leave invalid empty, so a cancelled run marks no device invalid.
            resolver.Cancel();
            List<DeviceImported> invalid = null;

            Assert.Empty(resolver.Resolve(new List<DeviceImported> { new DeviceImported("mac", "127.0.0.1", null, "M") }, ref invalid));
            Assert.Empty(invalid);
        }

        [Fact]
        public void AddressTypesAndEquivalentHostnames()
        {
            Assert.Equal(DnsResolverStatic.AddressType.IPv4, DnsResolverStatic.DetermineAddressType("127.0.0.1"));
            Assert.Equal(DnsResolverStatic.AddressType.IPv6, DnsResolverStatic.DetermineAddressType("::1"));
            Assert.Equal(DnsResolverStatic.AddressType.Hostname, DnsResolverStatic.DetermineAddressType("printer.example"));
            Assert.Equal(DnsResolverStatic.AddressType.Unknown, DnsResolverStatic.DetermineAddressType(string.Empty));

            // Equivalence ignores case, and a single-label name matches a fully qualified one by
            // its first label. Two qualified names with different domains, or two different single
            // labels, do not match.
            Assert.True(DnsResolverStatic.HostnamesAreEquivalent("Printer.Corp.Example", "printer"));
            Assert.True(DnsResolverStatic.HostnamesAreEquivalent("printer.corp", "PRINTER.corp"));
            Assert.False(DnsResolverStatic.HostnamesAreEquivalent("printer.corp", "printer.other"));
            Assert.False(DnsResolverStatic.HostnamesAreEquivalent("printer1", "printer2"));
        }
    }
}
