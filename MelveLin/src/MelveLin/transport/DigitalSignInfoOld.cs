using System;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Signature file of the old container format (".sgn"); its data is checked as a whole by
    /// CryptUtilsLegacy, the certificate is not read from it.
    /// </summary>
    public class DigitalSignInfoOld : IDigitalSignInfo
    {
        public DigitalSignInfoOld(MemoryFile file)
        {
            FileName = file.FileName;
            SignData = file.Content;
            Role = "";
        }

        public string FileName { get; set; }

        public string Role { get; set; }

        public byte[] SignData { get; set; }

        public X509Certificate2 getSignCert()
        {
            return null;
        }
    }
}
