// Stand-in for GostCryptography's certificate helpers: picks the GOST algorithm by the
// certificate's public key OID; the private key is the key container named by the thumbprint.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using GostCryptography.Cryptography.GOST2012;
using Org.BouncyCastle.X509;

namespace GostCryptography.Cryptography
{
	public static class X509CertificateHelper
	{
		public const string OID_GOST_2001 = "1.2.643.2.2.19";
		public const string OID_GOST_2012_256 = "1.2.643.7.1.1.1.1";
		public const string OID_GOST_2012_512 = "1.2.643.7.1.1.1.2";

		public static string GetPublicKeyOid(X509Certificate2 certificate)
		{
			return new X509CertificateParser().ReadCertificate(certificate.RawData).SubjectPublicKeyInfo.Algorithm.Algorithm.Id;
		}

		public static bool IsGost(X509Certificate2 certificate)
		{
			return GetPublicKeyOid(certificate).StartsWith("1.2.643.");
		}

		public static CspParameters GetPrivateKeyInfo(this X509Certificate2 certificate)
		{
			CspParameters p = new CspParameters(GostCryptoConfig.ProviderType);
			p.KeyContainerName = certificate.Thumbprint;
			return p;
		}

		public static bool HasPrivateKey(X509Certificate2 certificate)
		{
			return GostKeyContainer.Exists(certificate.Thumbprint);
		}

		private static Gost3410AsymmetricAlgorithmBase create(string oid, CspParameters p)
		{
			switch (oid)
			{
				case OID_GOST_2012_256: return p == null ? new Gost3410_2012_256_AsymmetricAlgorithm() : new Gost3410_2012_256_AsymmetricAlgorithm(p);
				case OID_GOST_2012_512: return p == null ? new Gost3410_2012_512_AsymmetricAlgorithm() : new Gost3410_2012_512_AsymmetricAlgorithm(p);
				default: return p == null ? new Gost3410AsymmetricAlgorithm() : new Gost3410AsymmetricAlgorithm(p);
			}
		}

		public static AsymmetricAlgorithm GetPrivateKeyAlgorithm(this X509Certificate2 certificate)
		{
			Gost3410AsymmetricAlgorithmBase key = create(GetPublicKeyOid(certificate), GetPrivateKeyInfo(certificate));
			key.ImportPublicKey(Gost3410AsymmetricAlgorithmBase.PublicKeyOf(certificate));
			return key;
		}

		public static AsymmetricAlgorithm GetPublicKeyAlgorithm(this X509Certificate2 certificate)
		{
			Gost3410AsymmetricAlgorithmBase key = create(GetPublicKeyOid(certificate), null);
			key.ImportPublicKey(Gost3410AsymmetricAlgorithmBase.PublicKeyOf(certificate));
			return key;
		}
	}
}
