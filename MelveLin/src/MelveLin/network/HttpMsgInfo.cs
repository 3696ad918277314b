using System.Linq;

namespace MelveLin.network
{
    /// <summary>
    ///Сведения о сообщении, полученном по http 
    /// </summary>
    public class HttpMsgInfo
    {
        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор обмена
        /// </summary>
        public string ExchangeId { get; set; }
        /// <summary>
        ///Имя файла с сообщением
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        ///От кого получено (корр./орг.)
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">идентификатор сообщения</param>
        /// <param name="from">от кого получено (корр./орг.)</param>
        /// <param name="exchId">идентификатор обмена</param>
        /// <param name="filename">имя файла с сообщением</param>
        public HttpMsgInfo(string id, string from, string exchId, string filename)
        {
            // Values are stored exactly as passed; null or empty strings are accepted, and no
            // field is checked or trimmed.
            Id = id;
            From = from;
            ExchangeId = exchId;
            // The filename is not opened or tested here, so it may name a file that does not exist
            // yet.
            Filename = filename;
        }
    }
}
