/*
 * Parses a binary SoH message made of a 12-byte fixed header (version, request and response codes,
 * CRC32, size) followed by OID-length-value string entries. Init wraps the bytes in a MemoryStream
 * with a reader and a writer, then marshals the header into SohHeader. It checks the CRC32 by
 * zeroing the CRC field in place and recomputing over the whole buffer. It then reads the entries
 * into a dictionary keyed by OID. Every failure is logged and thrown as SohException, and a copy
 * of the header goes into NapPackageInfo.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Checksum;
using Common;

namespace LocksmithCore
{
    /// <summary>
    /// The two-argument constructor keeps the original exception as InnerException.
    /// </summary>
    public class SohException : Exception
    {
        public SohException ()
        {
        }

        public SohException (string message) :
            base (message)
        {
        }

        public SohException (string message, Exception innerException) :
            base (message, innerException)
        {
        }
    }

    /// <summary>
    /// Generic processing for all SoHs from NAP
    /// </summary>
    public class Soh : IDisposable
    {
        // Offset in bytes to where variable value strings start
        const Int32 VARIABLE_SECTION_OFFSET = 12;

        /// <summary>
        /// This holds the Crc value read before the CRC field in the buffer is zeroed, and that
        /// value is the one the check compares against.
        /// </summary>
        SohHeader sohHeader;
        NapPackageInfo napPackageInfo = new NapPackageInfo ();
        MemoryStream memoryStream;
        BinaryReader sohBinaryReader;
        BinaryWriter sohBinaryWriter;
        Byte[] sohBytes;
        /// <summary>
        /// Init fills this map. StringDict and StringValues both return this same instance.
        /// </summary>
        IDictionary<Int32, String> stringDict = new Dictionary<Int32, String> ();

        #region Constructors
        /// <summary>
        /// Constructor for SOH.
        /// </summary>
        public Soh ()
        {
        }
        #endregion

        #region Public Properties
        public SohHeader SohHeader
        {
            get
            {
                return sohHeader;
            }
        }

        public BinaryReader SohBinaryReader
        {
            get
            {
                return sohBinaryReader;
            }
        }

        public BinaryWriter SohBinaryWriter
        {
            get
            {
                return sohBinaryWriter;
            }
        }

        public MemoryStream MemoryStream
        {
            get
            {
                return memoryStream;
            }
        }

        public NapPackageInfo NapPackageInfo
        {
            get
            {
                return this.napPackageInfo;
            }
        }

        public IDictionary<Int32, String> StringDict
        {
            get
            {
                return this.stringDict;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Common handler for exceptions.  All exceptions
        /// will be come SohExceptions.
        /// </summary>
        public void ProcessSohException (Exception e)
        {
            // Logs the full exception text and then wraps it, so callers only need to catch
            // SohException. This method never returns normally.
            LocksmithLog.ServiceLogger.Error (e.ToString (), e);
            throw new SohException (e.Message, e);
        }

        public void ProcessSohException (string msg)
        {
            SohException sohException = new SohException (msg);
            LocksmithLog.ServiceLogger.Error (sohException.Message, sohException);
            throw sohException;
        }

        /// <summary>
        /// Generic method to parse a SoH.
        /// </summary>
        /// <param name="sohBytesIn">The SoH in raw byte form</param>
        public void Init (Byte[] sohBytesIn)
        {
            Byte[] buffer;
            GCHandle handle;
            String strVal = String.Empty;

            sohBytes = sohBytesIn;

            try
            {
                // A MemoryStream over an existing array writes into that array. The CRC check
                // therefore changes sohBytesIn itself: after Init, bytes 4 to 7 of the caller's
                // array are zero.
                memoryStream = new MemoryStream (sohBytes);
                sohBinaryReader = new System.IO.BinaryReader (memoryStream);
                sohBinaryWriter = new System.IO.BinaryWriter (memoryStream);
                sohBinaryReader.BaseStream.Position = 0;

                // Marshall the Fixed Header section into an SohHeader struct
                buffer = sohBinaryReader.ReadBytes (Marshal.SizeOf (typeof (SohHeader)));
                // The buffer is pinned so its address cannot move while PtrToStructure copies its
                // bytes into the struct. The handle is freed right after the copy.
                handle = GCHandle.Alloc (buffer, GCHandleType.Pinned);
                sohHeader = (SohHeader)Marshal.PtrToStructure (
                    handle.AddrOfPinnedObject (), typeof (SohHeader));
                handle.Free ();
                // SohHeader is a struct, so NapPackageInfo receives a copy of the parsed values.
                napPackageInfo.SohHeader = sohHeader;

                // Validate CRC
                if (!IsCrcValid (ref sohBytes))
                {
                    string msg = "CRC Invalid ";
                    // SohException is not one of the types caught below, so it leaves Init
                    // directly without being wrapped a second time.
                    ProcessSohException (msg);
                }

                // Parse order agnostic variable string list
                sohBinaryReader.BaseStream.Position = VARIABLE_SECTION_OFFSET;
                // The loop stops at the array length, not at the header Size field. Each entry is
                // a UInt16 OID, a UInt16 length, then that many UTF-8 bytes, read little-endian by
                // BinaryReader. For example, 05 00 03 00 61 62 63 gives OID 5 = "abc". A truncated
                // OID or length throws EndOfStreamException, which becomes a SohException.
                while (sohBinaryReader.BaseStream.Position < sohBytes.Length)
                {
                    UInt16 oid = sohBinaryReader.ReadUInt16 ();
                    UInt16 length = sohBinaryReader.ReadUInt16 ();
                    if (length > 0)
                    {
                        // ReadBytes does not throw when fewer bytes remain; it returns the shorter
                        // tail. A final entry whose length runs past the end is decoded from
                        // whatever bytes are left.
                        Byte[] bytes = sohBinaryReader.ReadBytes (length);
                        strVal = Encoding.UTF8.GetString (bytes);
                    }
                    else
                    {
                        strVal = String.Empty;
                    }
                    LocksmithLog.ServiceLogger.Debug (
                        "Parsed VariableString " + oid + " = " + strVal);

                    // Add unique OIDs to Dictionary
                    if (!stringDict.ContainsKey (oid))
                    {
                        // The first value for an OID is kept. Later duplicates are only logged as
                        // warnings, and their values are dropped.
                        stringDict.Add (oid, strVal);
                    }
                    else
                    {
                        LocksmithLog.ServiceLogger.Warn ("Variable String " +
                                                    oid + " already exists in the String Dictionary.");
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                ProcessSohException (e);
            }
            catch (NotSupportedException e)
            {
                ProcessSohException (e);
            }
            catch (ObjectDisposedException e)
            {
                ProcessSohException (e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                ProcessSohException (e);
            }
            catch (InvalidOperationException e)
            {
                ProcessSohException (e);
            }
            catch (EndOfStreamException e)
            {
                ProcessSohException (e);
            }
            catch (DecoderFallbackException e)
            {
                ProcessSohException (e);
            }
            catch (ArgumentException e)
            {
                // DecoderFallbackException, ArgumentNullException and ArgumentOutOfRangeException
                // all derive from ArgumentException, so this clause comes after them. Every path
                // ends with the same wrapping.
                ProcessSohException (e);
            }
            catch (IOException e)
            {
                ProcessSohException (e);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The null checks let Dispose run even when Init was never called or failed early.
        /// </summary>
        public void Dispose()
        {
            if( this.memoryStream != null )
            {
                this.memoryStream.Dispose();
            }

            if( this.sohBinaryReader != null )
            {
                this.sohBinaryReader.Dispose();
            }

            if( this.sohBinaryWriter != null )
            {
                this.sohBinaryWriter.Dispose();
            }
        }

        #endregion

        #region Private Methods

        public IDictionary<Int32, String> StringValues
        {
            get
            {
                return this.stringDict;
            }
        }

        /// <summary>
        /// Puts the salt before the password and encodes the result as ASCII, where non-ASCII
        /// characters become '?'. It hashes this with SHA-256 and formats the digest as uppercase
        /// hex without dashes. The stored hash must be in that same 64-character uppercase form for
        /// CompareTo to return 0.
        /// </summary>
        Boolean IsAdminPasswordHashMatches (String password, String devicePasswordHash)
        {
            String salt = "\x00";
            SHA256 sha256 = new SHA256Managed ();
            Byte[] bytes = System.Text.Encoding.ASCII.GetBytes (salt + password);
            String hex = BitConverter.ToString (sha256.ComputeHash (bytes)).Replace ("-", String.Empty);
            return (hex.CompareTo (devicePasswordHash) == 0);
        }

        /// <summary>
        /// CalculateCRC uses the ICSharpCode.SharpZipLib library for the CRC32 calulation
        /// which uses the CRC-32-IEEE 802.3 polynomial 0xEDB88320.  This routine requires
        /// stuffing the CRC field with 0's prior to calulation which is stripped out of
        /// sohBytes but persists in the sohBytes in SohPackage.  The NAP harness adheres
        /// to the CRC-MODEL parameters in API Document Section 3.2.2.5.  HP Vendors may choose
        /// their own method as long as the requirements in this section are met.
        /// </summary>
        /// <returns>Boolean</returns>
        private Boolean IsCrcValid (ref Byte[] sohBytes)
        {
            Boolean rc = true;
            UInt32 zero = 0x0;
            // Offset 4 is the Crc field of SohHeader. The stream wraps the same array, so writing
            // four zero bytes here changes sohBytes before the checksum is computed over the whole
            // message.
            sohBinaryWriter.BaseStream.Position = sizeof (Byte) * 4;
            sohBinaryWriter.Write (zero);
            Crc32 crc32 = new Crc32 ();
            crc32.Update (sohBytes);
            // A mismatch throws through ProcessSohException, with the actual and expected values
            // in the message.
            if ((UInt32)crc32.Value == sohHeader.Crc)
            {
                rc = true;
            }
            else
            {
                rc = false;
                String msg = "SoH CRC32 invalid.  Actual: " + crc32.Value +
                             ", Expected: " + sohHeader.Crc;
                ProcessSohException (msg);
            }
            return rc;
        }
        #endregion
    }

    /// <summary>
    /// The explicit offsets follow the wire header byte for byte: version at 0, request code at 1,
    /// response code at 2, reserved at 3, CRC at 4 to 7, size at 8 to 11. Soh reads this struct
    /// from incoming bytes and SohR writes it into a 12-byte array, so moving or resizing a field
    /// changes both formats.
    /// </summary>
    [StructLayout (LayoutKind.Explicit, Size = 4, CharSet = CharSet.Auto)]
    public struct SohHeader
    {
        #region Protected Members
        [FieldOffset (0)]
        private Byte version;
        [FieldOffset (1)]
        private Byte requestEnum;
        [FieldOffset (2)]
        private Byte responseEnum;
        [FieldOffset (3)]
        private Byte reserved;
        [FieldOffset (4)]
        private UInt32 crc;
        [FieldOffset (8)]
        private UInt32 size;
        #endregion

        #region Public Properties
        public Byte Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        public Byte ResponseEnum
        {
            get
            {
                return responseEnum;
            }
            set
            {
                responseEnum = value;
            }
        }

        public Byte RequestEnum
        {
            get
            {
                return requestEnum;
            }
            set
            {
                requestEnum = value;
            }
        }

        public UInt32 Crc
        {
            get
            {
                return crc;
            }
            set
            {
                crc = value;
            }
        }

        public UInt32 Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Reserved field
        /// </summary>
        public Byte Reserved
        {
            get
            {
                return reserved;
            }
            set
            {
                reserved = value;
            }
        }
        #endregion
    }
}
