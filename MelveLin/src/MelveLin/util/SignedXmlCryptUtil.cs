/*
 * Signs, verifies, encrypts and decrypts XML with GOST algorithms through the GostCryptography
 * library. setGostProviderType reads the certificate's public-key OID and sets two process-wide
 * values, the static CurrentGOST and GostCryptoConfig.ProviderType; key construction and the
 * algorithm URIs written into signatures both read them, so it must run before either. Signing
 * goes through sign or signPFR into generateXmlSignature, which returns a Signature element for
 * the caller to place. Encryption wraps one session key for each recipient and then rewrites
 * namespace prefixes. Decryption and the checkSignature family each set the provider again before
 * doing their crypto work.
 */
namespace MelveLin.util
{
    using MelveLin.engine;
    using GostCryptography.Asn1.Common;
    using GostCryptography.Cryptography;
    using GostCryptography.Cryptography.GOST2012;
    using GostCryptography.Native;
    using GostCryptography.Xml;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    /// <summary>
    /// All members are static and share CurrentGOST and GostCryptoConfig.ProviderType, so every
    /// caller in the process sees the algorithm choice made by the last call that set them.
    /// </summary>
    public class SignedXmlCryptUtil
    {
        public const string XMLNS_SOAPENV = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string XMLNS_XSD = "http://www.w3.org/2001/XMLSchema";
        public const string XMLNS_XSI = "http://www.w3.org/2001/XMLSchema-instance";

        public const string XMLNS_WSSE = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        public const string XMLNS_WSU = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        public const string XMLNS_DS = "http://www.w3.org/2000/09/xmldsig#";
        public const string XMLNS_XENC = "http://www.w3.org/2001/04/xmlenc#";

        /// <summary>
        /// Declared on the EncryptedData element by fixEncodedDataTag, together with the standard
        /// namespaces above.
        /// </summary>
        public const string XMLNS_SCH = "http://gost34.ibs.ru/WrapperService/Schema";

        /// <summary>
        /// generateXmlSignature picks one signature URI and one digest URI from these pairs by
        /// CurrentGOST: Gost2001 takes the obsolete pair, Gost2012_512 the 512 pair, and any other
        /// value the 256 pair.
        /// </summary>
        public const string XML_DSIG_GOST3410_URL_OBSOLETE = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";
        public const string XML_DSIG_GOST3411_URL_OBSOLETE = "http://www.w3.org/2001/04/xmldsig-more#gostr3411";
        public const string XML_DSIG_GOST3410_2012_256_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256";
        public const string XML_HASH_GOST3411_2012_256_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256";


        public const string XML_DSIG_GOST3410_2012_512_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512";
        public const string XML_HASH_GOST3411_2012_512_URL = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512";




        /// <summary>
        /// Options for EncryptXmlDocument. The default type URI marks the whole element as
        /// encrypted. By default each EncryptedKey carries the sender certificate but not the
        /// recipient's.
        /// </summary>
        public class XmlEncryptionSettings
        {
            /// <summary>
            /// Copied unchanged into EncryptedData.Type. The library's encryption call still
            /// encrypts the element itself, whatever this value says.
            /// </summary>
            public string XmlEncryptionType { set; get; } = "http://www.w3.org/2001/04/xmlenc#Element";
            public bool IsSenderCertAdded { set; get; } = true;
            public bool IsRecipientCertAdded { set; get; }
        }



        /// <summary>
        /// Result of a signature check. IsCorrect starts false and cert starts null, so any early
        /// return that fills in only errMsg reports a failure.
        /// </summary>
        public class XmlSignatureData
        {
            public bool IsCorrect;
            public string XmlSignatureContent;
            public XmlNode XmlSignedNode;
            public X509Certificate2 cert = null;
            public string errMsg;
        }



        /// <summary>
        /// Read by GetPrivateKeyAlgorithm, generateXmlSignature and setProviderType. Overwritten by
        /// setGostProviderType, and reset to Gost2012_256 by checkSignature and parseSignature.
        /// </summary>
        public static GostCryptoConfig.GostType CurrentGOST = GostCryptoConfig.GostType.Gost2012_256;




        /// <summary>
        /// With withWsuId the reference URI becomes "#Id-_" followed by a dashless GUID; without it
        /// the URI is empty, which in XMLDSig refers to the whole document. Either way the
        /// Signature element is returned, not inserted.
        /// </summary>
        public static XmlNode sign(XmlDocument doc, X509Certificate2 cert, bool withWsuId = false, List<Transform> transforms = null, List<XmlNode> objects = null)
        {
            if(withWsuId)
            {
                return generateXmlSignature(doc, cert, Prefix: "Id-", Id: TextUtils.getGUIDNoDashes(), transforms: transforms, objects: objects);

            }
            else
            {
                return generateXmlSignature(doc, cert, transforms: transforms, objects: objects);
            }
        }

        /// <summary>
        /// The enveloped-signature transform comes first so that a Signature placed inside the
        /// signed document is left out of its own digest. Exclusive canonicalization follows,
        /// because a supplied list replaces generateXmlSignature's default transform.
        /// </summary>
        public static XmlNode signPFR(XmlDocument doc, X509Certificate2 cert)
        {
            List<Transform> transforms = new List<Transform>()
            {
                new XmlDsigEnvelopedSignatureTransform(),
                new XmlDsigExcC14NTransform()
            };

            return generateXmlSignature(doc, cert, transforms: transforms);
        }

        /// <summary>
        /// The key class follows CurrentGOST, so setGostProviderType must already have run for this
        /// certificate; Gost2001 and any other value fall to the default branch.
        /// </summary>
        public static AsymmetricAlgorithm GetPrivateKeyAlgorithm(X509Certificate2 certificate)
        {
            var parameters = X509CertificateHelper.GetPrivateKeyInfo(certificate);
            switch (CurrentGOST)
            {
                case GostCryptoConfig.GostType.Gost2012_256:
                    return new Gost3410_2012_256_AsymmetricAlgorithm(parameters);

                case GostCryptoConfig.GostType.Gost2012_512:
                    return new Gost3410_2012_512_AsymmetricAlgorithm(parameters);

                default:
                    return new Gost3410AsymmetricAlgorithm(parameters);
            }
        }

        /// <summary>
        /// Decodes the curve parameters and the public key from the certificate and packs them as a
        /// CryptoAPI blob. The class is chosen by ProviderType, not by CurrentGOST: 77 or 80 gives
        /// the 2012-256 class, 78 or 81 the 2012-512 class, and anything else, such as the 75 set
        /// for Gost2001, the older class.
        /// </summary>
        public static AsymmetricAlgorithm GetPublicKeyAlgorithm(X509Certificate2 certificate)
        {
            var parameters = new GostKeyExchangeParameters();

            // Парсинг только параметров публичного ключа.
            parameters.DecodeParameters(certificate.PublicKey.EncodedParameters.RawData);
            // Парсинг только значения открытого ключа.
            parameters.DecodePublicKey(certificate.PublicKey.EncodedKeyValue.RawData);

            // Импортирование параметров шифрования в структуру, пригодную для CryptoAPI.
            var exportedKeyBlob = CryptoApiHelper_KeyImport.EncodePublicBlob(parameters);

            AsymmetricAlgorithm key = null;
            // These numbers match the ones setProviderType assigns: 77 or 78 for the VipNet
            // setting, 80 or 81 otherwise.
            switch (GostCryptoConfig.ProviderType)
            {
                case 77:
                case 80:
                    key = new Gost3410_2012_256_AsymmetricAlgorithm();
                    (key as Gost3410_2012_256_AsymmetricAlgorithm).ImportCspBlob(exportedKeyBlob);
                    break;
                case 78:
                case 81:
                    key = new Gost3410_2012_512_AsymmetricAlgorithm();
                    (key as Gost3410_2012_512_AsymmetricAlgorithm).ImportCspBlob(exportedKeyBlob);
                    break;

                default:
                    key = new Gost3410AsymmetricAlgorithm();
                    (key as Gost3410AsymmetricAlgorithm).ImportCspBlob(exportedKeyBlob);
                    break;
            }
            return key;
        }

        /// <summary>
        /// Changes process-wide state: CurrentGOST, and through setProviderType the provider
        /// number, except that Gost2001 always gets 75 no matter the configured provider.
        /// </summary>
        public static void setGostProviderType(X509Certificate2 cert)
        {
            RennefenLogger.infoDevMode("Oid открытого ключа: " + cert.PublicKey.Oid.Value);
            // The longer prefix is tested first because it also starts with the shorter one. For
            // example, "1.2.643.7.1.1.1.1" fails this test, passes the next one and selects
            // 2012-256; an OID outside "1.2.643.7.1.1" selects Gost2001.
            if (cert.PublicKey.Oid.Value.StartsWith("1.2.643.7.1.1.1.2"))
            {
                CurrentGOST = GostCryptoConfig.GostType.Gost2012_512; //2012 (512)
                setProviderType();
            }
            else if (cert.PublicKey.Oid.Value.StartsWith("1.2.643.7.1.1"))
            {
                CurrentGOST = GostCryptoConfig.GostType.Gost2012_256; //2012 (256)
                setProviderType();
            }
            else
            {
                CurrentGOST = GostCryptoConfig.GostType.Gost2001;
                GostCryptoConfig.ProviderType = 75;
            }

            RennefenLogger.infoDevMode($"Выбран провайдер: {GostCryptoConfig.ProviderType}, алгоритм ГОСТ {CurrentGOST}");
        }

        /// <summary>
        /// Walks depth-first and sets the prefix on every descendant of parent; parent itself keeps
        /// its prefix.
        /// </summary>
        private static void addPrefixToAllChildren(XmlNode parent, string prefix)
        {
            foreach (XmlNode cNode in parent.ChildNodes)
            {
                cNode.Prefix = prefix;
                addPrefixToAllChildren(cNode, prefix);
            }
        }

        /// <summary>
        /// Resolves reference IDs for GostSignedXml. An empty ID maps to the document root, which
        /// is how an empty reference URI is resolved. Otherwise it scans every element that has a
        /// wsu:Id and returns the first whose value matches exactly; a plain unqualified Id
        /// attribute is never matched, and null comes back when nothing matches.
        /// </summary>
        public static XmlElement GetWsuIdElementStatic(XmlDocument document, string idValue)
        {
            if (string.IsNullOrEmpty(idValue))
            {
                return document.DocumentElement;
            }

            var nm = new XmlNamespaceManager(document.NameTable);
            nm.AddNamespace("wsu", XMLNS_WSU);
            foreach (XmlNode node in document.SelectNodes("//*[@wsu:Id]", nm))
            {
                var element = node as XmlElement;
                if (element != null && element.GetAttribute("Id", XMLNS_WSU) == idValue)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores idValue and always returns the root element.
        /// </summary>
        public static XmlElement GetIdElementRootStatic(XmlDocument document, string idValue)
        {
            return document.DocumentElement;
        }

        [SecurityCritical]
        public static XmlDocument EncryptXmlDocument(XmlElement elementToEncrypt, X509Certificate2 clientCert, X509Certificate2 rcptCert, XmlEncryptionSettings settings)
        {
            return EncryptXmlDocument(elementToEncrypt, clientCert, new List<X509Certificate2>() { rcptCert }, settings);
        }

        /// <summary>
        /// A single Gost28147 session key encrypts the element once, and each recipient gets its
        /// own EncryptedKey holding that session key wrapped with its public key. The wrapping has
        /// to happen inside the using block, because the key is disposed at its end. The document
        /// is changed in place, and its owner document is returned.
        /// </summary>
        [SecurityCritical]
        public static XmlDocument EncryptXmlDocument(XmlElement elementToEncrypt, X509Certificate2 clientCert, List<X509Certificate2> rcptCerts, XmlEncryptionSettings settings)
        {
            var exml = new GostEncryptedXml();
            var doc = elementToEncrypt.OwnerDocument;
            var encryptedData = new EncryptedData();
            encryptedData.Type = settings.XmlEncryptionType;
            // Устанавливаем алгоритм симметричного шифрования.
            encryptedData.EncryptionMethod = new EncryptionMethod("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147");
            encryptedData.KeyInfo = new KeyInfo();

            // Only the first recipient's certificate sets the provider and GOST variant for the
            // whole call; an empty list throws here.
            setGostProviderType(rcptCerts[0]);
            using (var symmetricKey = new Gost28147SymmetricAlgorithm())
            {
                // Passing false encrypts the element together with its tag, not just its content.
                var encryptedBytes = exml.EncryptData(elementToEncrypt, symmetricKey, false);

                foreach(var rcpt in rcptCerts)
                {
                    RennefenLogger.infoDevMode("Добавляем секретный ключ получателя для " + rcpt.Subject);
                    // Шифруем ключ симметричного шифрования с помощью открытого ключа получателя.
                    var encryptedSymmetricKey = GostEncryptedXml.EncryptKey(symmetricKey, (Gost3410AsymmetricAlgorithmBase)rcpt.GetPublicKeyAlgorithm());
                    // Создаем новый ключ типа EncryptedKey для хранения зашифрованного ключа симметричного шифрования.
                    // http://www.w3.org/TR/xmlenc-core/#sec-EncryptedKey

                    var encryptedKey = new EncryptedKey();
                    encryptedKey.CipherData = new CipherData(encryptedSymmetricKey);
                    encryptedKey.EncryptionMethod = new EncryptionMethod("urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001");
                    if (settings.IsSenderCertAdded)
                    {
                        // Without an X509Data clause in any EncryptedKey, GetDecryptionKey never
                        // tries that key, so turning off both settings makes the result
                        // undecryptable by DecryptXml.
                        encryptedKey.KeyInfo.AddClause(new KeyInfoX509Data(clientCert));
                    }
                    if (settings.IsRecipientCertAdded)
                    {
                        encryptedKey.KeyInfo.AddClause(new KeyInfoX509Data(rcpt));
                    }
                    encryptedData.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedKey));
                    encryptedData.CipherData.CipherValue = encryptedBytes;
                }

            }
            // Passing false swaps the whole element for the EncryptedData, which matches the
            // element-level encryption above. The prefix rewrite must follow, because it looks up
            // the EncryptedData that this call inserts.
            GostEncryptedXml.ReplaceElement(elementToEncrypt, encryptedData, false);
            fixEncodedDataTag(doc);
            return doc;
        }




        /// <summary>
        /// Sets the provider from the signing certificate, attaches the private key and the wsu:Id
        /// resolver, builds a KeyInfo holding a wsse:SecurityTokenReference and the certificate,
        /// chooses GOST URIs by CurrentGOST, adds one reference and computes the signature. The
        /// result is the Signature element only; Object elements may be appended to it after
        /// signing.
        /// </summary>
        public static XmlElement generateXmlSignature(XmlDocument document, X509Certificate2 cert, string actorIdURI = "", string Prefix = "", string Id = "", List<Transform> transforms = null, string canonicalization = "http://www.w3.org/2001/10/xml-exc-c14n#", List<XmlNode> objects = null)
        {
            setGostProviderType(cert);
            var signedXml = new GostSignedXml(document);
            signedXml.GetIdElementHandler = new GetIdElementDelegate(GetWsuIdElementStatic);
            signedXml.SigningKey = GetPrivateKeyAlgorithm(cert);

            var KeyInfo = new KeyInfo();
            var secRefXml = document.CreateElement("wsse", "SecurityTokenReference", XMLNS_WSSE);
            var secRefElement = document.CreateElement("wsse", "Reference", XMLNS_WSSE);

            // When actorIdURI is empty, the wsse:Reference gets no URI attribute at all, only
            // ValueType.
            if (!string.IsNullOrEmpty(actorIdURI))
            {
                secRefElement.SetAttribute("URI", "#" + actorIdURI);
            }

            secRefElement.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
            secRefXml.AppendChild(secRefElement);
            var dataElement = new KeyInfoNode(secRefXml);
            KeyInfo.AddClause(dataElement);
            KeyInfo.AddClause(new KeyInfoX509Data(cert));
            signedXml.KeyInfo = KeyInfo;
            
            signedXml.SignedInfo.SignatureMethod = CurrentGOST == GostCryptoConfig.GostType.Gost2001 ? XML_DSIG_GOST3410_URL_OBSOLETE : CurrentGOST == GostCryptoConfig.GostType.Gost2012_512 ? XML_DSIG_GOST3410_2012_512_URL : XML_DSIG_GOST3410_2012_256_URL;
            signedXml.SignedInfo.CanonicalizationMethod = canonicalization;

            // Prefix and Id are joined with an underscore: Prefix "Id-" and Id "abc" give
            // "#Id-_abc". Both empty give "", which GetWsuIdElementStatic maps to the root
            // element.
            var reference = new Reference(string.IsNullOrEmpty(Prefix + Id) ? "" : ("#" + Prefix + "_" + Id));

            reference.DigestMethod = CurrentGOST == GostCryptoConfig.GostType.Gost2001 ? XML_DSIG_GOST3411_URL_OBSOLETE : CurrentGOST == GostCryptoConfig.GostType.Gost2012_512 ? XML_HASH_GOST3411_2012_512_URL : XML_HASH_GOST3411_2012_256_URL;
            // A null list means exclusive canonicalization only. A supplied list fully replaces
            // it, so callers must include canonicalization themselves if they need it.
            if (transforms == null)
            {
                var trE14n = new XmlDsigExcC14NTransform();
                reference.AddTransform(trE14n);
            }
            else
            {
                foreach(Transform tr in transforms)
                {
                    reference.AddTransform(tr);
                }
            }

            signedXml.AddReference(reference);
            // Logs the whole document before the signature is computed, so the Signature element
            // is not in this output.
            RennefenLogger.infoDevMode("=================После добавления референсов===========");
            RennefenLogger.infoDevMode(document.OuterXml);

            signedXml.ComputeSignature();
            var result = signedXml.GetXml();
            // These Object elements are appended after ComputeSignature, so they are outside the
            // references and do not affect SignatureValue. Only each source node's inner XML is
            // copied, not its own tag or attributes.
            if(objects != null)
            {
                foreach(XmlNode dataObject in objects)
                {
                    var dataObject2 = XmlUtil.AppendNode(result, "Object", null);
                    dataObject2.InnerXml = dataObject.InnerXml;
                }

            }

            return result;
        }
            





        /// <summary>
        /// Works only on the first EncryptedData and the first EncryptedKey in the document, found
        /// by tag name. It declares the namespaces on them as attributes and then sets the xenc and
        /// ds prefixes on the encryption and key-info elements by tag name.
        /// </summary>
        public static void fixEncodedDataTag(XmlDocument xml)
        {
            var encDataElement = xml.GetElementsByTagName("EncryptedData")[0] as XmlElement;
            encDataElement.SetAttribute("xmlns:xenc", XMLNS_XENC);
            encDataElement.SetAttribute("xmlns:ds", XMLNS_DS);
            encDataElement.SetAttribute("xmlns:sch", XMLNS_SCH);
            encDataElement.SetAttribute("xmlns:wsse", XMLNS_WSSE);
            encDataElement.SetAttribute("xmlns:wsu", XMLNS_WSU);
            encDataElement.Prefix = "xenc";

            XmlUtil.addPrefixToTag(xml, "EncryptionMethod", "xenc");

            encDataElement = xml.GetElementsByTagName("EncryptedKey")[0] as XmlElement;
            encDataElement.SetAttribute("xmlns:xenc", XMLNS_XENC);
            XmlUtil.addPrefixToTag(xml, "EncryptedKey", "xenc");
            XmlUtil.addPrefixToTag(xml, "CipherData", "xenc");
            XmlUtil.addPrefixToTag(xml, "CipherValue", "xenc");

            XmlUtil.addPrefixToTag(xml, "X509Certificate", "ds");
            XmlUtil.addPrefixToTag(xml, "X509Data", "ds");
            XmlUtil.addPrefixToTag(xml, "KeyInfo", "ds");
        }

        /// <summary>
        /// Produces text such as "Подпись &lt;thumbprint&gt; &lt;errMsg&gt; ОК", with "[Нет
        /// отпечатка]" in place of the thumbprint when no certificate was found.
        /// </summary>
        public static string verboseSignatureData(XmlSignatureData sign)
        {
            var certThu = sign.cert == null ? "[Нет отпечатка]" : sign.cert.Thumbprint;
            return "Подпись " + certThu + " " + sign.errMsg + " " + (sign.IsCorrect ? "ОК" : "Плохо");
        }

        /// <summary>
        /// Whitespace is kept so decrypted content goes back byte for byte. Every EncryptedData in
        /// the xenc namespace is decrypted in turn with a session key unwrapped by the client's
        /// private key, and the whole call throws as soon as one of them has no key the client can
        /// open.
        /// </summary>
        public static string DecryptXml(string document, X509Certificate2 clientCert)
        {
            setGostProviderType(clientCert);
            var xmlDoc = new XmlDocument();
            xmlDoc.PreserveWhitespace = true;
            xmlDoc.LoadXml(document);
            var mgr = new XmlNamespaceManager(xmlDoc.NameTable);
            mgr.AddNamespace("enc", XMLNS_XENC);
            XmlNodeList elementsToDecrypt = xmlDoc.SelectNodes("//enc:EncryptedData", mgr);
            GostEncryptedXml xml = new GostEncryptedXml(xmlDoc);
            if (elementsToDecrypt != null)
            {
                foreach (XmlNode node in elementsToDecrypt)
                {
                    // Load encrypted element
                    XmlElement element = node as XmlElement;

                    EncryptedData encryptedData = new EncryptedData();
                    encryptedData.LoadXml(element);

                    // Find key for decrypting
                    SymmetricAlgorithm symmetricAlgorithm = GetDecryptionKey(xml, encryptedData, clientCert);
                    if (symmetricAlgorithm == null)
                    {
                        throw new Exception("Ключ для расшифрования сообщения не найден.");
                    }

                    // Decrypt XML nodes
                    var clearBytes = xml.DecryptData(encryptedData, symmetricAlgorithm);

                    // Replace encrypted nodes with decrypted data.
                    xml.ReplaceData(element, clearBytes);
                }
            }
            return xmlDoc.OuterXml;
        }

        /// <summary>
        /// Tries the GOST private-key classes one after another, throwing if none fits. It then
        /// walks the EncryptedKey clauses in order and returns the first session key that decrypts.
        /// Recipient certificates are only logged, never compared, so matching is done by trial
        /// decryption.
        /// </summary>
        private static SymmetricAlgorithm GetDecryptionKey(GostEncryptedXml exml, EncryptedData encryptedData, X509Certificate2 clientCert)
        {
            AsymmetricAlgorithm asymmetricAlgorithmKey = clientCert.GetPrivateKeyAlgorithm();

            // Check assymetric key
            Gost3410AsymmetricAlgorithmBase gostAsymmetricAlgorithm = asymmetricAlgorithmKey as Gost3410AsymmetricAlgorithm;
            if (gostAsymmetricAlgorithm == null)
            {
                gostAsymmetricAlgorithm = asymmetricAlgorithmKey as Gost3410_2012_256_AsymmetricAlgorithm;
            }
            if (gostAsymmetricAlgorithm == null)
            {
                gostAsymmetricAlgorithm = asymmetricAlgorithmKey as Gost3410_2012_512_AsymmetricAlgorithm;
            }

            if (gostAsymmetricAlgorithm == null)
            {
                throw new Exception("Не смогли получить закрытый ключ сертификата " + clientCert.Thumbprint);
            }
            IEnumerator enumer = encryptedData.KeyInfo.GetEnumerator();
            while(enumer.MoveNext())
            {
                KeyInfoEncryptedKey infoKey = enumer.Current as KeyInfoEncryptedKey;
                if (infoKey != null)
                {
                    var encryptedKey = infoKey.EncryptedKey;
                    if (encryptedKey != null)
                    {
                        RennefenLogger.info("Реципиент: " + encryptedKey.Recipient);
                        // Only an EncryptedKey whose KeyInfo holds an X509Data clause gets a
                        // decryption attempt.
                        IEnumerator enumer2 = encryptedKey.KeyInfo.GetEnumerator();
                        while (enumer2.MoveNext())
                        {
                            KeyInfoX509Data keyX509Data = enumer2.Current as KeyInfoX509Data;
                            if (keyX509Data != null)
                            {
                                foreach(var thumb in keyX509Data.Certificates)
                                {
                                    RennefenLogger.info("Серт получателя: " + thumb.ToString());
                                }
                                // Decrypt the symmetric key; a key made for another recipient does not open with ours.
                                try
                                {
                                    return GostEncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, gostAsymmetricAlgorithm);
                                }
                                catch (CryptographicException)
                                {
                                    // On failure this leaves the inner loop only, so the outer
                                    // loop goes on to the next EncryptedKey; null is returned once
                                    // all of them fail.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks a WS-Security signature. Reference elements in the wsse namespace are preferred
        /// and those in the ds namespace are the fallback, and an XmlException is thrown when there
        /// are neither. The signed element ID comes from the first ds:Reference URI. The
        /// certificate comes either from an element found by wsu:Id or from the first
        /// ds:X509Certificate in the document.
        /// </summary>
        public static XmlSignatureData checkSignatureWS(XmlDocument signedXml, XmlNode signNode)
        {
            GostSignedXml g = new GostSignedXml(signedXml);
            g.LoadXml((XmlElement)signNode);
            g.GetIdElementHandler = new GetIdElementDelegate(GetWsuIdElementStatic);


            //Блок работы с кастомными идентификаторами
            XmlDocument doc = signNode.OwnerDocument;
            var referenceNodes = doc.GetElementsByTagName("Reference", XMLNS_WSSE);
            if (referenceNodes.Count == 0)
            {
                referenceNodes = doc.GetElementsByTagName("Reference", XMLNS_DS);
            }
            if (referenceNodes.Count == 0)
            {
                throw new XmlException("Не удалось найти список тэгов Reference - скорее всего, файл XML не содержит подписей в ожидаемом формате.");
            }
            // A URI of "#Id-_abc" becomes "Id-_abc", the form GetWsuIdElementStatic compares
            // against wsu:Id.
            string customId = doc.GetElementsByTagName("Reference", XMLNS_DS)[0].Attributes["URI"].Value; //UUID, указывает на элемент, которого мы подписываем
            if(customId.StartsWith("#"))
            {
                customId = customId.Substring(1);
            }
            string x509IdUri = (referenceNodes[0] as XmlElement).GetAttribute("URI");  //Смотрим X509-UUID, если он есть, то сертификат был в заголовке
            // The reported content is the Signature's parent, such as a Security header, or the
            // Signature itself when it has no parent.
            XmlNode sigTopNode = signNode.ParentNode == null ? signNode : signNode.ParentNode;
            XmlSignatureData sigData = new XmlSignatureData() { XmlSignatureContent = sigTopNode.OuterXml, errMsg = "", XmlSignedNode = g.GetIdElement(signedXml, customId) };
            
            X509Certificate2 cert;
            // A URI starting with '#' means the certificate was carried elsewhere in the document
            // under that wsu:Id; any other value falls back to the first inline
            // ds:X509Certificate.
            if (string.IsNullOrEmpty(x509IdUri) || x509IdUri[0] != '#')
            {
                XmlNodeList certNodeList = doc.GetElementsByTagName("X509Certificate", XMLNS_DS);
                if (certNodeList.Count == 0)
                {
                    sigData.errMsg = "Не удалось найти сертификат (тэг X509Certificate)";
                    sigData.IsCorrect = false;
                    return sigData;
                }
                cert = new X509Certificate2(Convert.FromBase64String(certNodeList[0].InnerText));
            }
            else
            {
                var x509Node = g.GetIdElement(doc, x509IdUri.Substring(1));
                if (x509Node == null)
                {
                    sigData.errMsg = "Не удалось найти сертификат (по ссылке " + x509IdUri + ")";
                    sigData.IsCorrect = false;
                    return sigData;
                }
                cert = new X509Certificate2(Convert.FromBase64String(x509Node.InnerText));
            }
            sigData.cert = cert;
            // Unlike checkSignature, this path sets the GOST variant from the signer's certificate
            // before building the public key.
            setGostProviderType(cert);
            AsymmetricAlgorithm key = X509CertificateHelper.GetPublicKeyAlgorithm(cert);
            sigData.IsCorrect = g.CheckSignature(key);
            if (!sigData.IsCorrect) sigData.errMsg = "Не сошелся хэш (подписанный документ изменен после подписи)";

            return sigData;
        }

        /// <summary>
        /// Wraps the bytes in a stream and delegates to the stream overload.
        /// </summary>
        public static XmlSignatureData checkSignature(byte[] signedXml, byte[] signNodeContent = null, bool preserveWhiteSpace = true)
        {
            return checkSignature(new MemoryStream(signedXml), signNodeContent, preserveWhiteSpace);
        }

        // используется при сверке конвертов ЭДО, по стриму
        public static XmlSignatureData checkSignature(Stream signedXmlStream, byte[] signNodeContent = null, bool preserveWhiteSpace = true)
        {
            XmlDocument xmlDo = new XmlDocument();
            xmlDo.PreserveWhitespace = preserveWhiteSpace;
            xmlDo.Load(signedXmlStream);
            // The signature embedded in the document wins. signNodeContent is parsed as UTF-8
            // without preserved whitespace, and only when no Signature element is found inside the
            // document.
            XmlNode signNode = XmlUtil.getFirstSubnodeByTagLocalName(xmlDo.DocumentElement, "Signature");
            if (signNode == null && signNodeContent != null)
            {
                XmlDocument sndoc = new XmlDocument();
                sndoc.PreserveWhitespace = false;
                sndoc.LoadXml(System.Text.Encoding.UTF8.GetString(signNodeContent));
                signNode = sndoc.DocumentElement;
            }

            return checkSignature(xmlDo, signNode);
        }
        /// <summary>
        /// Always resets to 2012-256 and the configured provider, whatever the certificate says.
        /// The certificate comes from the first X509Certificate under the signature, or else from
        /// the first X509Data in the parsed KeyInfo. With no certificate it returns IsCorrect false
        /// and an error message, without throwing.
        /// </summary>
        public static XmlSignatureData checkSignature(XmlDocument signedXml, XmlNode signNode = null)
        {
            CurrentGOST = GostCryptoConfig.GostType.Gost2012_256; 
            setProviderType();
            if (signNode == null)
            {
                signNode = XmlUtil.getFirstSubnodeByTagLocalName(signedXml.DocumentElement, "Signature");
            }
            if (signNode == null)
            {
                return new XmlSignatureData() { IsCorrect = false, errMsg = "Не удалось найти подпись (тэг Signature)" };
            }
            XmlDocument doc = signNode.OwnerDocument;
            


            var certNode = signNode.SelectSingleNode(".//*[local-name()='X509Certificate']");
            X509Certificate2 cert = certNode == null ? null : new X509Certificate2(Convert.FromBase64String(certNode.InnerText));
            // XmlSignedNode is the root of the signature's own document, which is the external
            // document when the signature came from signNodeContent.
            XmlSignatureData sigData = new XmlSignatureData() { XmlSignatureContent = signNode.OuterXml, errMsg = "", XmlSignedNode = doc.DocumentElement, cert = cert };
            GostSignedXml g = new GostSignedXml(signedXml);
            g.LoadXml(signNode as XmlElement);
            if(cert == null)
            {
                var x509node = g.KeyInfo.OfType<KeyInfoX509Data>().FirstOrDefault();
                cert = x509node == null || x509node.Certificates == null || x509node.Certificates.Count == 0 ? null : x509node.Certificates[0] as X509Certificate2;
                sigData.cert = cert;
            }

            if (cert != null)
            {
                sigData.IsCorrect = g.CheckSignature(cert.GetPublicKeyAlgorithm());
                if (!sigData.IsCorrect) sigData.errMsg = "Не сошелся хэш (подписанный документ изменен после подписи)";
            }
            else
            {
                sigData.errMsg = "Не удалось извлечь информацию о сертификате подписанта из SignedXml";
            }
            return sigData;
        }
        

        /// <summary>
        /// Reads the first X509Certificate under the signature into a result without checking the
        /// signature, so IsCorrect stays false.
        /// </summary>
        public static XmlSignatureData parseSignature(XmlNode signNode)
        {
            CurrentGOST = GostCryptoConfig.GostType.Gost2012_256;
            setProviderType();
            XmlDocument doc = signNode.OwnerDocument;
            XmlDocument sigDoc = signNode == null ? doc : signNode.OwnerDocument;

            var certNode = signNode.SelectSingleNode(".//*[local-name()='X509Certificate']");
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certNode.InnerText));
            XmlSignatureData sigData = new XmlSignatureData() { XmlSignatureContent = signNode.OuterXml, errMsg = "", XmlSignedNode = sigDoc.DocumentElement, cert = cert };
            GostSignedXml g = new GostSignedXml(doc);
            g.LoadXml(signNode as XmlElement);

            return sigData;
        }

       




        /// <summary>
        /// Reads the Cryptography/ProviderType setting, defaulting to "CryptoPro". A
        /// case-insensitive "VipNet" gives 78 for Gost2012_512 and 77 otherwise; any other value
        /// gives 81 or 80. CurrentGOST must be set before this is called.
        /// </summary>
        public static void setProviderType()
        {
            // Правильно: настройки ГОСТ брать из генерика
            string provType = GenericArmEngine.getGenericEngineInstance().getSetting("Cryptography", "ProviderType", "CryptoPro");
            if(provType.Equals("VipNet", StringComparison.OrdinalIgnoreCase))
            {
                GostCryptoConfig.ProviderType = CurrentGOST == GostCryptoConfig.GostType.Gost2012_512 ? 78 : 77;
            }
            else
            {
                GostCryptoConfig.ProviderType = CurrentGOST == GostCryptoConfig.GostType.Gost2012_512 ? 81 : 80;
            }

        }
    }
}
