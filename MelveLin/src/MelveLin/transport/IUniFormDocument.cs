/*
 * Describes one document inside a transport container: its content bytes, content type, file
 * names, GUID and list of signatures. decompress and decrypt act on the content, decrypt taking a
 * certificate collection, alongside decryptDummy and setCompressedDummy. checkSignature takes one
 * signature entry.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MelveLin.transport
{
    /// <summary>
    /// Контракт на документ, которую преобразуем в необходимый формат содержимого транспортного конверта
    /// </summary>
    public interface IUniFormDocument
    {
        Boolean Compressed
        { get; }
 
        void decompress();

        void decrypt(X509Certificate2Collection certs);
        void decryptDummy();
        void setCompressedDummy();

        Byte[] DocContent { get; set; }
        String DocContentType { get; set; }
        String DocFileName    { get; set; }
        String DocGUID        { get; set; }
        String DocType        { get; set; }
        String OriginalDocFileName { get; set; }
        List<IDigitalSignInfo> ISignList { get; }

        void checkSignature(IDigitalSignInfo signature);
    }
}
