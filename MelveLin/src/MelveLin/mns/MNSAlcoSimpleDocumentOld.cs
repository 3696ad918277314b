using System;

namespace MelveLin.mns
{
    /// <summary>
    /// Отчет по акцизам старого (текстового) формата (файлы A*): реквизиты заголовка те же, что у
    /// MNSSimpleDocumentOld
    /// </summary>
    public class MNSAlcoSimpleDocumentOld : MNSSimpleDocumentOld
    {
        public MNSAlcoSimpleDocumentOld(byte[] content) : base(content)
        {
        }
    }
}
