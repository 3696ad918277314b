/*
 * Provides certificate lookup, CMS signing, signature checks, encryption and decryption behind one
 * API, whatever the certificate type. Each operation asks isGost first and sends GOST certificates
 * to GostCms and others to the framework's SignedCms or EnvelopedCms. All store lookups go through
 * findInStore, which opens a store read-only and matches a normalized thumbprint. decrypt gathers
 * candidate certificates, tries the GOST path before the framework path, and writes the shared
 * static LastChosenCertForDecrypt only when GostCms did the decryption.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GostCryptography.Cryptography;

namespace MelveLin.util
{
    /// <summary>
    /// Signing, signature checks and encryption of files (CMS/PKCS#7). Certificates are taken from
    /// the user's certificate store; GOST certificates are handled by the GOST provider, others by
    /// the framework's SignedCms/EnvelopedCms.
    /// </summary>
    public static class CryptUtils
    {
        /// <summary>
        /// Thumbprint of the certificate whose key opened the last decrypted message.
        /// </summary>
        public static string LastChosenCertForDecrypt = "";

        /// <summary>
        /// Turns the null from findInStore into an exception that names the thumbprint and the
        /// store, so a caller never gets a null certificate back.
        /// </summary>
        public static X509Certificate2 getCertFromStore(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            X509Certificate2 cert = findInStore(thumbprint, storeName, storeLocation);
            if (cert == null)
                throw new Exception("Сертификат " + thumbprint + " не найден в хранилище сертификатов (" + storeName + ")");
            return cert;
        }

        private static X509Certificate2 findInStore(string thumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            if (string.IsNullOrEmpty(thumbprint)) return null;
            // Spaces are removed and letters are upper-cased, so a thumbprint pasted as "ab 12 cd"
            // matches a certificate thumbprint of "AB12CD".
            string thumb = thumbprint.Replace(" ", "").ToUpperInvariant();
            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                // With OpenExistingOnly, a store that does not exist throws CryptographicException
                // instead of being created. The catch below turns that into a null result.
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 c in store.Certificates)
                {
                    if (c.Thumbprint.Equals(thumb, StringComparison.OrdinalIgnoreCase))
                        return c;
                }
            }
            catch (CryptographicException)
            {
                // no such store yet
            }
            finally
            {
                // This runs in finally, so the store is also closed when a match returns from
                // inside the loop.
                store.Close();
            }
            return null;
        }

        /// <summary>
        /// Looks the certificate up in the personal stores of the user and of the machine, then in
        /// the address book. Null when it is nowhere.
        /// </summary>
        public static X509Certificate2 findCertByThumb(string thumbprint, bool onlyWithPrivateKey)
        {
            // The current user's personal store is searched before the machine's. The address book
            // is searched only when a private key is not required.
            X509Certificate2 c = findInStore(thumbprint, StoreName.My, StoreLocation.CurrentUser)
                ?? findInStore(thumbprint, StoreName.My, StoreLocation.LocalMachine);
            if (c == null && !onlyWithPrivateKey)
                c = findInStore(thumbprint, StoreName.AddressBook, StoreLocation.CurrentUser);
            // A certificate that is found but has no usable private key gives null, not the
            // certificate.
            if (c != null && onlyWithPrivateKey && !hasPrivateKey(c))
                return null;
            return c;
        }

        public static X509Certificate2 getCertFromBytes(byte[] data)
        {
            return new X509Certificate2(data);
        }

        public static bool isGost(X509Certificate2 cert)
        {
            return X509CertificateHelper.IsGost(cert);
        }

        public static bool hasPrivateKey(X509Certificate2 cert)
        {
            // For GOST certificates, the key is checked through the GOST helper instead of the
            // framework's HasPrivateKey.
            return isGost(cert) ? X509CertificateHelper.HasPrivateKey(cert) : cert.HasPrivateKey;
        }

        public static string getCommonName(X509Certificate2 cert)
        {
            return cert.GetNameInfo(X509NameType.SimpleName, false);
        }

        public static string calcMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Hashes the UTF-8 bytes and writes 32 lowercase hex characters, two per byte. For
                // example, byte 0x0A becomes "0a".
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Signs the data (detached or with the content inside) and returns the CMS signature.
        /// </summary>
        public static byte[] sign(byte[] content, X509Certificate2 cert, out SignedCms signedCms, bool detached)
        {
            byte[] result;
            if (isGost(cert))
            {
                result = detached ? GostCms.SignDetached(content, cert) : GostCms.SignAttached(content, cert);
                // The GOST path rebuilds the SignedCms by decoding its own output as detached. If
                // that decode fails, signedCms is null while the signature bytes are still
                // returned.
                signedCms = decodeSignedCms(content, result);
            }
            else
            {
                signedCms = new SignedCms(new ContentInfo(content), detached);
                // Passing true makes ComputeSignature silent, so no certificate-selection prompt
                // is shown.
                signedCms.ComputeSignature(new CmsSigner(cert), true);
                result = signedCms.Encode();
            }
            return result;
        }

        private static SignedCms decodeSignedCms(byte[] content, byte[] signature)
        {
            try
            {
                SignedCms cms = new SignedCms(new ContentInfo(content), true);
                cms.Decode(signature);
                return cms;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks a detached signature of the data; throws when it does not match.
        /// </summary>
        public static void checkDetachedSignature(byte[] content, byte[] signature, out SignedCms signedCms)
        {
            List<X509Certificate2> signers = null;
            try
            {
                // The GOST check runs first. A CryptographicException is rethrown as a failed
                // check, and any other exception falls through to the framework decode.
                signers = GostCms.VerifyDetached(content, signature);
            }
            catch (CryptographicException)
            {
                throw;
            }
            catch (Exception)
            {
                // not a structure the GOST provider reads: let the framework try
                signedCms = new SignedCms(new ContentInfo(content), true);
                signedCms.Decode(signature);
                // Passing true checks only the signature itself, without validating the signer's
                // certificate chain.
                signedCms.CheckSignature(true);
                return;
            }
            signedCms = decodeSignedCms(content, signature);
        }

        public static void checkSignature(byte[] content, byte[] signature, out SignedCms signedCms)
        {
            // Behaves exactly like checkDetachedSignature, so an attached signature is also
            // treated as detached.
            checkDetachedSignature(content, signature, out signedCms);
        }

        /// <summary>
        /// Certificates of the signers carried in the signature (the signature is not checked).
        /// </summary>
        public static List<X509Certificate2> getSignerCerts(byte[] signature)
        {
            return GostCms.GetSignerCertificates(signature);
        }

        /// <summary>
        /// Encrypts the data for every recipient certificate (CMS EnvelopedData).
        /// </summary>
        public static byte[] encrypt(byte[] content, X509Certificate2Collection rcptCerts)
        {
            if (rcptCerts == null || rcptCerts.Count == 0)
                throw new Exception("Не указаны сертификаты получателей для шифрования");
            // Only the first recipient decides the provider, and all recipients then go the same
            // way.
            if (isGost(rcptCerts[0]))
            {
                List<X509Certificate2> list = new List<X509Certificate2>();
                foreach (X509Certificate2 c in rcptCerts) list.Add(c);
                return GostCms.Encrypt(content, list);
            }
            EnvelopedCms ecms = new EnvelopedCms(new ContentInfo(content));
            // Recipients are identified by issuer and serial number in the enveloped message.
            ecms.Encrypt(new CmsRecipientCollection(SubjectIdentifierType.IssuerAndSerialNumber, rcptCerts));
            return ecms.Encode();
        }

        /// <summary>
        /// Decrypts with the key of one of the given certificates or, failing those, of any
        /// certificate of the personal store.
        /// </summary>
        public static byte[] decrypt(byte[] content, X509Certificate2Collection certs, out EnvelopedCms ecms)
        {
            // Candidates are the given certificates first, then every certificate in the current
            // user's personal store. A store that cannot be opened adds nothing.
            List<X509Certificate2> candidates = new List<X509Certificate2>();
            if (certs != null)
                foreach (X509Certificate2 c in certs) candidates.Add(c);
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 c in store.Certificates) candidates.Add(c);
            }
            catch (CryptographicException) { }
            finally
            {
                store.Close();
            }
            ecms = null;
            try
            {
                ecms = new EnvelopedCms();
                // The message is decoded up front. A null ecms later means the framework path is
                // not available.
                ecms.Decode(content);
            }
            catch (Exception)
            {
                ecms = null;
            }
            // A certificate whose GOST check throws is counted as non-GOST.
            List<X509Certificate2> gost = candidates.FindAll(c => { try { return isGost(c); } catch (Exception) { return false; } });
            if (gost.Count > 0)
            {
                try
                {
                    X509Certificate2 used;
                    byte[] res = GostCms.Decrypt(content, gost, out used);
                    LastChosenCertForDecrypt = used.Thumbprint;
                    return res;
                }
                catch (CryptographicException)
                {
                    // A GOST failure is rethrown when the framework cannot decode the message or
                    // every candidate is GOST. For example, with 3 candidates of which 2 are GOST
                    // and a decodable message, control falls through to the framework.
                    if (ecms == null || candidates.Count == gost.Count) throw;
                }
            }
            if (ecms == null)
                throw new CryptographicException("Сообщение не является зашифрованным сообщением CMS");
            // The framework tries all candidates, GOST ones included, and LastChosenCertForDecrypt
            // is not updated on this path.
            ecms.Decrypt(new X509Certificate2Collection(candidates.ToArray()));
            return ecms.ContentInfo.Content;
        }
    }
}
