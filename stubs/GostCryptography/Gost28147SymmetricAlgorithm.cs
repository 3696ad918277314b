// Stand-in for GostCryptography's GOST 28147-89 cipher: CFB mode over BouncyCastle's
// Gost28147Engine (S-box CryptoPro-A), usable wherever a SymmetricAlgorithm is expected.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace GostCryptography.Cryptography
{
	public class Gost28147SymmetricAlgorithm : SymmetricAlgorithm
	{
		public const string SBOX = "E-A";

		public Gost28147SymmetricAlgorithm()
		{
			LegalBlockSizesValue = new[] { new KeySizes(64, 64, 0) };
			LegalKeySizesValue = new[] { new KeySizes(256, 256, 0) };
			BlockSizeValue = 64;
			KeySizeValue = 256;
			FeedbackSizeValue = 64;
			ModeValue = CipherMode.CFB;
			PaddingValue = PaddingMode.None;
		}

		public Gost28147SymmetricAlgorithm(byte[] key, byte[] iv) : this()
		{
			Key = key;
			IV = iv;
		}

		public override void GenerateKey()
		{
			KeyValue = SecureRandom.GetNextBytes(new SecureRandom(), 32);
		}

		public override void GenerateIV()
		{
			IVValue = SecureRandom.GetNextBytes(new SecureRandom(), 8);
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new CfbTransform(rgbKey, rgbIV, true);
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new CfbTransform(rgbKey, rgbIV, false);
		}

		internal static Gost28147Engine CreateEngine(byte[] key, bool encrypt)
		{
			Gost28147Engine engine = new Gost28147Engine();
			engine.Init(encrypt, new ParametersWithSBox(new KeyParameter(key), Gost28147Engine.GetSBox(SBOX)));
			return engine;
		}

		/// <summary>CFB-64: any length, the last block may be short.</summary>
		private sealed class CfbTransform : ICryptoTransform
		{
			private readonly Gost28147Engine engine;
			private readonly byte[] register = new byte[8];
			private readonly byte[] gamma = new byte[8];
			private readonly bool encrypt;
			private int used = 8;

			public CfbTransform(byte[] key, byte[] iv, bool encrypt)
			{
				engine = CreateEngine(key, true);
				Array.Copy(iv, register, 8);
				this.encrypt = encrypt;
			}

			public int InputBlockSize { get { return 8; } }
			public int OutputBlockSize { get { return 8; } }
			public bool CanTransformMultipleBlocks { get { return true; } }
			public bool CanReuseTransform { get { return false; } }

			public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outOffset)
			{
				for (int i = 0; i < count; i++)
				{
					if (used == 8)
					{
						engine.ProcessBlock(register, 0, gamma, 0);
						used = 0;
					}
					byte inb = input[offset + i];
					byte outb = (byte)(inb ^ gamma[used]);
					output[outOffset + i] = outb;
					register[used] = encrypt ? outb : inb;
					used++;
				}
				return count;
			}

			public byte[] TransformFinalBlock(byte[] input, int offset, int count)
			{
				byte[] res = new byte[count];
				TransformBlock(input, offset, count, res, 0);
				return res;
			}

			public void Dispose() { }
		}
	}
}
