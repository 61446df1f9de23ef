/*
 * Builds SoH messages byte by byte, parses them with Soh and creates response headers with SohR,
 * checking header fields, the string table and the CRC and structure checks. The transport tests
 * pass those bytes through DirectSSLSohWriter and DirectSSLSohReader over a real loopback TLS
 * connection using a certificate from the test data folder. They expect the bytes back unchanged,
 * or null when the size field is out of range or the peer closes early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Checksum;
using Xunit;

namespace LocksmithCore.Tests
{
    /// <summary>
    /// SoH and SoHR messages, and their transport over TLS (DirectSSLSohWriter, DirectSSLSohReader).
    /// </summary>
    public class SohTests
    {
        /// <summary>
        /// Builds a SoH: the 12-byte header (version, request, response, reserved, CRC32, size), then (OID, length, UTF-8 value) strings.
        /// </summary>
        private static byte[] BuildSoh(byte version, byte responseEnum, params string[] strings)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Bytes 0 to 3 are the version, the request fixed at 1, the response and a reserved
            // zero.
            writer.Write(new byte[] { version, 1, responseEnum, 0 });
            // These are placeholders for the CRC at offset 4 and the total size at offset 8,
            // filled in once the length is known.
            writer.Write(0u);
            writer.Write(0u);
            for (int i = 0; i < strings.Length; i++)
            {
                byte[] value = Encoding.UTF8.GetBytes(strings[i]);
                // Each string gets a 4-byte prefix: its OID, numbered from 1 in argument order,
                // then its UTF-8 length. With printer, an empty string and ok, that is 11, 4 and 6
                // bytes.
                writer.Write((ushort)(i + 1));
                writer.Write((ushort)value.Length);
                writer.Write(value);
            }

            byte[] bytes = stream.ToArray();
            // The size counts the whole message, header included. It is written before the CRC so
            // the checksum covers it.
            WriteUInt32(bytes, 8, (uint)bytes.Length);
            return WithCrc(bytes);
        }

        private static byte[] WithCrc(byte[] bytes)
        {
            // The CRC field is zeroed before hashing, so the checksum is taken with its own field
            // as zero. This lets WithCrc re-stamp an array that already holds a CRC, such as a
            // cut-off copy.
            WriteUInt32(bytes, 4, 0);
            Crc32 crc = new Crc32();
            crc.Update(bytes);
            WriteUInt32(bytes, 4, (uint)crc.Value);
            return bytes;
        }

        private static void WriteUInt32(byte[] bytes, int offset, uint value)
        {
            // This overwrites four bytes in place, so the array must already reach offset plus 4.
            BitConverter.GetBytes(value).CopyTo(bytes, offset);
        }

        [Fact]
        public void SohInitParsesHeaderAndStrings()
        {
            Soh soh = new Soh();
            soh.Init(BuildSoh(2, 7, "printer", string.Empty, "ok"));

            Assert.Equal(2, soh.SohHeader.Version);
            Assert.Equal(1, soh.SohHeader.RequestEnum);
            Assert.Equal(7, soh.SohHeader.ResponseEnum);
            // 12 header bytes, plus 11 for printer (a 4-byte prefix and 7 bytes), 4 for the empty
            // string and 6 for ok.
            Assert.Equal(12u + 11u + 4u + 6u, soh.SohHeader.Size);
            Assert.Equal(2, soh.NapPackageInfo.Version);
            Assert.Equal(new Dictionary<int, string> { { 1, "printer" }, { 2, string.Empty }, { 3, "ok" } }, soh.StringDict);
        }

        [Fact]
        public void SohInitRejectsAWrongCrcAndACutOffStringSection()
        {
            byte[] wrongCrc = BuildSoh(2, 0, "printer");
            // Flipping one byte of the stored CRC leaves the body intact, so only the checksum
            // check can reject it.
            wrongCrc[4] ^= 0xFF;
            Assert.Throws<SohException>(() => new Soh().Init(wrongCrc));

            byte[] whole = BuildSoh(2, 0, "printer", "ok");
            // Dropping the last 5 bytes cuts into the second string's value. The CRC is
            // re-stamped, so the rejection must come from a check other than the checksum.
            byte[] cutOff = new byte[whole.Length - 5];
            Array.Copy(whole, cutOff, cutOff.Length);
            Assert.Throws<SohException>(() => new Soh().Init(WithCrc(cutOff)));
        }

        private static byte[] BuildSohR(byte version, int responseEnum)
        {
            // SohR.Init takes its version from the header inside the package info, so only that
            // field is set.
            NapPackageInfo info = new NapPackageInfo();
            info.SohHeader = new SohHeader { Version = version };
            SohR sohr = new SohR();
            sohr.Init(info, responseEnum);
            return sohr.GetBytes();
        }

        [Fact]
        public void SohRGetBytesGivesAHeaderThatSohAccepts()
        {
            byte[] bytes = BuildSohR(3, 9);

            // A response with no strings is the 12-byte header alone, its size field equal to 12,
            // and Soh accepts it with an empty string table.
            Assert.Equal(12, bytes.Length);
            Assert.Equal(12u, BitConverter.ToUInt32(bytes, 8));
            Soh soh = new Soh();
            soh.Init(bytes);
            Assert.Equal(3, soh.SohHeader.Version);
            Assert.Equal(9, soh.SohHeader.ResponseEnum);
            Assert.Empty(soh.StringDict);
        }

        /// <summary>
        /// Writes the message from one end of a loopback TLS pair and reads it at the other; the writing end stays open unless told to close.
        /// </summary>
        private static byte[] SendOverTls(byte[] message, bool closeAfterWrite = false)
        {
            // The certificate comes from TestData/localhost.pfx with an empty password, and the
            // client names localhost when it authenticates.
            X509Certificate2 certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "localhost.pfx"), string.Empty);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (TcpClient server = listener.AcceptTcpClient())
                    using (SslStream serverStream = new SslStream(server.GetStream()))
                    using (SslStream clientStream = new SslStream(client.GetStream(), false, (sender, cert, chain, errors) => true))
                    {
                        // Each handshake blocks until the other side answers, so the server side
                        // runs on another task while the client authenticates on this thread.
                        Task accept = Task.Run(() => serverStream.AuthenticateAsServer(certificate));
                        clientStream.AuthenticateAsClient("localhost");
                        accept.Wait();

                        // The client end writes and the server end reads, and the write completes
                        // before the read starts.
                        new DirectSSLSohWriter().Write(clientStream, message);
                        if (closeAfterWrite)
                        {
                            // Closing the client ends the stream, so a reader waiting for more
                            // bytes sees end of stream instead of waiting on.
                            clientStream.Close();
                        }
                        Task<byte[]> read = Task.Run(() => new DirectSSLSohReader().Read(serverStream));
                        // The read runs on a task with a 20-second limit, so a reader that never
                        // returns fails the test instead of hanging it.
                        Assert.True(read.Wait(TimeSpan.FromSeconds(20)), "Read did not return");
                        return read.Result;
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void DirectSSLCarriesASohRAndASoh()
        {
            byte[] sohr = BuildSohR(1, 2);
            Assert.Equal(sohr, SendOverTls(sohr));

            byte[] soh = BuildSoh(1, 0, "printer", "ok");
            Assert.Equal(soh, SendOverTls(soh));
        }

        [Theory]
        [InlineData(8u)]
        [InlineData(2048u)]
        public void DirectSSLReadGivesNullForASizeOutOfRange(uint size)
        {
            // A size of 8 is smaller than the 12-byte header itself. Both it and 2048 must make
            // the reader return null.
            byte[] header = BuildSohR(1, 2);
            WriteUInt32(header, 8, size);
            Assert.Null(SendOverTls(header));
        }

        [Fact]
        public void DirectSSLReadGivesNullWhenThePeerClosesMidMessage()
        {
            byte[] soh = BuildSoh(1, 0, "printer", "ok");
            // The first call stops after 11 of the 12 header bytes, and the second stops one byte
            // short of the full message. The writer closes in both cases.
            Assert.Null(SendOverTls(soh.Take(11).ToArray(), true));
            Assert.Null(SendOverTls(soh.Take(soh.Length - 1).ToArray(), true));
        }
    }
}
