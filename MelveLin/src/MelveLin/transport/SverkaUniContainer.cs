using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;

namespace MelveLin.transport
{
    /// <summary>
    /// Класс, обеспечивающий работу 
    /// с УФ для обменов сверки по контрагенту
    /// </summary>
    public class SverkaUniContainer : UniFormatContainer
    {
        public SverkaUniContainer()
            : base()
        {
            // Every container created this way is tagged with the reconciliation format version,
            // replacing whatever the base constructor set.
            this.formatVersion = FORMAT_VERSION_SVERKA_1_0;
        }

        public const string FORMAT_VERSION_SVERKA_1_0 = "СВЕРКА:1.0";

    }
}
