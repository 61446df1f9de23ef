/*
 * Builds the binary SoHR reply to a parsed SoH. Init copies the version from the incoming header
 * held in NapPackageInfo and sets the response code. It then marshals the header into a 12-byte
 * array. GetBytes copies that array, writes its length into the Size field, and fills in a CRC32
 * computed with the CRC field zeroed. Init must run before GetBytes, and failures are logged and
 * thrown as SohrException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ICSharpCode.SharpZipLib.Checksum;
using Common;

namespace LocksmithCore
{
    public class SohrException : Exception
    {
        public SohrException ()
        {
        }

        public SohrException (string message) :
            base (message)
        {
        }

        public SohrException (string message, Exception innerException) :
            base (message, innerException)
        {
        }
    }

    public class SohR : IDisposable
    {
        /// <summary>
        /// Its fields have the same types as the entries Soh reads: a UInt16 OID, a UInt16 byte
        /// count and the raw bytes.
        /// </summary>
        public struct SohrString
        {
            public UInt16 OID;
            public UInt16 Length;
            public Byte[] Value;
        }


        IList<SohrString> sohrStrings = new List<SohrString> ();

        /// <summary>
        /// This is the length of the header Init writes and of every array GetBytes returns. The
        /// two offsets below point to the Size and CRC fields inside it, which match the SohHeader
        /// field offsets.
        /// </summary>
        const Int32 FIXED_SECTION_LENGTH = 12;
        static Int32 SOHR_SIZE_FIELD_OFFSET = 8;
        static Int32 SOHR_CRC_FIELD_OFFSET = 4;

        NapPackageInfo napPackageInfo;
        /// <summary>
        /// Init fills this array. GetBytes copies from it and never writes to it, so every GetBytes
        /// call starts with a zero CRC and a zero Size.
        /// </summary>
        Byte[] fixedPayload;
        Byte[] sohrBytes;
        Int32 sohrResponseEnum;
        MemoryStream memoryStream;
        BinaryWriter sohrBinaryWriter;
        BinaryReader sohrBinaryReader;

        #region Public Propeties

        public BinaryReader SohRBinaryReader
        {
            get
            {
                return sohrBinaryReader;
            }
        }

        public BinaryWriter SohRBinaryWriter
        {
            get
            {
                return this.sohrBinaryWriter;
            }
        }

        public MemoryStream MemoryStream
        {
            get
            {
                return memoryStream;
            }
        }

        public IList<SohrString> SohrStrings
        {
            get
            {
                return sohrStrings;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for SOHR.
        /// </summary>
        public SohR ()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Common handler for exceptions.  All exceptions
        /// will be come SohrExceptions.
        /// </summary>
        public void ProcessSohrException (Exception e)
        {
            LocksmithLog.ServiceLogger.Error( e.ToString(), e );
            throw new SohrException (e.Message, e);
        }

        public void ProcessSohrException (string msg)
        {
            SohrException sohrException = new SohrException (msg);
            LocksmithLog.ServiceLogger.Error (sohrException.Message, sohrException);
            throw sohrException;
        }

        /// <summary>
        /// Constructor of SoHR from an incoming SoH.
        /// </summary>
        /// <param name="napPackageInfoIn">NAP Package Information</param>
        /// <param name="responseEnumIn">Response Enum</param>
        public void Init (NapPackageInfo napPackageInfoIn, Int32 responseEnumIn)
        {
            napPackageInfo = napPackageInfoIn;
            sohrResponseEnum = responseEnumIn;
            // RequestEnum and Reserved stay at their default of 0. Crc and Size are set to zero
            // here and only get their values in GetBytes.
            SohHeader sohrHeader = new SohHeader ();
            // Fill in the NAP Package info
            sohrHeader.Version = napPackageInfo.SohHeader.Version;
            // In the default unchecked context the cast keeps only the low byte. For example, a
            // responseEnumIn of 300 is stored as 44.
            sohrHeader.ResponseEnum = (Byte)sohrResponseEnum;
            sohrHeader.Crc = 0x0;
            sohrHeader.Size = 0x0;
            if (DataConstants.inDebugMode)
            {
                LocksmithLog.ServiceLogger.Debug("SohR - Init - Header Info:");
                LocksmithLog.ServiceLogger.Debug(" - version: " + sohrHeader.Version);
                LocksmithLog.ServiceLogger.Debug(" - response enum: " + sohrHeader.ResponseEnum);
            }
            // Stuff header info into byte array
            this.fixedPayload = new Byte[FIXED_SECTION_LENGTH];
            // Pinning keeps the array from moving while StructureToPtr writes the struct's bytes
            // into it. fDeleteOld is false because the array held no earlier structure.
            GCHandle handle = GCHandle.Alloc (fixedPayload, GCHandleType.Pinned);
            Marshal.StructureToPtr (sohrHeader, handle.AddrOfPinnedObject (), false);
            handle.Free ();
            try
            {
                memoryStream = new MemoryStream (fixedPayload);
                sohrBinaryReader = new System.IO.BinaryReader (memoryStream);
                sohrBinaryWriter = new System.IO.BinaryWriter (memoryStream);
            }
            catch (ArgumentNullException e)
            {
                ProcessSohrException (e);
            }
            catch (ArgumentException e)
            {
                ProcessSohrException (e);
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose ()
        {
            if (memoryStream != null)
            {
                memoryStream.Dispose ();
            }
            if (sohrBinaryReader != null)
            {
                sohrBinaryReader.Dispose ();
            }
            if (sohrBinaryWriter != null)
            {
                sohrBinaryWriter.Dispose ();
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Generate SoHR
        /// </summary>
        /// <returns>SoHR as a byte array</returns>
        public Byte[] GetBytes ()
        {
            try
            {
                this.sohrBytes = new Byte[FIXED_SECTION_LENGTH];
                // If Init was not called, fixedPayload is null and BlockCopy throws
                // ArgumentNullException. The outer ArgumentException clause turns that into a
                // SohrException.
                Buffer.BlockCopy (fixedPayload, 0, sohrBytes, 0, FIXED_SECTION_LENGTH);
                try
                {
                    // These streams replace the ones Init created and wrap sohrBytes, so the
                    // writes below change the returned array directly.
                    memoryStream = new MemoryStream (sohrBytes);
                    sohrBinaryReader = new System.IO.BinaryReader (memoryStream);
                    sohrBinaryWriter = new System.IO.BinaryWriter (memoryStream);
                }
                catch (ArgumentNullException e)
                {
                    ProcessSohrException (e);
                }
                catch (ArgumentException e)
                {
                    ProcessSohrException (e);
                }
                // Update Size field: UInt32
                sohrBinaryWriter.BaseStream.Position = SOHR_SIZE_FIELD_OFFSET;
                // Size is always 12 here, because sohrBytes has that fixed length.
                sohrBinaryWriter.Write ((UInt32)sohrBytes.Length);
                // Stuff the CRC with x0 for re-calculation, we never parse the incoming CRC ... ever!
                sohrBinaryWriter.BaseStream.Position = SOHR_CRC_FIELD_OFFSET;
                UInt32 zero = 0x0;
                sohrBinaryWriter.Write (zero);
                // Calculate the CRC of the SoHR and write it into the CRC field
                Crc32 crc32 = new Crc32 ();
                // The CRC covers all 12 bytes with its own field zeroed and is then written back
                // at offset 4. A receiver that zeroes the field and recomputes gets the same
                // value.
                crc32.Update (sohrBytes);
                sohrBinaryWriter.BaseStream.Position = SOHR_CRC_FIELD_OFFSET;
                sohrBinaryWriter.Write ((UInt32)crc32.Value);
            }
            catch (ArgumentOutOfRangeException e)
            {
                ProcessSohrException (e);
            }
            catch (ArrayTypeMismatchException e)
            {
                ProcessSohrException (e);
            }
            catch (RankException e)
            {
                ProcessSohrException (e);
            }
            catch (InvalidCastException e)
            {
                ProcessSohrException (e);
            }
            catch (ArgumentException e)
            {
                ProcessSohrException (e);
            }
            // The caller gets the same array the MemoryStream property now wraps, so later writes
            // through SohRBinaryWriter change it.
            return this.sohrBytes;
        }
        #endregion
    }
}
