using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// A detached CMS signature of a document in a transport container, with the signer's role
    /// and the name of its file in the container.
    /// </summary>
    public class DigitalSignInfo : IDigitalSignInfo
    {
        public DigitalSignInfo()
        {
        }

        public DigitalSignInfo(byte[] signData, string role, string fileName)
        {
            SignData = signData;
            Role = role;
            FileName = fileName;
        }

        public string FileName { get; set; }

        public string Role { get; set; }

        public byte[] SignData { get; set; }

        /// <summary>
        /// The signer's certificate carried in the signature, or null when there is none.
        /// </summary>
        public virtual X509Certificate2 getSignCert()
        {
            List<X509Certificate2> certs = CryptUtils.getSignerCerts(SignData);
            return certs.Count > 0 ? certs[0] : null;
        }

        /// <summary>
        /// Throws when the signature does not match the content.
        /// </summary>
        public virtual void checkSignature(byte[] content)
        {
            System.Security.Cryptography.Pkcs.SignedCms cms;
            CryptUtils.checkDetachedSignature(content, SignData, out cms);
        }
    }
}
