/*
 * Adds and checks SOAP headers on the current WCF call. Outgoing calls get three headers in one
 * namespace: the caller's token, the product code as Base64 and the host name as Base64. Incoming
 * calls are checked by reading the token header, decrypting it and looking for the expected
 * product code. Every method uses OperationContext.Current, so each must run inside a WCF
 * operation or an OperationContextScope.
 */
using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using static Common.LocksmithLog;
using ICSharpCode.SharpZipLib.Zip;

namespace LocksmithCore
{
    internal static class Helper
    {
        public const string LOCKSMITH = "IPSC";
        public const string TOKEN_NAME = "Token";
        public const string TOKEN_PRODUCT = "ProductCode";
        private const string TOKEN_HOSTNAME = "HostName";
        public const string TOKEN_NAMESPACE_URI = "http://ixvevo.com/ipg/Context/SecurityToken";
        public const string LICENSING_SERVICE_PRODUCT_CODE = "Service Product Code";

        /// <summary>
        /// Looked up once, when the class is first used, so every later header carries that same
        /// name.
        /// </summary>
        private static readonly string clientHostName = Dns.GetHostName();

        public static void AppendSecurityToken(string secreteToken)
        {
            MessageHeader<string> mTokenHeader = new MessageHeader<string>(secreteToken);
            System.ServiceModel.Channels.MessageHeader mSecurityTokenHeader = mTokenHeader.GetUntypedHeader(TOKEN_NAME, TOKEN_NAMESPACE_URI);
            // The header is added only to the current call's outgoing headers.
            OperationContext.Current.OutgoingMessageHeaders.Add(mSecurityTokenHeader);
        }
        public static bool IsValidApplicationIdentity(string ipAddress, ref string secreteCode, string expectedProductCode)
        {
            bool isValid = false;

            // GetHeader throws MessageHeaderException when the token header is absent, so a
            // missing token raises an error instead of returning false.
            string mEncryptedToken = OperationContext.Current.IncomingMessageHeaders.GetHeader<string>(TOKEN_NAME, TOKEN_NAMESPACE_URI);
            string mDecryptedToken = LicensingSecurityProvider.Decrypt(mEncryptedToken, expectedProductCode, ipAddress, secreteCode);
            // On success the ref argument becomes the still-encrypted header text. On failure it
            // keeps the caller's value.
            if (mDecryptedToken != null && mDecryptedToken.Contains(expectedProductCode))
            {
                secreteCode = mEncryptedToken;
                isValid = true;
            }

            return isValid;
        }
        public static void AppendProductCodeHash()
        {
            // The text is encoded as Base64 from UTF-8 bytes, not encrypted.
            string s = Convert.ToBase64String(Encoding.UTF8.GetBytes(LOCKSMITH));
            MessageHeader<string> mProduct = new MessageHeader<string>(s);
            System.ServiceModel.Channels.MessageHeader mProductHeader = mProduct.GetUntypedHeader(TOKEN_PRODUCT, TOKEN_NAMESPACE_URI);
            OperationContext.Current.OutgoingMessageHeaders.Add(mProductHeader);
        }
        public static void AppendClientHostNameHash()
        {
            string s = Convert.ToBase64String(Encoding.UTF8.GetBytes(clientHostName));
            MessageHeader<string> mProduct = new MessageHeader<string>(s);
            System.ServiceModel.Channels.MessageHeader mHostNameHeader = mProduct.GetUntypedHeader(TOKEN_HOSTNAME, TOKEN_NAMESPACE_URI);
            OperationContext.Current.OutgoingMessageHeaders.Add(mHostNameHeader);
        }
    }
}
