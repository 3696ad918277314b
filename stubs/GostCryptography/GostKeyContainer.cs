// Stand-in for GostCryptography's CSP key containers: private keys of GOST certificates are kept
// as PKCS#8 files named by the certificate thumbprint in ~/.config/.mono/gost-keys (beside Mono's
// certificate store), since Mono has no GOST CSP.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace GostCryptography.Cryptography
{
	public static class GostKeyContainer
	{
		public static string Folder
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GOST_KEYS_DIR");
				if (!string.IsNullOrEmpty(env)) return env;
				return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono"), "gost-keys");
			}
		}

		public static string PathFor(string containerName)
		{
			return Path.Combine(Folder, containerName.ToUpperInvariant() + ".key");
		}

		/// <summary>Stores a private key (PKCS#8 DER) in the container named by the certificate thumbprint.</summary>
		public static void Save(X509Certificate2 cert, byte[] pkcs8)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllBytes(PathFor(cert.Thumbprint), pkcs8);
		}

		public static void Save(X509Certificate2 cert, AsymmetricKeyParameter privateKey)
		{
			Save(cert, PrivateKeyInfoFactory.CreatePrivateKeyInfo(privateKey).GetDerEncoded());
		}

		public static bool Exists(string containerName)
		{
			return !string.IsNullOrEmpty(containerName) && File.Exists(PathFor(containerName));
		}

		public static AsymmetricKeyParameter Load(string containerName)
		{
			if (!Exists(containerName))
				throw new System.Security.Cryptography.CryptographicException("Закрытый ключ не найден (контейнер " + containerName + ")");
			return PrivateKeyFactory.CreateKey(File.ReadAllBytes(PathFor(containerName)));
		}
	}
}
