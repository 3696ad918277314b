/*
 * A signature record whose SignData holds an XML-DSig Signature element; its signing certificate
 * is the one SignedXmlCryptUtil parses from that element, which is loaded with no XML resolver.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport.pfredo
{
    public class SignedXmlSignInfo: DigitalSignInfo
    {
        public override X509Certificate2 getSignCert() {
            XmlDocument sigXml = new XmlDocument();
            sigXml.XmlResolver = null;
            sigXml.Load(new MemoryStream(SignData));
            SignedXmlCryptUtil.XmlSignatureData xsigdata = SignedXmlCryptUtil.parseSignature(sigXml.DocumentElement);
            return xsigdata.cert;
        }
    }
}
