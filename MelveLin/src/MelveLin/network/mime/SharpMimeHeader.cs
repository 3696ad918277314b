using System.Text;

namespace MelveLin.network.mime
{
    /// <summary>
    /// Кодировка заголовков и текста писем, в которых кодировка не указана (для разбора через MimeKit)
    /// </summary>
    public class SharpMimeHeader
    {
        public static Encoding EncodingDefault = Encoding.GetEncoding(1251);
    }
}
