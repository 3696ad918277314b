namespace Courier.NET.Utils
{
    /// <summary>
    /// Опись документов ON_DOCNPNO формата 5.02: дополнительно документы в PDF и их подписи.
    /// </summary>
    public class ONDOCNPNO502Parser : ONDOCNPNOParser
    {
        public ONDOCNPNO502Parser(string xDescFolder) : base(xDescFolder)
        {
        }
    }
}
