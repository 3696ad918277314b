/*
 * Specializes the unified-format container for the "пакет" root element. The sender-and-recipient
 * constructor also sets the format version "ПФР:1.0", while the constructors that load an existing
 * container from bytes or a file set only the root tag.
 */
namespace MelveLin.transport
{
    /// <summary>
    /// Transport container of the PFR exchange (description root "пакет").
    /// </summary>
    public class PFRUniContainer : UniFormatContainer
    {
        public const string FORMAT_VERSION_PFR = "ПФР:1.0";

        public PFRUniContainer(UniFormatAbonent sender, UniFormatAbonent recipient, string exchangeId, string exchangeType, string transactionType)
            : base(sender, recipient, exchangeId, exchangeType, transactionType)
        {
            ROOT_TAG = "пакет";
            formatVersion = FORMAT_VERSION_PFR;
        }

        public PFRUniContainer(string name, byte[] content)
            : base(name, content)
        {
            ROOT_TAG = "пакет";
        }

        /// <summary>
        /// The container name is the file name without its directory.
        /// </summary>
        public PFRUniContainer(string file)
            : this(System.IO.Path.GetFileName(file), System.IO.File.ReadAllBytes(file))
        {
        }
    }
}
