/*
 * Checks the XML signature of stored documents of this document type. It reads the document's
 * ".soap" file from the file store, loads it as XML, verifies the first Signature element, and
 * returns the signer's certificate. When asked, it also has the engine check that certificate.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO
{
    public class FSSEDOSignDocPlugin : SignFSSDocPlugin
    {
        protected override void init()
        {
            // Sets the document type string this plugin handles.
            docType = "ФССЭДО";
        }
        public override Stream getSignedContentStream(CourierSignature sign)
        {
            // Opens the stored file named after the document's filename plus ".soap", under the
            // signature's document id.
            return CourierEngine.Instance.getFileStore().readStream(sign.DocId, document.filename + ".soap", true);
        }

        public override X509Certificate2 checkSignatureAndVerboseCert(CourierSignature sign, bool checkCertValidity)
        {
            X509Certificate2 cert = null;
            using (Stream stream = getSignedContentStream(sign))
            {
                if (stream == null)
                    throw new Exception("Не удалось получить содержимое документа для проверки");

                XmlDocument doc1 = new XmlDocument();
                doc1.Load(stream);
                // Takes the first element named Signature in any namespace.
                XmlNode signatureNode = doc1.GetElementsByTagName("Signature", "*")[0];
                SignedXmlCryptUtil.XmlSignatureData xsd = SignedXmlCryptUtil.checkSignatureWS(doc1, signatureNode);
                if (!xsd.IsCorrect)
                {
                    using (Stream stream1 = getSignedContentStream(sign))
                    {
                        xsd = SignedXmlCryptUtil.checkSignatureWS(doc1, signatureNode);
                    }
                }
                cert = xsd.cert;
                // A failed check throws with the checker's message, so the certificate is returned
                // only for a correct signature.
                if (!xsd.IsCorrect)
                    throw new Exception(xsd.errMsg);
            }

            // The certificate check runs only after the signature has been verified.
            if (checkCertValidity)
                ((GenericArmEngine)CourierEngine.Instance).checkCertificate(cert, false);

            return cert;
        }
    }
}
