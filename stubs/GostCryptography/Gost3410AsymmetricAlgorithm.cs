// Stand-in for GostCryptography's GOST R 34.10 asymmetric algorithms: signing and verifying hashes
// with BouncyCastle's ECGOST3410 signer; the private key comes from GostKeyContainer, the public
// key from a certificate or a public key blob.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace GostCryptography.Cryptography
{
	public abstract class Gost3410AsymmetricAlgorithmBase : AsymmetricAlgorithm
	{
		public AsymmetricKeyParameter PrivateKey { get; protected set; }
		public AsymmetricKeyParameter PublicKey { get; protected set; }

		protected Gost3410AsymmetricAlgorithmBase() { }

		protected Gost3410AsymmetricAlgorithmBase(CspParameters parameters)
		{
			// Only KeyContainerName is read from the parameters here, and the key is loaded
			// through GostKeyContainer; the provider type, provider name and flags are ignored in
			// this stub, unlike GostCryptography, which opens the named key container through the
			// cryptographic provider these parameters select.
			PrivateKey = GostKeyContainer.Load(parameters.KeyContainerName);
		}

		public abstract string DigestName { get; }

		public override string SignatureAlgorithm { get { return "GOST R 34.10"; } }

		public override string KeyExchangeAlgorithm { get { return "GOST R 34.10"; } }

		/// <summary>Public key blob as made by CryptoApiHelper_KeyImport.EncodePublicBlob (SubjectPublicKeyInfo DER).</summary>
		public void ImportCspBlob(byte[] blob)
		{
			PublicKey = PublicKeyFactory.CreateKey(blob);
		}

		public void ImportPublicKey(AsymmetricKeyParameter key)
		{
			PublicKey = key;
		}

		public static AsymmetricKeyParameter PublicKeyOf(X509Certificate2 cert)
		{
			return new X509CertificateParser().ReadCertificate(cert.RawData).GetPublicKey();
		}

		public byte[] CreateHash(byte[] data)
		{
			return DigestUtilities.CalculateDigest(DigestName, data);
		}

		public byte[] SignHash(byte[] hash)
		{
			if (PrivateKey == null)
				throw new CryptographicException("Нет закрытого ключа для подписи");
			ECGost3410Signer signer = new ECGost3410Signer();
			signer.Init(true, new ParametersWithRandom(PrivateKey, new SecureRandom()));
			Org.BouncyCastle.Math.BigInteger[] rs = signer.GenerateSignature(hash);
			int len = (((ECKeyParameters)PrivateKey).Parameters.Curve.FieldSize + 7) / 8;
			byte[] sig = new byte[2 * len];
			byte[] r = rs[0].ToByteArrayUnsigned(), s = rs[1].ToByteArrayUnsigned();
			// s || r, as GOST signatures are encoded
			Array.Copy(s, 0, sig, len - s.Length, s.Length);
			Array.Copy(r, 0, sig, 2 * len - r.Length, r.Length);
			return sig;
		}

		public bool VerifyHash(byte[] hash, byte[] signature)
		{
			AsymmetricKeyParameter pub = PublicKey;
			if (pub == null)
				throw new CryptographicException("Нет открытого ключа для проверки подписи");
			int len = signature.Length / 2;
			Org.BouncyCastle.Math.BigInteger s = new Org.BouncyCastle.Math.BigInteger(1, signature, 0, len);
			Org.BouncyCastle.Math.BigInteger r = new Org.BouncyCastle.Math.BigInteger(1, signature, len, len);
			ECGost3410Signer signer = new ECGost3410Signer();
			signer.Init(false, pub);
			return signer.VerifySignature(hash, r, s);
		}

		public override string ToXmlString(bool includePrivateParameters) { throw new NotSupportedException(); }

		public override void FromXmlString(string xmlString) { throw new NotSupportedException(); }
	}

	/// <summary>GOST R 34.10-2001 with GOST R 34.11-94.</summary>
	public class Gost3410AsymmetricAlgorithm : Gost3410AsymmetricAlgorithmBase
	{
		public Gost3410AsymmetricAlgorithm() { }

		public Gost3410AsymmetricAlgorithm(CspParameters parameters) : base(parameters) { }

		public override string DigestName { get { return "GOST3411"; } }
	}
}

namespace GostCryptography.Cryptography.GOST2012
{
	public class Gost3410_2012_256_AsymmetricAlgorithm : Gost3410AsymmetricAlgorithmBase
	{
		public Gost3410_2012_256_AsymmetricAlgorithm() { }

		public Gost3410_2012_256_AsymmetricAlgorithm(CspParameters parameters) : base(parameters) { }

		public override string DigestName { get { return "GOST3411-2012-256"; } }
	}

	public class Gost3410_2012_512_AsymmetricAlgorithm : Gost3410AsymmetricAlgorithmBase
	{
		public Gost3410_2012_512_AsymmetricAlgorithm() { }

		public Gost3410_2012_512_AsymmetricAlgorithm(CspParameters parameters) : base(parameters) { }

		public override string DigestName { get { return "GOST3411-2012-512"; } }
	}
}
