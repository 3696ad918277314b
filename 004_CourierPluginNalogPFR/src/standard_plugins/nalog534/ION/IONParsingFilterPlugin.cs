using System.IO;
using Courier.NET.engine;
using MelveLin.mns.Helpers;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION
{
    /// <summary>
    /// Фильтр файлов запросов ИОН для импорта: сведения заголовка запроса (НП, дата, период, вид
    /// услуги, формат ответа) в колонки списка файлов; наследники проверяют версию формата.
    /// </summary>
    public class IONParsingFilterPlugin : DefaultFileParsingFilter
    {
        protected MNSIONFileParser header;

        public override bool parse(string fullpath)
        {
            headers.Clear();
            fullPath = fullpath;
            if (!Path.GetFileName(fullpath).ToUpper().EndsWith(".XML")) return true;
            header = new MNSIONFileParser("XDesc");
            header.parse(fullpath);
            headers.Add("ИНН НП", header.INN);
            headers.Add("Дата док.", header.DocDate.ToString("dd.MM.yyyy"));
            headers.Add("Год", header.PeriodYear);
            headers.Add("Начало", header.DateFrom);
            headers.Add("Конец", header.DateTo);
            headers.Add("Вид усл.", header.ServiceCode);
            headers.Add("Ответ", header.ReplyType);
            return true;
        }
    }
}
