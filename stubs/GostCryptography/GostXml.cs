// Stand-in for GostCryptography.Xml: XML-DSig and XML-Enc with GOST algorithms. GostSignedXml is
// the framework's SignedXml with the GOST signature/digest URIs registered in CryptoConfig;
// GostEncryptedXml carries GOST 28147-89 session keys by GostKeyTransport.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using GostCryptography.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;

namespace GostCryptography.Xml
{
	public delegate XmlElement GetIdElementDelegate(XmlDocument document, string idValue);

	public class GostSignedXml : SignedXml
	{
		static GostSignedXml()
		{
			GostAlgorithmsRegistration.Register();
		}

		public GostSignedXml() : base() { }

		public GostSignedXml(XmlDocument document) : base(document) { }

		public GostSignedXml(XmlElement element) : base(element) { }

		/// <summary>Finds elements referenced by custom Id attributes (e.g. wsu:Id).</summary>
		public GetIdElementDelegate GetIdElementHandler { get; set; }

		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (GetIdElementHandler != null)
			{
				XmlElement e = GetIdElementHandler(document, idValue);
				if (e != null) return e;
			}
			return base.GetIdElement(document, idValue);
		}
	}

	public class GostEncryptedXml : EncryptedXml
	{
		public const string XmlEncGost28147Url = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147";
		public const string XmlEncGostKeyTransportUrl = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001";

		public GostEncryptedXml() : base() { }

		public GostEncryptedXml(XmlDocument document) : base(document) { }

		public override byte[] GetDecryptionIV(EncryptedData encryptedData, string symmetricAlgorithmUri)
		{
			string uri = symmetricAlgorithmUri ?? (encryptedData.EncryptionMethod != null ? encryptedData.EncryptionMethod.KeyAlgorithm : null);
			if (uri == XmlEncGost28147Url)
			{
				byte[] iv = new byte[8];
				Buffer.BlockCopy(encryptedData.CipherData.CipherValue, 0, iv, 0, 8);
				return iv;
			}
			return base.GetDecryptionIV(encryptedData, symmetricAlgorithmUri);
		}

		/// <summary>Session key for the holder of the public key.</summary>
		public static byte[] EncryptKey(Gost28147SymmetricAlgorithm sessionKey, Gost3410AsymmetricAlgorithmBase publicKey)
		{
			return GostKeyTransport.Wrap(sessionKey.Key, (ECPublicKeyParameters)publicKey.PublicKey);
		}

		public static SymmetricAlgorithm DecryptKey(byte[] keyData, Gost3410AsymmetricAlgorithmBase privateKey)
		{
			byte[] key = GostKeyTransport.Unwrap(keyData, (ECPrivateKeyParameters)privateKey.PrivateKey);
			Gost28147SymmetricAlgorithm alg = new Gost28147SymmetricAlgorithm();
			alg.Key = key;
			return alg;
		}
	}
}

namespace GostCryptography.Cryptography
{
	/// <summary>Namespaces of SOAP/WS-Security signed documents.</summary>
	public static class XmlSignedDocsUtils
	{
		public const string SOAP_NAMESPACE = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string XENC_NAMESPACE = "http://www.w3.org/2001/04/xmlenc#";
		public const string WSSE_NS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public const string WSU_NS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
	}

	public static class RegisterSignedXml
	{
		public const string WSSE_URI = XmlSignedDocsUtils.WSSE_NS;
		public const string WSU_URI = XmlSignedDocsUtils.WSU_NS;
	}

	public static class XmlDocumentSignature
	{
		public const string XML_DSIG_NAMESPACE = "http://www.w3.org/2000/09/xmldsig#";
	}
}
