using System;
using System.Collections.Generic;

namespace MelveLin.network
{
    /// <summary>
    /// Контракт клиента для протокола получения почты
    /// </summary>
    public interface IMailReceivingClient
    {
        // FullServerResponse will have a hostname of the server in the first element.
        // [0] = POP9 server
        // [1] = CRAM-MD5 Challenge
        // [2] = Auth Succeeded response from the server.
        List<String> FullServerResponse { get; set; }

        /// <summary>
        /// These credentials and options are read by connect/login; set them before calling.
        /// </summary>
        String UserName { get; set; }
        String Password { get; set; }
        Boolean UseSSL { get; set; }
        Boolean UseStartTLS { get; set; }
        String AuthType { get; set; }
        String LastServerResponse { get; set; }
        /// <summary>
        /// Информация об установленном SSL-соединении
        /// </summary>
        String sslInfo { get; set; }
        /// <summary>
        /// Filled by list(), with one size per message.
        /// </summary>
        List<Int64> MessageSizes { get; set; }
        Int32 TotalMsgCount { get; set; }
        Int64 TotalMsgSize { get; set; }
        /// <summary>
        /// Список поддерживаемых серверов сертификатов
        /// </summary>
        List<String> knownCerverCerts { get; set; }


        /// <summary>
        /// Метод выполняет соединение
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="timeout"></param>
        /// <param name="connTimeout"></param>
        void connect(String host, Int32 port, Int32 timeout, Int32 connTimeout);

        /// <summary>
        /// Выполняет вход на сервер
        /// </summary>
        /// <returns></returns>
        Boolean login();

        /// <summary>
        /// Оборвать соединение
        /// </summary>
        /// <returns></returns>
        Boolean quit();

        /// <summary>
        /// Пустая команда NOOP
        /// </summary>
        /// <returns></returns>
        Boolean noop();

        /// <summary>
        /// Пометить сообщение для удаления
        /// Удаление фактически происходит при выполнении команды "quit"
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        Boolean deleteMessage(Int32 n);

        /// <summary>
        /// Получить сообщение по его ИД в виде строки
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        String retrieveMessage(Int32 n);

        /// <summary>
        /// Получить сообщение по его ИД в виде массива байтов
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        Byte[] retrieveMessageBytes(Int32 n);

        /// <summary>
        /// Загрузить письмо в файл
        /// </summary>
        /// <param name="n"></param>
        /// <param name="tmpFileName"></param>
        /// <returns></returns>
        Boolean retrieveMessageToFile(Int32 n, String tmpFileName);

        /// <summary>
        /// Возвращает список сообщений
        /// </summary>
        /// <returns></returns>
        Boolean list();

        /// <summary>
        /// Получает последнюю версию приложения под именем <paramref name="appname"/>
        /// </summary>
        /// <param name="appname">Имя приложения для обновления</param>
        /// <returns></returns>
        String getLastClientVersionFromServer(String appname);
    }

}
