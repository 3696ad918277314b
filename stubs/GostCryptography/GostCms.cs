// Stand-in for the CMS (PKCS#7) work a GOST CSP does for SignedCms/EnvelopedCms: detached GOST
// R 34.10-2012 signatures through BouncyCastle's CMS, and EnvelopedData with GOST 28147-89 content
// encryption and GostKeyTransport recipient keys.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace GostCryptography.Cryptography
{
	public static class GostCms
	{
		private static BcCert bc(X509Certificate2 cert)
		{
			return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);
		}

		public static string SignatureAlgorithmFor(X509Certificate2 cert)
		{
			switch (X509CertificateHelper.GetPublicKeyOid(cert))
			{
				case X509CertificateHelper.OID_GOST_2012_512: return "GOST3411-2012-512WITHECGOST3410-2012-512";
				case X509CertificateHelper.OID_GOST_2012_256: return "GOST3411-2012-256WITHECGOST3410-2012-256";
				default: return "GOST3411WITHECGOST3410";
			}
		}

		/// <summary>Detached CMS SignedData of the data, with the signer's certificate.</summary>
		public static byte[] SignDetached(byte[] data, X509Certificate2 cert)
		{
			AsymmetricKeyParameter key = GostKeyContainer.Load(cert.Thumbprint);
			BcCert bcCert = bc(cert);
			CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
			gen.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new Asn1SignatureFactory(SignatureAlgorithmFor(cert), key), bcCert));
			gen.AddCertificate(bcCert);
			return gen.Generate(new CmsProcessableByteArray(data), false).GetEncoded("DER");
		}

		/// <summary>CMS SignedData holding the data itself (attached signature), with the signer's certificate.</summary>
		public static byte[] SignAttached(byte[] data, X509Certificate2 cert)
		{
			AsymmetricKeyParameter key = GostKeyContainer.Load(cert.Thumbprint);
			BcCert bcCert = bc(cert);
			CmsSignedDataGenerator gen = new CmsSignedDataGenerator();
			gen.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new Asn1SignatureFactory(SignatureAlgorithmFor(cert), key), bcCert));
			gen.AddCertificate(bcCert);
			return gen.Generate(new CmsProcessableByteArray(data), true).GetEncoded("DER");
		}

		/// <summary>
		/// Checks every signer of a detached CMS signature against the data. Returns the signers'
		/// certificates; throws CryptographicException when a signature does not match.
		/// </summary>
		public static List<X509Certificate2> VerifyDetached(byte[] data, byte[] signature)
		{
			// Only the signature over the data is checked: the signer's certificate chain is not
			// built or validated, unlike SignedCms.CheckSignature(false), which also validates the
			// signer's certificates.
			CmsSignedData signed = new CmsSignedData(new CmsProcessableByteArray(data), signature);
			List<X509Certificate2> result = new List<X509Certificate2>();
			var certs = signed.GetCertificates();
			foreach (SignerInformation signer in signed.GetSignerInfos().GetSigners())
			{
				BcCert signerCert = null;
				foreach (BcCert c in certs.EnumerateMatches(signer.SignerID))
				{
					signerCert = c;
					break;
				}
				if (signerCert == null)
					throw new CryptographicException("Сертификат подписанта не найден в подписи");
				bool ok;
				try
				{
					ok = signer.Verify(signerCert);
				}
				catch (CmsException e)
				{
					throw new CryptographicException("Подпись неверна: " + e.Message);
				}
				if (!ok)
					throw new CryptographicException("Подпись неверна: данные изменены после подписания");
				result.Add(new X509Certificate2(signerCert.GetEncoded()));
			}
			return result;
		}

		/// <summary>Signer certificates carried in a CMS signature (no check).</summary>
		public static List<X509Certificate2> GetSignerCertificates(byte[] signature)
		{
			CmsSignedData signed = new CmsSignedData(signature);
			List<X509Certificate2> result = new List<X509Certificate2>();
			var certs = signed.GetCertificates();
			foreach (SignerInformation signer in signed.GetSignerInfos().GetSigners())
				foreach (BcCert c in certs.EnumerateMatches(signer.SignerID))
					result.Add(new X509Certificate2(c.GetEncoded()));
			return result;
		}

		/// <summary>CMS EnvelopedData of the data for each recipient certificate.</summary>
		public static byte[] Encrypt(byte[] data, IEnumerable<X509Certificate2> recipients)
		{
			using (Gost28147SymmetricAlgorithm alg = new Gost28147SymmetricAlgorithm())
			{
				alg.GenerateKey();
				alg.GenerateIV();
				byte[] encrypted;
				using (ICryptoTransform t = alg.CreateEncryptor())
					encrypted = t.TransformFinalBlock(data, 0, data.Length);

				Asn1EncodableVector infos = new Asn1EncodableVector();
				foreach (X509Certificate2 cert in recipients)
				{
					BcCert bcCert = bc(cert);
					ECPublicKeyParameters pub = (ECPublicKeyParameters)bcCert.GetPublicKey();
					KeyTransRecipientInfo ktri = new KeyTransRecipientInfo(
						new RecipientIdentifier(new IssuerAndSerialNumber(bcCert.IssuerDN, bcCert.SerialNumber)),
						bcCert.SubjectPublicKeyInfo.Algorithm,
						new DerOctetString(GostKeyTransport.Wrap(alg.Key, pub)));
					infos.Add(new RecipientInfo(ktri));
				}
				if (infos.Count == 0)
					throw new CryptographicException("Не указан ни один сертификат получателя");
				AlgorithmIdentifier contentAlg = new AlgorithmIdentifier(new DerObjectIdentifier(GostCryptography.Asn1.GostOids.Gost28147),
					new DerSequence(new DerOctetString(alg.IV), new DerObjectIdentifier(GostCryptography.Asn1.GostOids.Gost28147ParamSetA)));
				EncryptedContentInfo eci = new EncryptedContentInfo(CmsObjectIdentifiers.Data, contentAlg, new BerOctetString(encrypted));
				EnvelopedData env = new EnvelopedData(null, new DerSet(infos), eci, (Asn1Set)null);
				return new ContentInfo(CmsObjectIdentifiers.EnvelopedData, env).GetEncoded("DER");
			}
		}

		/// <summary>
		/// Opens CMS EnvelopedData with the private key of one of the certificates; the one used is
		/// returned in recipient.
		/// </summary>
		public static byte[] Decrypt(byte[] data, IEnumerable<X509Certificate2> candidates, out X509Certificate2 recipient)
		{
			ContentInfo ci = ContentInfo.GetInstance(Asn1Object.FromByteArray(data));
			EnvelopedData env = EnvelopedData.GetInstance(ci.Content);
			// Only the certificates passed in are tried, and only those with a saved key
			// container, while EnvelopedCms.Decrypt() with no arguments looks for a matching
			// certificate and key in the current user's and machine's certificate stores.
			foreach (X509Certificate2 cert in candidates)
			{
				if (!GostKeyContainer.Exists(cert.Thumbprint)) continue;
				BcCert bcCert = bc(cert);
				foreach (Asn1Encodable ri in env.RecipientInfos)
				{
					KeyTransRecipientInfo ktri = RecipientInfo.GetInstance(ri).Info as KeyTransRecipientInfo;
					// Only key-transport recipients named by issuer and serial number are matched;
					// recipients named by subject key identifier are skipped, though EnvelopedCms
					// can decrypt for both kinds.
					if (ktri == null || !(ktri.RecipientIdentifier.ID is IssuerAndSerialNumber)) continue;
					IssuerAndSerialNumber isn = (IssuerAndSerialNumber)ktri.RecipientIdentifier.ID;
					if (!isn.SerialNumber.Value.Equals(bcCert.SerialNumber) || !isn.Name.Equivalent(bcCert.IssuerDN)) continue;
					ECPrivateKeyParameters priv = (ECPrivateKeyParameters)GostKeyContainer.Load(cert.Thumbprint);
					byte[] key = GostKeyTransport.Unwrap(ktri.EncryptedKey.GetOctets(), priv);
					byte[] iv = Asn1OctetString.GetInstance(Asn1Sequence.GetInstance(env.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters)[0]).GetOctets();
					byte[] enc = env.EncryptedContentInfo.EncryptedContent.GetOctets();
					using (Gost28147SymmetricAlgorithm alg = new Gost28147SymmetricAlgorithm(key, iv))
					using (ICryptoTransform t = alg.CreateDecryptor())
					{
						recipient = cert;
						return t.TransformFinalBlock(enc, 0, enc.Length);
					}
				}
			}
			throw new CryptographicException("Не найден закрытый ключ ни одного из получателей сообщения");
		}
	}
}
