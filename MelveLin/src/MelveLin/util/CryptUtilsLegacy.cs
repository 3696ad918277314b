using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace MelveLin.util
{
    /// <summary>
    /// Signing and encryption for the old FNS exchange format, by certificate thumbprints; works
    /// through CryptUtils. Temporary files go to the folder given at construction.
    /// </summary>
    public class CryptUtilsLegacy
    {
        private static CryptUtilsLegacy instance;
        protected string tempPath;

        public CryptUtilsLegacy(string tempPath)
        {
            this.tempPath = tempPath;
            if (instance == null) instance = this;
        }

        public static CryptUtilsLegacy getInstance()
        {
            if (instance == null)
                instance = new CryptUtilsLegacy(Path.GetTempPath());
            return instance;
        }

        public byte[] signFile(byte[] content, string thumbprint)
        {
            SignedCms cms;
            return CryptUtils.sign(content, CryptUtils.getCertFromStore(thumbprint, StoreName.My, StoreLocation.CurrentUser), out cms, true);
        }

        /// <summary>
        /// Throws when the signature does not match the data.
        /// </summary>
        public void verifySignature(byte[] content, byte[] signature)
        {
            SignedCms cms;
            CryptUtils.checkDetachedSignature(content, signature, out cms);
        }

        /// <summary>
        /// Encrypts for the recipient and for the sender, so that the sender can read its own copy.
        /// </summary>
        public byte[] cryptFile(byte[] content, string senderThumbprint, string rcptThumbprint)
        {
            X509Certificate2Collection certs = new X509Certificate2Collection();
            X509Certificate2 rcpt = CryptUtils.findCertByThumb(rcptThumbprint, false);
            if (rcpt == null)
            {
                // the recipient's certificate as registered on its card
                Courier.NET.DB.CourierCert c = Courier.NET.DB.AGenericDBRecord.get<Courier.NET.DB.CourierCert>("CERT_THUMBPRINT=@param1", rcptThumbprint);
                if (c != null) rcpt = c.getX509Certificate();
            }
            if (rcpt == null)
                throw new Exception("Сертификат получателя " + rcptThumbprint + " не найден");
            certs.Add(rcpt);
            certs.Add(CryptUtils.getCertFromStore(senderThumbprint, StoreName.My, StoreLocation.CurrentUser));
            return CryptUtils.encrypt(content, certs);
        }

        public byte[] decryptFile(byte[] content)
        {
            EnvelopedCms ecms;
            return CryptUtils.decrypt(content, null, out ecms);
        }

        /// <summary>
        /// Decrypts with the certificate of the given thumbprint from the user's store.
        /// </summary>
        public byte[] decryptFile(byte[] content, string thumbprint)
        {
            EnvelopedCms ecms;
            X509Certificate2 cert = CryptUtils.getCertFromStore(thumbprint, StoreName.My, StoreLocation.CurrentUser);
            return CryptUtils.decrypt(content, cert == null ? null : new X509Certificate2Collection(cert), out ecms);
        }

        /// <summary>
        /// Thumbprint of the signer's certificate of a detached signature ("" when it carries none).
        /// </summary>
        public string getSignerCertBySignFile(byte[] signature)
        {
            List<X509Certificate2> certs = CryptUtils.getSignerCerts(signature);
            return certs.Count > 0 ? certs[0].Thumbprint : "";
        }
    }
}
