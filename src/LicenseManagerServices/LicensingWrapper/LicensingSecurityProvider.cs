/*
 * Provides string encryption and decryption for licensing data, plus a data holder for license
 * status and an exception type for the wrapper layers. Encrypt and Decrypt both build an AES key
 * from three strings through GenerateKey, then derive the IV from that key and the security code
 * through GenerateIV. Decryption only succeeds when it is given the same product code, the same
 * second string (the client key used at encryption) and the same security code. Both methods catch
 * every exception, write its message to the event log and return null instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LocksmithCore
{
	
	#region LicensingSecurityProvider
	/// <summary>
	/// Holds no state, so every call derives its key and IV afresh from its arguments.
	/// </summary>
	internal static class LicensingSecurityProvider
	{
		/// <summary>
		/// Encrypts text with a key.
		/// </summary>
		/// <param name="text">The text to encrypt.</param>
		/// <param name="productCode">Software product name or code.</param>
		/// <param name="clientRegKey">Client machine identification key.</param>
		/// <param name="securityCode">Security code that drives the encryption process.</param>
		/// <returns>The encrypted string.</returns>
		internal static string Encrypt(string text, string productCode, string clientRegKey, string securityCode)
		{
			// Stays null on invalid arguments or on any failure, so callers must check for null.
			string encryptedText = null;
			Trace.WriteLine(String.Format("Encrypt() - Text = {0} ProductCode = {1} clientRegKey = {2}", text, productCode, clientRegKey));
			try
			{
				if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(productCode) && !string.IsNullOrEmpty(clientRegKey) && !string.IsNullOrEmpty(securityCode))
				{
					using (AesCryptoServiceProvider cryptoAlg = new AesCryptoServiceProvider())
					{
						// GenerateKey returns 24 bytes, which sets AES to a 192-bit key.
						cryptoAlg.Key = GenerateKey(productCode, clientRegKey, securityCode);
						// The IV depends only on the key and the security code, so the same text
						// and inputs always yield the same Base64 output.
						cryptoAlg.IV = GenerateIV(cryptoAlg.Key, securityCode);

						var encryptor = cryptoAlg.CreateEncryptor(cryptoAlg.Key, cryptoAlg.IV);
						using (var ms = new MemoryStream())
						using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
						{
							// Disposing the writer also closes the CryptoStream, which writes the
							// final padded block; ms must be read only after this block ends.
							using (var sw = new StreamWriter(cs))
							{
								sw.Write(text);
								sw.Flush();
							}
							// MemoryStream.ToArray still works after the stream is closed, so the
							// complete ciphertext is returned as Base64.
							encryptedText = Convert.ToBase64String(ms.ToArray());
						}
					}
				}
				else
				{
					Trace.WriteLine("Couldn't encrypt the text. Invalid arguments passed.");
				}
			}
			catch (Exception cryptExp)
			{
				EventLog.WriteEntry("Client", cryptExp.Message);
			}

			Trace.WriteLine("EncryptedText = " + encryptedText);
			return encryptedText;
		}

		/// <summary>
		/// Reverses Encrypt; ipAddress must equal the clientRegKey given at encryption, or the
		/// derived key differs.
		/// </summary>
		internal static string Decrypt(string encryptedText, string productCode, string ipAddress, string securityCode)
		{
			string decryptedText = null;
			Trace.WriteLine(String.Format("Decrypt() - EncryptedText = {0} ProductCode = {1} IPAddress = {2}", encryptedText, productCode, ipAddress));
			try
			{
				// Unlike Encrypt, an empty productCode is accepted here; only null is rejected.
				if (!string.IsNullOrEmpty(encryptedText) && productCode != null && !string.IsNullOrEmpty(ipAddress) && !string.IsNullOrEmpty(securityCode))
				{
					using (AesCryptoServiceProvider cryptoAlg = new AesCryptoServiceProvider())
					{
						cryptoAlg.Key = GenerateKey(productCode, ipAddress, securityCode);
						cryptoAlg.IV = GenerateIV(cryptoAlg.Key, securityCode);

						// Input that is not valid Base64 throws FormatException here, and the
						// catch turns it into a null result.
						byte[] cipherData = Convert.FromBase64String(encryptedText);

						var decryptor = cryptoAlg.CreateDecryptor(cryptoAlg.Key, cryptoAlg.IV);
						using (var ms = new MemoryStream(cipherData))
						using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
						using (var sr = new StreamReader(cs))
						{
							// A mismatched key or corrupted data typically fails padding removal
							// and throws here, which the catch below also turns into null.
							decryptedText = sr.ReadToEnd();
						}
					}
				}
				else
				{
					Trace.WriteLine("Couldn't decrypt the text. Invalid arguments passed.");
				}
			}
			catch (Exception cryptExp)
			{
				EventLog.WriteEntry("Client", cryptExp.Message);
			}

			Trace.WriteLine("DecryptedText = " + decryptedText);
			return decryptedText;
		}

		/// <summary>
		/// Compute key for product, client and security code 
		/// values.
		/// </summary>
		/// <param name="productCode">Software product name or code.</param>
		/// <param name="strKey">Client machine identification key.</param>
		/// <param name="securityCode">Security code value.</param>
		/// <returns>Returns key value of 24 bytes as a byte array.</returns>
		static byte[] GenerateKey(string productCode, string strKey, 
			string securityCode)
		{
			// Builds a 24-byte key from three 20-byte SHA-1 hashes, one each of the product code,
			// the client key and the security code.
			byte[]  cryptoKey = new byte[24];
			using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
			{
				byte[] hashArray1 = sha1.ComputeHash(Encoding.UTF8.GetBytes(productCode));
				byte[] hashArray2 = sha1.ComputeHash(Encoding.UTF8.GetBytes(strKey));
				byte[] hashArray3 = sha1.ComputeHash(Encoding.UTF8.GetBytes(securityCode));
				
				for (int i = 0; i < hashArray1.Length; i++) 
				{
               // Mixes each byte as (security XOR product) OR client; because of the OR, every bit
               // set in the client hash is set in the mixed byte.
               hashArray1[i] = (byte) ((hashArray3[i] ^ hashArray1[i]) | hashArray2[i]);
            } 
            // Key layout: bytes 0–3 are mixed bytes 4–7, bytes 4–19 are raw security-hash bytes
            // 0–15, and bytes 20–23 are mixed bytes 9–12.
            Buffer.BlockCopy(hashArray1, 4, cryptoKey, 0, 4); 
            Buffer.BlockCopy(hashArray3, 0, cryptoKey, 4, 16); 
            Buffer.BlockCopy(hashArray1, 9, cryptoKey, 20, 4);
			}
			return cryptoKey;
		}

		// Helper function to generate the cipher initialization vector 
      // based on the symetric key and the secirity value. 
      static byte[] GenerateIV(byte[] key, string securityCode) 
      { 
         // Derives a 16-byte IV from the SHA-1 hash of the security code masked by the key.
         byte[] iv = new byte[16]; 
         
         using (SHA1CryptoServiceProvider sha1 = 
            new SHA1CryptoServiceProvider()) 
         { 
            byte[] hashArray = 
               sha1.ComputeHash(Encoding.UTF8.GetBytes(securityCode)); 
 
            int hashLength = hashArray.Length; 
             for (int i = 0; i < hashLength; i++) 
            {
               // Reads the key backwards from key[20] to key[1]; for i = 0 this is key[20], which
               // is mixed byte 9, then ORs in the index 0–19.
               hashArray[i] = (byte) ((hashArray[i] & key[hashLength - i]) | i);
            }
            Buffer.BlockCopy(hashArray, 0, iv, 0, 16); 
            // Uses only the first 16 of the 20 processed bytes, in reverse order.
            Array.Reverse(iv);
         } 
         return iv; 
      } 
    }

	
	#endregion
	#region LicenseData
	/// <summary>
	/// Utility class to package license information so that it can be stored and / or 
	/// passed to the client control
	/// </summary>
	public class LicenseData
	{
		public string currentFeatureName = string.Empty;
		public int numberDaysUntilLicenseExpire;
		public int numberLicensesAssigned = -1;
		public int numberLicensesAvailable = -1;
		public int numberLicensesTotal = -1;
		public bool connectionStatusOk;
		
		public DateTime lastTimeConnectedToLicenseServer = DateTime.MaxValue;
		public string serverSecurityToken = string.Empty;
		public string clientSecurityToken = string.Empty;
		public string licenseSession = string.Empty;


		/// <summary>
		/// Leaves the three seat counts at -1, the strings empty and the last connection time at
		/// DateTime.MaxValue.
		/// </summary>
		public LicenseData()
		{
		}
		/// <summary>
		/// Takes seatsAvailable before seatsAssigned, so callers must match this order rather than
		/// the order the fields are declared in.
		/// </summary>
		public LicenseData(string activeFeatue, 
			string serverToken, 
			string clientToken, 
			string session, 
			bool connectionStatus, 
			DateTime connectTime, 
			int seatsAvailable, 
			int seatsAssigned, 
			int seatsTotal,
			int daysToExpire)
		{
			this.currentFeatureName = activeFeatue;
			this.serverSecurityToken = serverToken;
			this.clientSecurityToken = clientToken;
			this.licenseSession = session;
			this.connectionStatusOk = connectionStatus;
			this.lastTimeConnectedToLicenseServer = connectTime;
			this.numberLicensesAvailable = seatsAvailable;
			this.numberLicensesAssigned = seatsAssigned;
			this.numberLicensesTotal = seatsTotal;
			this.numberDaysUntilLicenseExpire = daysToExpire;
		}

		/// <summary>
		/// Produces a single-line summary of every field for tracing.
		/// </summary>
		public string DebugString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("License data:  ");
			sb.Append(" -Feature: ").Append(currentFeatureName);
			sb.Append(" -Expires in: ").Append(numberDaysUntilLicenseExpire);
			sb.Append(" -# Assigned: ").Append(numberLicensesAssigned);
			sb.Append(" -# Available: ").Append(numberLicensesAvailable);
			sb.Append(" -# Total: ").Append(numberLicensesTotal);
			sb.Append(" -Session: ").Append(licenseSession);
			sb.Append(" -Client security token: ").Append(clientSecurityToken);
			sb.Append(" -Server security token: ").Append(serverSecurityToken);
			sb.Append(" -Connection status ok: ").Append(connectionStatusOk.ToString());
			sb.Append(" -When: ").Append(currentFeatureName);
			sb.Append(" -Feature: ").Append(currentFeatureName);
			// The date format uses hh, a 12-hour clock with no AM/PM marker.
			sb.Append(" -Feature: ").Append(lastTimeConnectedToLicenseServer.ToString("M/d/yy hh:mm"));
			
			return sb.ToString(); // debug string
		}
	}

	#endregion
	#region LicensingWrapperException
	/// <summary>
	/// Wraps exceptions for the license wrapper layers.
	/// </summary>
	public class LicensingWrapperException : ApplicationException
	{
		public LicensingWrapperException() : base() {}
		public LicensingWrapperException(string message)
			: base(message)
		{			
		}
		/// <summary>
		/// Keeps the original exception as InnerException so the underlying cause is not lost.
		/// </summary>
		public LicensingWrapperException(string message, Exception innerException)
			: base(message, innerException)
		{			
		}
	}

	#endregion
	
}
