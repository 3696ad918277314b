/*
 * Describes one digital signature: the file name, the signer's role, the raw signature bytes and
 * the signing certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace MelveLin.transport
{
    /// <summary>
    /// Контракт цифровой подписи
    /// </summary>
    public interface IDigitalSignInfo
    {
        String  FileName       { get; set; }
        
        X509Certificate2 getSignCert();
        
        String Role           { get; set; }
        
        Byte[] SignData       { get; set; }
    }
}
