// Stand-in SFR gateway: the fund's signature on its replies (ELN, OKVED, SEDO). A test GOST R 34.10-2012
// (256) certificate "СФР (заглушка шлюза)" is made on the first start and kept in the data folder
// (fund.cer, its key in keys/); the reply's Body gets wsu:Id and is signed as the fund's gateways do:
// WS-Security header with the certificate as BinarySecurityToken and an XML-DSig signature (exc-c14n,
// GOST 34.11-2012). To have the program accept these replies, fund.cer is added to the fund's
// (mail server's) card with the ELN/OKVED/SEDO rights.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using GostCryptography.Cryptography;
using GostCryptography.Xml;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace StubServers.Gateway
{
	public class Signer
	{
		private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		private const string Actor = "http://eln.fss.ru/actor/fss/ca/fss";

		public readonly X509Certificate2 Certificate;

		public Signer(string root)
		{
			Environment.SetEnvironmentVariable("GOST_KEYS_DIR", Path.Combine(root, "keys"));
			string certFile = Path.Combine(root, "fund.cer");
			if (File.Exists(certFile))
				Certificate = new X509Certificate2(File.ReadAllBytes(certFile));
			if (Certificate == null || !GostKeyContainer.Exists(Certificate.Thumbprint))
			{
				Certificate = makeCertificate();
				File.WriteAllBytes(certFile, Certificate.Export(X509ContentType.Cert));
			}
			Console.WriteLine("fund's signing certificate " + Certificate.Thumbprint + " (" + certFile + ")");
		}

		private static X509Certificate2 makeCertificate()
		{
			SecureRandom random = new SecureRandom();
			var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetB;
			var domain = new ECGost3410Parameters(new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid, RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null);
			ECKeyPairGenerator gen = new ECKeyPairGenerator("ECGOST3410");
			gen.Init(new ECKeyGenerationParameters(domain, random));
			AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
			X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
			X509Name name = new X509Name("CN=СФР (заглушка шлюза),O=Социальный фонд России");
			cg.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			cg.SetIssuerDN(name);
			cg.SetSubjectDN(name);
			cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			cg.SetNotAfter(DateTime.UtcNow.AddYears(5));
			cg.SetPublicKey(pair.Public);
			var bc = cg.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private));
			X509Certificate2 cert = new X509Certificate2(bc.GetEncoded());
			GostKeyContainer.Save(cert, pair.Private);
			return cert;
		}

		private static XmlElement wsuId(XmlDocument document, string id)
		{
			XmlNamespaceManager nm = new XmlNamespaceManager(document.NameTable);
			nm.AddNamespace("wsu", Wsu);
			foreach (XmlNode n in document.SelectNodes("//*[@wsu:Id]", nm))
				if (((XmlElement)n).GetAttribute("Id", Wsu) == id)
					return (XmlElement)n;
			return null;
		}

		/// <summary>Signs the Body of a reply envelope (its Header must exist).</summary>
		public void Sign(XmlDocument reply, XmlElement header, XmlElement body)
		{
			string bodyId = "fss_" + Guid.NewGuid().ToString("N");
			body.SetAttribute("xmlns:wsu", Wsu);
			body.SetAttribute("Id", Wsu, bodyId);

			GostSignedXml signed = new GostSignedXml(reply);
			signed.GetIdElementHandler = wsuId;
			signed.SigningKey = X509CertificateHelper.GetPrivateKeyAlgorithm(Certificate);
			KeyInfo keyInfo = new KeyInfo();
			XmlElement tokenRef = reply.CreateElement("wsse", "SecurityTokenReference", Wsse);
			XmlElement reference = reply.CreateElement("wsse", "Reference", Wsse);
			reference.SetAttribute("URI", "#" + Actor);
			reference.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
			tokenRef.AppendChild(reference);
			keyInfo.AddClause(new KeyInfoNode(tokenRef));
			signed.KeyInfo = keyInfo;
			signed.SignedInfo.SignatureMethod = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256";
			signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
			Reference r = new Reference("#" + bodyId);
			r.DigestMethod = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256";
			r.AddTransform(new XmlDsigExcC14NTransform());
			signed.AddReference(r);
			signed.ComputeSignature();

			XmlElement security = reply.CreateElement("wsse", "Security", Wsse);
			security.SetAttribute("actor", reply.DocumentElement.NamespaceURI, Actor);
			XmlElement token = reply.CreateElement("wsse", "BinarySecurityToken", Wsse);
			token.SetAttribute("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
			token.SetAttribute("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
			token.SetAttribute("Id", Wsu, Actor);
			token.InnerText = Convert.ToBase64String(Certificate.Export(X509ContentType.Cert));
			security.AppendChild(token);
			security.AppendChild(reply.ImportNode(signed.GetXml(), true));
			header.AppendChild(security);
		}
	}
}
