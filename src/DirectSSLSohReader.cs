/*
 * Reads one length-prefixed SOH message from an SslStream in two phases. It first fills a 12-byte
 * header buffer and takes the total message size from header bytes 8 to 11. It then allocates a
 * buffer of that size, copies the header into it and reads the remaining body bytes. The finished
 * flag and the byte counters carry over from the header phase to the body phase, so a rejected
 * size or a peer close skips the body loop and returns null. Any caught read or parse exception is
 * logged and rethrown, wrapped, through ProcessDirectSSLSohReaderException.
 */
using static Common.LocksmithLog;

using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;

namespace LocksmithCore
{
    public class DirectSSLSohReader
    {
        public DirectSSLSohReader()
        {
        }

        /// <summary>
        /// Returns the whole message with its header, or null when the peer closes before 12 header
        /// bytes or the full body arrive, or when the declared size is below 12 or at least 2048.
        /// </summary>
        public byte[] Read(SslStream sslStream)
        {
            // Read the Soh Request from the Peer.
            bool finished = false;
            uint sohrSize = 0;

            int totalBytesReceived = 0;
            int numBytesReceived = 0;
            int totalNumBytesReadSoFar = 0;

            // Some Sohr shouldn't get larger than 12 bytes, i.e. the Sohr Header.
            // Perfect for reading when we don't know the Sohr Size.
            byte[] sohrBuffer = new byte[12];

            byte[] sohrBytes = null;

            ServiceLogger.Debug("Receiving the SOH Header.");

            // Stream.Read may return fewer bytes than asked, so the loop reads again with the
            // offset advanced and the count reduced; e.g. a first read of 5 bytes leads to a
            // second read of 7 bytes at offset 5.
            while (!finished)
            {
                try
                {
                    // Read some or all of the Sohr Header.
                    numBytesReceived = sslStream.Read(sohrBuffer, totalBytesReceived, 12 - totalNumBytesReadSoFar);

                    ServiceLogger.Debug("Received " + numBytesReceived + " bytes.");

                    // Keep track of bytes we've read so far.
                    totalNumBytesReadSoFar += numBytesReceived;

                    // A return of 0 means the peer closed the stream, so the loop stops with fewer
                    // than 12 bytes, which the size check below treats as no message.
                    if ((totalNumBytesReadSoFar == 12) || (numBytesReceived == 0))
                    {
                        // We're done, still some data to be read though.
                        finished = true;

                        if (totalNumBytesReadSoFar == 12)
                        {
                            ServiceLogger.Debug("Received the entire SOH header.");
                        }

                        if (numBytesReceived == 0)
                        {
                            ServiceLogger.Debug("Zero length receive.");
                        }
                    }
                    else
                    {
                        // We're not done, still bytes to read.
                        totalBytesReceived = totalNumBytesReadSoFar;
                    }
                }

                // This exception may be handled gracefully since
                // it may represent an expected runtime condition.
                catch (SocketException socketException)
                {
                    ServiceLogger.Error("Socket error code: " + socketException.SocketErrorCode);
                    // ProcessDirectSSLSohReaderException always throws, so none of these handlers
                    // resumes the loop.
                    ProcessDirectSSLSohReaderException(socketException);
                }
                catch (ArgumentNullException argNullException)
                {
                    ProcessDirectSSLSohReaderException(argNullException);
                }
                catch (ArgumentException argException)
                {
                    ProcessDirectSSLSohReaderException(argException);
                }
                catch (IOException ioException)
                {
                    ProcessDirectSSLSohReaderException(ioException);
                }
                catch (NotSupportedException notSupportedException)
                {
                    ProcessDirectSSLSohReaderException(notSupportedException);
                }
                catch (ObjectDisposedException objDisposedException)
                {
                    // ObjectDisposedException derives from InvalidOperationException and so must
                    // be caught before it, just as ArgumentNullException must come before
                    // ArgumentException; C# rejects a handler that an earlier one already covers.
                    ProcessDirectSSLSohReaderException(objDisposedException);
                }
                catch (InvalidOperationException invalidOpException)
                {
                    ProcessDirectSSLSohReaderException(invalidOpException);
                }
            }

            // We should now have an entire SohR Header.
            try
            {
                // Only a full header is parsed; after a short header sohrSize stays 0, sohrBytes
                // stays null and finished is already true.
                if (totalNumBytesReadSoFar == 12)
                {
                    // Now get the SohR size, it's the last 4 bytes of the 12 byte SohR header.
                    using (MemoryStream memStream = new MemoryStream(sohrBuffer))
                    {
                        using (BinaryReader reader = new BinaryReader(memStream))
                        {
                            // BinaryReader reads little-endian, so header bytes 8 to 11 of 0x40
                            // 0x00 0x00 0x00 give a size of 64.
                            reader.BaseStream.Position = 8;
                            sohrSize = reader.ReadUInt32();

                            ServiceLogger.Debug("The SOH Size is " + sohrSize + " bytes.");
                        }
                    }

                    // The size counts the header itself, so sizes from 12 to 2047 are accepted.
                    if (sohrSize < 12)
                    {
                        finished = true;
                        sohrBytes = null;

                        ServiceLogger.Error("The SOH Size is smaller than the " + 12 + " byte SOH header.");
                    }
                    else if (sohrSize < 2048)
                    {
                        // A size of exactly 12 means the header is the whole message, so the body
                        // loop is skipped; a size of 64 instead leaves 52 body bytes to read.
                        finished = (sohrSize == 12);

                        // Allocate the entire SohR.
                        sohrBytes = new byte[sohrSize];

                        // Copy the bytes out of the smaller buffer into the larger buffer.
                        System.Buffer.BlockCopy(sohrBuffer, 0, sohrBytes, 0, 12);
                    }
                    else
                    {
                        finished = true;
                        sohrBytes = null;

                        ServiceLogger.Error("The SOH Size exceeds " + 2048 + " bytes.");
                    }
                }
            }
            catch (EndOfStreamException endOfStreamException)
            {
                ProcessDirectSSLSohReaderException(endOfStreamException);
            }
            catch (ArgumentOutOfRangeException argOutException)
            {
                ProcessDirectSSLSohReaderException(argOutException);
            }
            catch (ArgumentNullException argNullException)
            {
                ProcessDirectSSLSohReaderException(argNullException);
            }
            catch (ArgumentException argException)
            {
                ProcessDirectSSLSohReaderException(argException);
            }
            catch (IOException ioException)
            {
                ProcessDirectSSLSohReaderException(ioException);
            }
            catch (NotSupportedException notSupportedException)
            {
                ProcessDirectSSLSohReaderException(notSupportedException);
            }
            catch (ObjectDisposedException objDisposedException)
            {
                ProcessDirectSSLSohReaderException(objDisposedException);
            }

            // Done with the header, now onto the body.
            // Keep the totalNumBytesReadSoFar value.
            totalBytesReceived = 12;
            // The body is read straight into sohrBytes, asking for sohrSize minus the bytes
            // already held; with size 64 the first call asks for 52 bytes at offset 12, and a
            // 20-byte return leads to a request for 32 bytes at offset 32.
            while (!finished)
            {
                try
                {
                    // Read some or all of the Sohr body.
                    numBytesReceived = sslStream.Read(sohrBytes, totalBytesReceived, (int)sohrSize - totalNumBytesReadSoFar);

                    ServiceLogger.Debug("Received " + numBytesReceived + " bytes.");

                    // Keep track of bytes we've read so far.
                    totalNumBytesReadSoFar += numBytesReceived;

                    if ((totalNumBytesReadSoFar == sohrSize) || (numBytesReceived == 0))
                    {
                        // We're done.
                        finished = true;

                        if (totalNumBytesReadSoFar == 12)
                        {
                            ServiceLogger.Debug("Received the entire SOH header.");
                        }

                        // A peer close partway through the body discards the partly filled buffer,
                        // so callers get null rather than a truncated message.
                        if (numBytesReceived == 0)
                        {
                            ServiceLogger.Debug("Zero length receive.");

                            // The Peer closed before the entire SOH arrived.
                            sohrBytes = null;
                        }
                    }
                    else
                    {
                        // We're not done, still bytes to read.
                        totalBytesReceived = totalNumBytesReadSoFar;
                    }
                }

                // This exception may be handled gracefully since
                // it may represent an expected runtime condition.
                catch (SocketException socketException)
                {
                    ServiceLogger.Error("Socket error code: " + socketException.SocketErrorCode);
                    ProcessDirectSSLSohReaderException(socketException);
                }
                catch (ArgumentNullException argNullException)
                {
                    ProcessDirectSSLSohReaderException(argNullException);
                }
                catch (ArgumentException argException)
                {
                    ProcessDirectSSLSohReaderException(argException);
                }
                catch (IOException ioException)
                {
                    ProcessDirectSSLSohReaderException(ioException);
                }
                catch (NotSupportedException notSupportedException)
                {
                    ProcessDirectSSLSohReaderException(notSupportedException);
                }
                catch (ObjectDisposedException objDisposedException)
                {
                    ProcessDirectSSLSohReaderException(objDisposedException);
                }
                catch (InvalidOperationException invalidOpException)
                {
                    ProcessDirectSSLSohReaderException(invalidOpException);
                }
            }

            // A non-null result always has a length equal to the size stated in its own header.
            return sohrBytes;
        }

        /// <summary>
        /// Process exception from DirectSSLSohReaderException.
        /// </summary>
        /// <param name="exceptionParam"></param>
        private void ProcessDirectSSLSohReaderException(Exception exceptionParam)
        {
            // The original exception is kept as the inner exception, so callers of Read handle one
            // exception type whatever the cause.
            ServiceLogger.Error(exceptionParam.ToString(), exceptionParam);
            throw new DirectSSLSohWriterException(exceptionParam.ToString(), exceptionParam);
        }
    }

    /// <summary>
    /// Both DirectSSLSohReader and DirectSSLSohWriter throw this to wrap the exception that stopped
    /// a read or write.
    /// </summary>
    public class DirectSSLSohWriterException : Exception
    {
        public DirectSSLSohWriterException()
        {
        }

        public DirectSSLSohWriterException(string message)
            : base(message)
        {
        }

        public DirectSSLSohWriterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
