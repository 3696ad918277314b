using System.Collections.Generic;
using System.Xml;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Transport container of the Rosstat exchange: description root "пакет", documents read as
    /// RSUniDocument.
    /// </summary>
    public class RSUniContainer : UniFormatContainer
    {
        public const string FORMAT_VERSION_RS = "ФСГС:1.0";

        /// <summary>
        /// Exchange through the CEMP system rather than EDI_ESP; chosen by the recipient's code.
        /// </summary>
        public bool isCEMPMode = false;

        public RSUniContainer(UniFormatAbonent sender, UniFormatAbonent recipient, string exchangeId, string exchangeType, string transactionType)
            : base(sender, recipient, exchangeId, exchangeType, transactionType)
        {
            ROOT_TAG = "пакет";
            formatVersion = FORMAT_VERSION_RS;
        }

        public RSUniContainer(string name, byte[] content)
            : base(name, content)
        {
            ROOT_TAG = "пакет";
        }

        public RSUniContainer(string file)
            : this(System.IO.Path.GetFileName(file), System.IO.File.ReadAllBytes(file))
        {
        }

        protected override UniFormDocument createDocument(XmlNode node, List<MemoryFile> files)
        {
            return new RSUniDocument(node, files);
        }
    }
}
