// Stand-in for GostCryptography (not served by any registry): provider settings and the GOST
// algorithm kinds. Both spellings of the enum names the callers use are kept.
namespace GostCryptography.Cryptography
{
	public static class GostCryptoConfig
	{
		/// <summary>CSP provider type number: 75 (2001), 77/80 (2012-256), 78/81 (2012-512).</summary>
		public static int ProviderType { get; set; } = 80;

		public enum GostType
		{
			Gost2001 = 0,
			GOST = 0,
			Gost2012_256 = 1,
			GOST2012_256 = 1,
			Gost2012_512 = 2,
			GOST2012_512 = 2
		}
	}
}
