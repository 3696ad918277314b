using System;
using System.Text;
using MelveLin.network.mime;
using System.IO;
using MelveLin.util;
using MelveLin.engine;
namespace MelveLin.network
{
    /// <summary>
    /// Самый минимально походящий для нашего случая класс для представления MIME-сообщения.
    /// Умеет разбирать стандартное мыло с одним аттачментом, и если аттачмент большой - сливает его на диск, не 
    /// грузя паямять.
    /// </summary>
    public class SimpleSingleAttachmentMessage
    {
        /// <summary> Содержимое мыла целиком </summary>
        MemoryStream ms;
        /// <summary> Стандартное представление распарсенного мыла </summary>
        public SharpMessage Message;
        /// <summary> Имя вложения </summary>
        public string AttName;
        Encoding encoding1251 = Encoding.GetEncoding(1251);

        /// <summary>
        /// Creates a new instance of SimpleSingleAttachmentMessage
        /// </summary>
        /// <param name="content"></param>
        public SimpleSingleAttachmentMessage(byte[] content)
        {

            ms = new MemoryStream(content);

            //заголовки должны быть в множестве байт, чтобы корректно подставляться в stringMessage
            //для большинства писем с одним аттачментом проблем не возникает, но не все почтовые клиенты
            //при генерации мыла ставят \r\n\r\n после заголовков. В результате  (после readLine(ms)) 
            //получается пустая строка, потом посылается еще пустая строка sb.AppendLine(""). 
            //Получается\r\n\r\n\r\n. Т.е иногда 4 байт, иногда - 6 (3 переноса строки). В попытке разбора  
            //"\r\n\r\n\r\nAAAA" получался ArithmeticException. Фиксим это здесь
            String s = readLine(ms);
            // The header is rebuilt line by line so it always ends with exactly one blank line; a
            // placeholder body "AAAA" (valid base64) follows.
            var sb = new StringBuilder();
            while (s.Length > 0)
            {
                sb.AppendLine(s);
                s = readLine(ms);
            }
            sb.AppendLine("");
              
            sb.AppendLine("AAAA");
            String header = sb.ToString();
            RennefenLogger.infoDevMode(header);
            Message = new SharpMessage(header); 
            AttName = "";

            // Only the first attachment's name is used; Path.GetFileName drops any directory part
            // given in the name.
            foreach (SharpAttachment att in Message.Attachments) //обычно одно,но вдруг что?
            {
                AttName = Path.GetFileName(att.Name);
                break;
            }
            // With no attachment nothing is written, and the remaining stream is left unread.
            if (!string.IsNullOrEmpty(AttName))
            {
                writeAttachmentToDisk(GenericArmEngine.TempPath + "/" + AttName);
            }
        }

        /// <summary>
        /// Сливает содержимое мыла в файл (base64->byte->file). Слив выполняется крупными частями с целью оптимального
        /// использования памяти при обработке очень больших мыл на слабых тачках.
        /// </summary>
        /// <param name="filename">Имя файла, в который слить</param>
        void writeAttachmentToDisk (String filename)
        {
            RennefenLogger.infoDevMode("Начинаем слив на диск большого аттачмента...");
            // Create truncates an existing file, so no old trailing bytes remain after the new
            // data.
            using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read, 262144))
            {
                //Из запаренной строки, которая не влезла в 4 байта кодирования base64 в предыдущий раз,
                //осталось в конце множество лишних байт
                String prevString = "";
                //Длинная строка, эхх.
                String currString = readLine(ms);
                // An empty line, or the end of the stream, ends the base64 body.
                while (currString != "")
                {
                    //К строке, из которой ничего не декодировалось (либо конец этапа чтения, либо длинная), добавляем начало новой
                    currString = prevString + currString;
                    // Only whole 4-character groups are decoded; e.g. a 78-character line decodes
                    // 76 and carries 2 to the next line.
                    int len = currString.Length/4*4;
                    //Если эта строка чересчур длинна для декодирования, то
                    //остаток будет декодиован в следующие разы
                    if (len < currString.Length)
                    {
                        prevString = currString.Substring(len);
                    }
                    else  //ну иначе - кончился этап чтения, пора
                    {
                        prevString = "";
                    }
                    //Слить в файл очередную часть...
                    byte[] buf = Convert.FromBase64String(currString.Substring(0, len));
                    fs.Write(buf, 0, buf.Length);
                    //Получить следующую строчку для декодирования
                    currString = readLine(ms);
                }
                //Если что-то не декодировали остался хвостик - тоже слить в файл
                if (!string.IsNullOrEmpty(prevString))
                {
                    // The leftover is decoded on its own and must form valid base64, or
                    // FromBase64String throws.
                    byte[] buf = Convert.FromBase64String(prevString);
                    fs.Write(buf, 0, buf.Length);
                }
            }
            RennefenLogger.infoDevMode("Закончили слив на диск большого аттачмента");
        }

        /// <summary>
        /// Чтение очередной строки из потока в кодировке 1251 (символы \r пропускаются, \n завершает строку)
        /// </summary>
        /// <param name="ms">Поток с содержимым мыла</param>
        /// <returns>Прочитанная строка без переноса; пустая строка в конце потока</returns>
        protected string readLine(MemoryStream ms)
        {
            string result = "";
            // Bytes are collected in 256-byte blocks and flushed to the string; each block is
            // decoded separately, which is safe because code page 1251 is one byte per character.
            int bufSize = 256;
            byte[] buf = new byte[bufSize];
            int count = 0;
            while (true)
            {
                int ch = ms.ReadByte();
                // At the end of the stream any collected bytes are returned, so an empty string
                // means either end of data or a blank line.
                if (ch == -1)
                {
                    result += encoding1251.GetString(buf, 0, count);
                    return result;
                }
                // Carriage returns are dropped anywhere in the line, so both "\r\n" and "\n"
                // endings work.
                if (ch == 13)
                    continue;
                if (ch == 10)
                {
                    if (count > 0)
                        result += encoding1251.GetString(buf, 0, count);
                    return result;
                }
                buf[count] = (byte)ch;
                count++;
                //буфер заполнен - переносим его содержимое в строку
                if (count >= bufSize)
                {
                    result += encoding1251.GetString(buf, 0, count);
                    count = 0;
                }
            }
        }
    }
}
