using static Common.LocksmithLog;

using System;
using System.Net.Security;
using System.Net.Sockets;

namespace LocksmithCore
{
    public class DirectSSLSohWriter
    {
        public DirectSSLSohWriter()
        {
        }

        /// <summary>
        /// Process exception from DirectSSLSohWriter.
        /// </summary>
        /// <param name="exception"></param>
        private void ProcessDirectSohWriterException(Exception exception)
        {
            ServiceLogger.Error(exception.ToString(), exception);
            throw new DirectSSLSohWriterException(exception.ToString(), exception);
        }

        /// <summary>
        /// Sends a SOHR to the Peer.
        /// </summary>
        /// <param name="sslStream"></param>
        /// <param name="sohrBytes"></param>
        /// <returns> Nothing </returns>
        public void Write(SslStream sslStream, byte[] sohrBytes)
        {
            try
            {
                // Write the SOHR to the client.
                sslStream.Write(sohrBytes);
                sslStream.Flush();
            }

            // This exception may be handled gracefully since
            // it may represent an expected runtime condition.
            catch (SocketException socketException)
            {
                ServiceLogger.Error("Socket error code: " + socketException.SocketErrorCode);
                ProcessDirectSohWriterException(socketException);
            }
            catch (ArgumentNullException argNullException)
            {
                ProcessDirectSohWriterException(argNullException);
            }
            catch (System.IO.IOException ioException)
            {
                ProcessDirectSohWriterException(ioException);
            }
            catch (NotSupportedException notSupportedException)
            {
                ProcessDirectSohWriterException(notSupportedException);
            }
            catch (InvalidOperationException invalidOpException)
            {
                ProcessDirectSohWriterException(invalidOpException);
            }
        }
    }
}
