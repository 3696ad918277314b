using System;

namespace MelveLin.network
{
    /// <summary>
    /// Контракт протокола ЦСЦП
    /// </summary>
    public interface ICSCPProtocol : IDisposable
    {
        /// <summary>
        /// Выполнить соединение с сервером по протоколу ЦЦСП - ациклично
        /// </summary>
        void Connect(string host, string port);

        /// <summary>
        /// Выполнить отсоединение от сервера по протоколу ЦЦСП 
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Выполнить соединение с сервером по протоколу ЦЦСП - цикличный метод
        /// </summary>
        /// <param name="login"> Имя пользователя </param>
        /// <param name="password"> Пароль </param>
        void Login(string login, string password);

        /// <summary>
        /// Выполнить отсоединение от сервера по протоколу ЦЦСП
        /// </summary>
        void Logout();

        /// <summary>
        /// Получить список директорий на сервере
        /// </summary>
        /// <param name="serverPath"> Путь на сервере </param>
        /// <returns></returns>
        string[] ListDirectories(string serverPath);

        /// <summary>
        /// Отправить массив байтов
        /// </summary>
        /// <param name="file"> Массив байтов кодированных в Base64 </param>
        /// <param name="serverPath"> Путь на сервере </param>
        void SendFile(Byte[] file, string serverPath);

        /// <summary>
        /// Отправить файл
        /// </summary>
        /// <param name="filePath"> Путь в локальной системе до файла </param>
        /// <param name="serverPath"> Путь на сервере </param>
        void SendFile(string filePath, string serverPath);

        /// <summary>
        /// Получить файл с сервера
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="saveDirectory"></param>
        void ReceiveFiles(string serverPath, string saveDirectory);
    }
}
