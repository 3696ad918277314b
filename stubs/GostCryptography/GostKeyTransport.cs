// Stand-in for GostCryptography's key transport: a session key is sent to the holder of a GOST
// R 34.10-2012 key by VKO key agreement with an ephemeral key, wrapped with GOST 28147-89 (ECB)
// and protected by a GOST 28147-89 MAC (in the manner of RFC 4357 key wrap).
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace GostCryptography.Cryptography
{
	public static class GostKeyTransport
	{
		private static IDigest digestFor(ECKeyParameters key)
		{
			return key.Parameters.N.BitLength > 256 ? (IDigest)new Gost3411_2012_512Digest() : new Gost3411_2012_256Digest();
		}

		private static byte[] kek(AsymmetricKeyParameter priv, ECPublicKeyParameters pub, byte[] ukm)
		{
			ECVkoAgreement agreement = new ECVkoAgreement(digestFor(pub));
			agreement.Init(new ParametersWithUkm(priv, ukm));
			byte[] k = new byte[agreement.AgreementSize];
			agreement.CalculateAgreement(pub, k, 0);
			if (k.Length > 32) Array.Resize(ref k, 32);
			return k;
		}

		private static byte[] mac(byte[] key, byte[] ukm, byte[] data)
		{
			Gost28147Mac m = new Gost28147Mac();
			// the UKM goes in front of the key instead of an IV, as the MAC takes no S-box and IV together
			m.Init(new ParametersWithSBox(new KeyParameter(key), Gost28147Engine.GetSBox(Gost28147SymmetricAlgorithm.SBOX)));
			m.BlockUpdate(ukm, 0, ukm.Length);
			m.BlockUpdate(data, 0, data.Length);
			byte[] res = new byte[m.GetMacSize()];
			m.DoFinal(res, 0);
			return res;
		}

		private static byte[] ecb(byte[] key, byte[] data, bool encrypt)
		{
			Gost28147Engine e = Gost28147SymmetricAlgorithm.CreateEngine(key, encrypt);
			byte[] res = new byte[data.Length];
			for (int i = 0; i < data.Length; i += 8)
				e.ProcessBlock(data, i, res, i);
			return res;
		}

		/// <summary>
		/// SEQUENCE { SEQUENCE { encryptedKey, mac }, ephemeral public point, ukm }.
		/// </summary>
		public static byte[] Wrap(byte[] sessionKey, ECPublicKeyParameters recipient)
		{
			SecureRandom random = new SecureRandom();
			ECKeyPairGenerator gen = new ECKeyPairGenerator();
			gen.Init(new ECKeyGenerationParameters(recipient.Parameters, random));
			AsymmetricCipherKeyPair eph = gen.GenerateKeyPair();
			byte[] ukm = SecureRandom.GetNextBytes(random, 8);
			byte[] k = kek(eph.Private, recipient, ukm);
			return new DerSequence(
				new DerSequence(new DerOctetString(ecb(k, sessionKey, true)), new DerOctetString(mac(k, ukm, sessionKey))),
				new DerOctetString(((ECPublicKeyParameters)eph.Public).Q.GetEncoded(false)),
				new DerOctetString(ukm)).GetDerEncoded();
		}

		public static byte[] Unwrap(byte[] blob, ECPrivateKeyParameters priv)
		{
			Asn1Sequence seq = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(blob));
			Asn1Sequence enc = Asn1Sequence.GetInstance(seq[0]);
			byte[] encKey = Asn1OctetString.GetInstance(enc[0]).GetOctets();
			byte[] macValue = Asn1OctetString.GetInstance(enc[1]).GetOctets();
			byte[] point = Asn1OctetString.GetInstance(seq[1]).GetOctets();
			byte[] ukm = Asn1OctetString.GetInstance(seq[2]).GetOctets();
			ECPublicKeyParameters eph = new ECPublicKeyParameters(priv.Parameters.Curve.DecodePoint(point), priv.Parameters);
			byte[] k = kek(priv, eph, ukm);
			byte[] sessionKey = ecb(k, encKey, false);
			if (!Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(mac(k, ukm, sessionKey), macValue))
				throw new CryptographicException("Ключ не предназначен для этого получателя или поврежден");
			return sessionKey;
		}
	}
}
