// Stand-in for GostCryptography's hash and XML-DSig signature descriptions: GOST R 34.11-2012 and
// 34.11-94 over BouncyCastle digests, registered in CryptoConfig under the XML-DSig URIs.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;

namespace GostCryptography.Cryptography
{
	public abstract class GostHashAlgorithmBase : HashAlgorithm
	{
		private IDigest digest;

		protected GostHashAlgorithmBase(IDigest digest)
		{
			this.digest = digest;
			HashSizeValue = digest.GetDigestSize() * 8;
		}

		public override void Initialize() { digest.Reset(); }

		protected override void HashCore(byte[] array, int ibStart, int cbSize) { digest.BlockUpdate(array, ibStart, cbSize); }

		protected override byte[] HashFinal()
		{
			byte[] res = new byte[digest.GetDigestSize()];
			digest.DoFinal(res, 0);
			return res;
		}
	}

	public class Gost3411HashAlgorithm : GostHashAlgorithmBase { public Gost3411HashAlgorithm() : base(new Gost3411Digest()) { } }

	public class Gost3411_2012_256HashAlgorithm : GostHashAlgorithmBase { public Gost3411_2012_256HashAlgorithm() : base(new Gost3411_2012_256Digest()) { } }

	public class Gost3411_2012_512HashAlgorithm : GostHashAlgorithmBase { public Gost3411_2012_512HashAlgorithm() : base(new Gost3411_2012_512Digest()) { } }

	public class GostSignatureFormatter : AsymmetricSignatureFormatter
	{
		private Gost3410AsymmetricAlgorithmBase key;
		public override void SetKey(AsymmetricAlgorithm key) { this.key = (Gost3410AsymmetricAlgorithmBase)key; }
		public override void SetHashAlgorithm(string strName) { }
		public override byte[] CreateSignature(byte[] rgbHash) { return key.SignHash(rgbHash); }
	}

	public class GostSignatureDeformatter : AsymmetricSignatureDeformatter
	{
		private Gost3410AsymmetricAlgorithmBase key;
		public override void SetKey(AsymmetricAlgorithm key) { this.key = (Gost3410AsymmetricAlgorithmBase)key; }
		public override void SetHashAlgorithm(string strName) { }
		public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature) { return key.VerifyHash(rgbHash, rgbSignature); }
	}

	public class Gost2001SignatureDescription : SignatureDescription
	{
		public Gost2001SignatureDescription()
		{
			KeyAlgorithm = typeof(Gost3410AsymmetricAlgorithm).AssemblyQualifiedName;
			DigestAlgorithm = typeof(Gost3411HashAlgorithm).AssemblyQualifiedName;
			FormatterAlgorithm = typeof(GostSignatureFormatter).AssemblyQualifiedName;
			DeformatterAlgorithm = typeof(GostSignatureDeformatter).AssemblyQualifiedName;
		}
		public override HashAlgorithm CreateDigest() { return new Gost3411HashAlgorithm(); }
		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key) { var f = new GostSignatureFormatter(); f.SetKey(key); return f; }
		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key) { var f = new GostSignatureDeformatter(); f.SetKey(key); return f; }
	}

	public class Gost2012_256SignatureDescription : Gost2001SignatureDescription
	{
		public Gost2012_256SignatureDescription() { DigestAlgorithm = typeof(Gost3411_2012_256HashAlgorithm).AssemblyQualifiedName; }
		public override HashAlgorithm CreateDigest() { return new Gost3411_2012_256HashAlgorithm(); }
	}

	public class Gost2012_512SignatureDescription : Gost2001SignatureDescription
	{
		public Gost2012_512SignatureDescription() { DigestAlgorithm = typeof(Gost3411_2012_512HashAlgorithm).AssemblyQualifiedName; }
		public override HashAlgorithm CreateDigest() { return new Gost3411_2012_512HashAlgorithm(); }
	}

	internal static class GostAlgorithmsRegistration
	{
		private static bool done;

		public static void Register()
		{
			lock (typeof(GostAlgorithmsRegistration))
			{
				if (done) return;
				CryptoConfig.AddAlgorithm(typeof(Gost2001SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411");
				CryptoConfig.AddAlgorithm(typeof(Gost3411HashAlgorithm), "http://www.w3.org/2001/04/xmldsig-more#gostr3411");
				CryptoConfig.AddAlgorithm(typeof(Gost2012_256SignatureDescription), "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-256");
				CryptoConfig.AddAlgorithm(typeof(Gost3411_2012_256HashAlgorithm), "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-256");
				CryptoConfig.AddAlgorithm(typeof(Gost2012_512SignatureDescription), "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102012-gostr34112012-512");
				CryptoConfig.AddAlgorithm(typeof(Gost3411_2012_512HashAlgorithm), "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34112012-512");
				done = true;
			}
		}
	}
}
