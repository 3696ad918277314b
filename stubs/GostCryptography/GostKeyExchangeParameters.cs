// Stand-in for GostCryptography's public key parameters and their CryptoAPI blob: the blob made
// here is the SubjectPublicKeyInfo DER that Gost3410*AsymmetricAlgorithm.ImportCspBlob reads.
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace GostCryptography.Asn1.Common
{
	public class GostKeyExchangeParameters
	{
		public byte[] EncodedParameters { get; private set; }
		public byte[] EncodedPublicKey { get; private set; }

		public void DecodeParameters(byte[] data) { EncodedParameters = data; }

		public void DecodePublicKey(byte[] data) { EncodedPublicKey = data; }

		/// <summary>Algorithm OID told by the digest or key parameter set of the parameters.</summary>
		public string GetAlgorithmOid()
		{
			Asn1Sequence seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(EncodedParameters));
			string keySet = DerObjectIdentifier.GetInstance(seq[0]).Id;
			string digestSet = seq.Count > 1 ? DerObjectIdentifier.GetInstance(seq[1]).Id : "";
			if (digestSet == "1.2.643.7.1.1.2.2" || keySet.StartsWith("1.2.643.7.1.2.1.1")) return "1.2.643.7.1.1.1.1";
			if (digestSet == "1.2.643.7.1.1.2.3" || keySet.StartsWith("1.2.643.7.1.2.1.2")) return "1.2.643.7.1.1.1.2";
			return "1.2.643.2.2.19";
		}
	}
}

namespace GostCryptography.Asn1
{
	/// <summary>OIDs of the GOST algorithms.</summary>
	public static class GostOids
	{
		public const string Gost28147 = "1.2.643.2.2.21";
		public const string Gost28147ParamSetA = "1.2.643.2.2.31.1";
	}
}

namespace GostCryptography.Native
{
	using GostCryptography.Asn1.Common;

	public static class CryptoApiHelper_KeyImport
	{
		public static byte[] EncodePublicBlob(GostKeyExchangeParameters parameters)
		{
			AlgorithmIdentifier alg = new AlgorithmIdentifier(new DerObjectIdentifier(parameters.GetAlgorithmOid()), Asn1Object.FromByteArray(parameters.EncodedParameters));
			return new SubjectPublicKeyInfo(alg, parameters.EncodedPublicKey).GetDerEncoded();
		}
	}
}
