using System;
using System.Text;
using System.IO;
using MelveLin.network.mime;
using MelveLin.util;
namespace MelveLin.network
{
    public class SimplePOP3BinaryMimeMessage
    {
        /// <summary>
        /// Разбор MIME-сообщения из промежуточного файла и слив вложений на диск
        /// </summary>
        /// <param name="inputFileName">Имя промежуточного файла</param>
        /// <param name="outFileName">Имя файла, в который запишутся вложения</param>
        /// <param name="standardMime">На выходе - является ли это сообщением MIME в старом формате (не бинарный MIME)</param>
        /// <returns>Объект типа Message, описывающий MIME-сообщение (заголовки и прочее до вложений)</returns>
        public static SharpMessage parseMessage(string inputFileName, string outFileName, out bool standardMime)
        {
            standardMime = false;
            using (FileStream fsIn = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fsOut = new FileStream(outFileName, FileMode.Create, FileAccess.Write))
                {
                    //буфер для чтения заголовка MIME-сообщения по POP3
                    byte[] buffer = new byte[65536];
                    // Only one read of at most 64 KB is made, so a header longer than that, or a
                    // short read, is treated as having no blank line.
                    int count = fsIn.Read(buffer, 0, 65536);
                    string buff = Encoding.ASCII.GetString(buffer, 0, count);
                    // The header ends at the first blank line; ASCII decoding turns any non-ASCII
                    // byte into '?' but keeps the byte offsets equal to character offsets.
                    int bodyIndex = buff.IndexOf("\r\n\r\n");
                    // A result of zero (blank line at the very start) or no blank line is treated
                    // as classic MIME, and the output file is left empty.
                    if (bodyIndex <= 0)
                    {
                        standardMime = true;
                        return new SharpMessage(buff);
                    }
                    else
                    {
                        SharpMessage mess = new SharpMessage(buff.Substring(0, bodyIndex + 4));
                        // Seeking to bodyIndex + 4 skips the header and the "\r\n\r\n"; e.g. a
                        // blank line found at 100 starts the body at byte 104.
                        fsIn.Seek(bodyIndex + 4, SeekOrigin.Begin);
                        //сливаем остывльное содержимое на диск в виде бинарных данных
                        ZipUtils.copyStream(fsIn, fsOut);
                        return mess;
                    }
                }
            }
        }
    }
}
