using MelveLin.mns;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    /// <summary>
    /// Декларация по алкогольной продукции старого (текстового) формата, файл A*.*: заголовок
    /// читается так же, как у отчетов ФНС старого формата.
    /// </summary>
    public class MNSAlcoSimpleDocumentOld : MNSSimpleDocumentOld
    {
        public MNSAlcoSimpleDocumentOld(byte[] content) : base(content)
        {
        }
    }
}
