using MelveLin.mns;

namespace Courier.NET.Utils
{
    /// <summary>
    /// Опись документов ON_DOCNPNO (документы налогоплательщика в НО, 5.01): формализованные
    /// документы, сканы (с ЭП нотариуса) и их подписи.
    /// </summary>
    public class ONDOCNPNOParser : MNSSFOpisParser
    {
        public ONDOCNPNOParser(string xDescFolder) : base(xDescFolder)
        {
        }
    }
}
