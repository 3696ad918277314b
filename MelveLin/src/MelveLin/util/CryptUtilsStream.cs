/*
 * Declares an empty public class in the MelveLin.util namespace, with no members.
 */
using GostCryptography.Cryptography;
using GostCryptography.Native;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MelveLin.util
{
    public class CryptUtilsStream
    {       

    }
}
