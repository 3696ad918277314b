using System.Text;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    /// <summary>
    /// Общий плагин документов ФНС (налоговая отчетность): действия BasicFNSDocPlugin и кодировка
    /// файла документа, которую наследники уточняют (NALOG - cp866, XML - windows-1251).
    /// </summary>
    public class NalogDocPlugin : BasicFNSDocPlugin
    {
        public virtual Encoding getDocumentEncoding()
        {
            return Encoding.GetEncoding(1251);
        }
    }
}
