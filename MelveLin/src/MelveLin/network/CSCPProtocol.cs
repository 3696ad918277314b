// Клиент сервера ЦСЦП (обмен файлами через каталоги сервера). Протокол, с которым должен совпадать
// сервер (в т.ч. замена сервера в stubs/):
//
//   TCP, строки в UTF-8, оканчиваются CRLF; параметры команды отделены от нее пробелом, друг от друга - табуляцией.
//   Ответ - строка "OK [значение]" или "ERR текст" (текст ошибки, в т.ч. отказа в доступе, доходит до пользователя).
//   Пути - от корня каталогов пользователя на сервере, части через "/".
//
//   при соединении               -> OK приветствие
//   LOGIN логин\tпароль          -> OK | ERR (неверный логин или пароль)
//   LIST путь                    -> OK N, затем N строк - имена файлов каталога (подкаталоги - с "/" в конце);
//                                   нет каталога - OK 0
//   PUT путь\tдлина + байты файла -> OK                 (каталоги создаются)
//   GET путь                     -> OK длина + байты файла
//   DELE путь                    -> OK                  (файл удаляется)
//   QUIT                         -> OK, сервер закрывает соединение
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace MelveLin.network
{
    /// <summary>
    /// Сессия обмена с сервером ЦСЦП: вход, список каталога, отправка и получение файлов
    /// </summary>
    public class CSCPProtocol : ICSCPProtocol
    {
        private TcpClient client;
        private Stream stream;

        public void Connect(string host, string port)
        {
            int portNumber;
            if (String.IsNullOrEmpty(host) || !Int32.TryParse(port, out portNumber))
                throw new Exception("Не заданы адрес и порт сервера ЦСЦП (свойства host и port абонента сервера)");
            client = new TcpClient(host, portNumber);
            client.ReceiveTimeout = 60000;
            client.SendTimeout = 60000;
            stream = client.GetStream();
            readReply();
        }

        public void Disconnect()
        {
            if (client != null)
                client.Close();
            client = null;
            stream = null;
        }

        public void Login(string login, string password)
        {
            command("LOGIN " + login + "\t" + password);
        }

        public void Logout()
        {
            if (stream != null)
                command("QUIT");
        }

        public string[] ListDirectories(string serverPath)
        {
            int count = Int32.Parse(command("LIST " + serverPath));
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = readLine();
            return names;
        }

        public void SendFile(byte[] file, string serverPath)
        {
            writeLine("PUT " + serverPath + "\t" + file.Length);
            stream.Write(file, 0, file.Length);
            readReply();
        }

        public void SendFile(string filePath, string serverPath)
        {
            SendFile(File.ReadAllBytes(filePath), serverPath);
        }

        /// <summary>
        /// Забрать все файлы каталога сервера в локальный каталог; полученный файл удаляется с сервера
        /// </summary>
        public void ReceiveFiles(string serverPath, string saveDirectory)
        {
            List<string> files = new List<string>(ListDirectories(serverPath)).FindAll(n => !n.EndsWith("/"));
            foreach (string name in files)
            {
                string path = serverPath.TrimEnd('/') + "/" + name;
                byte[] content = new byte[Int64.Parse(command("GET " + path))];
                for (int read = 0, n; read < content.Length; read += n)
                    if ((n = stream.Read(content, read, content.Length - read)) <= 0)
                        throw new IOException("Сервер ЦСЦП закрыл соединение при передаче файла " + name);
                File.WriteAllBytes(Path.Combine(saveDirectory, name), content);
                command("DELE " + path);
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        private string command(string line)
        {
            writeLine(line);
            return readReply();
        }

        private void writeLine(string line)
        {
            if (stream == null)
                throw new InvalidOperationException("Нет соединения с сервером ЦСЦП");
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Значение ответа OK; ответ ERR - исключение с текстом сервера</summary>
        private string readReply()
        {
            string reply = readLine();
            if (reply.StartsWith("OK"))
                return reply.Substring(2).Trim();
            throw new Exception("Сервер ЦСЦП: " + (reply.StartsWith("ERR") ? reply.Substring(3).Trim() : reply));
        }

        private string readLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                    throw new IOException("Сервер ЦСЦП закрыл соединение");
                if (b != '\r')
                    line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }
    }
}
