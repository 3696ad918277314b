/*
 * Computes a GOST R 34.11-94 digest of a byte array through CryptoAPI functions in advapi32,
 * called by P/Invoke. CalcGOST94 first acquires a context from the named provider without a key
 * container. It then creates a hash object for CALG_GR3411, feeds it the whole array in one call,
 * reads the 32-byte value, destroys the hash object and releases the context. Each failing step
 * before teardown throws a plain Exception with a Russian message.
 */
using System.Runtime.InteropServices;

namespace MelveLin.util
{
    public class GOST94Hash
    {
        public const string CP_GR3410_2001_PROV_A = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";

        public const int PROV_GOST_94_DH = 71;
        public const int PROV_GOST_2001_DH = 75;

        /// <summary>
        /// This flag gives a context without a key container, which is why CalcGOST94 passes null
        /// as the container name; no private key is needed for hashing.
        /// </summary>
        public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

        // hash algorithms
        public const uint CALG_GR3411 = (uint)(4 * 8192 + 30);
        /// <summary>
        /// These are dwParam codes for CryptGetHashParam; CalcGOST94 only uses HP_HASHVAL.
        /// </summary>
        private enum HashParameters
        {
            HP_ALGID = 0x0001, // Hash algorithm
            HP_HASHVAL = 0x0002, // Hash value
            HP_HASHSIZE = 0x0004, // Hash value size
        }
       

        /// <summary>
        /// CharSet.Auto selects the Unicode entry points on Windows NT, so the provider name is
        /// marshalled as UTF-16.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptAcquireContext(ref nint hProv,
            string pszContainer,
            string pszProvider,    // The provider name
            uint dwProvType,       // The provider type - PROV_GOST_94_DH or PROV_GOST_2001_DH
            uint dwFlags);           // Flags values
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]

        public static extern bool CryptCreateHash(nint hProv,
            uint         algId, //Алгоритм хэширования
            nint         hKey, //=0
            uint         dwFlags, //=0
            ref nint     phHash);
        
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptHashData(nint hHash, //Хендл на результат CryptCreateHash
            byte[]    pbData, //Данные для хэширования
            uint      dataLen, //Объем данных для хэширования
            uint      flags); //=0

                [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptDestroyHash(nint hHash);

        /// <summary>
        /// This one is private and is only called from CalcGOST94.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool CryptReleaseContext(
           nint hProv, //Хендл контекста конт. провайдера
           uint flags //=0
        );


        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGetHashParam(nint hHash,
                int dwParam,  //параметр, значение которого нужно получить
                byte[] pbData,  //буфер для размещения выделенного значения
                ref int pdwDataLen, //объем выделенных для параметра данных
                int dwFlags //=0
                );
        public static byte[] CalcGOST94(byte[] content)
        {
            nint hProv = new nint();
            bool result = CryptAcquireContext(ref hProv,
                null,
                CP_GR3410_2001_PROV_A,
                PROV_GOST_2001_DH,
                CRYPT_VERIFYCONTEXT);
            if (!result)
            {
                throw new System.Exception("Ошибка получения контекста криптопровайдера по ГОСТ 34.11-94!");
            }
            nint hHash = new nint();
            // A zero hKey makes the hash object non-keyed, so it is a plain digest and not a MAC.
            result = CryptCreateHash(hProv, CALG_GR3411, System.IntPtr.Zero, 0, ref hHash);
            if (!result)
            {
                throw new System.Exception("Ошибка создания хэш-объекта по ГОСТ 34.11-94!");
            }
            // The whole array goes into one CryptHashData call; an empty array still yields the
            // digest of empty input.
            uint content_length = (uint)content.Length;

            result = CryptHashData(hHash, content, content_length, 0);
            if (!result)
            {
                throw new System.Exception("Ошибка проведения операции хэширования по ГОСТ 34.11-94!");
            }
            // The buffer is 32 bytes, which is the 256-bit digest size; hash_size is passed by
            // reference so the API can write back the length it actually produced.
            int hash_size = 32;
            byte[] hash_value = new byte[hash_size];
            result = CryptGetHashParam(hHash, (int)HashParameters.HP_HASHVAL, hash_value, ref hash_size, 0);
            if (!result)
            {
                throw new System.Exception("Ошибка получения значения хэша по ГОСТ 34.11-94!");
            }

            // The hash object is destroyed before the context that created it is released.
            result = CryptDestroyHash(hHash);
            result = CryptReleaseContext(hProv, 0);
            return hash_value;

        }
    }
}
