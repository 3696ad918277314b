using System;
using System.Collections.Generic;

namespace MelveLin.network
{
    /// <summary>
    /// Контракт клиента для протоколы SMTP (отправка почты)
    /// </summary>
    public interface IMailSendingClient
    {
        /// <summary>
        /// Set the TLS flags and the auth type before login().
        /// </summary>
        List<String> LastServerResponseFull { get; set; }
        String UserName { get; set; }
        String Password { get; set; }
        Boolean UseSSL { get; set; }
        Boolean UseStartTLS { get; set; }
        String AuthType { get; set; }
        /// <summary>
        /// Свойства необходимые для отображения прогресса
        /// Должно быть в ClientSmtp = transferred bytes count
        ///</summary>
        Int64 CurrentMsgTransferred { get; set; }
        /// <summary>
        /// Together with CurrentMsgTransferred it gives the progress ratio. E.g. 512 of 2048 bytes
        /// is 25%.
        /// </summary>
        Int64 CurrentMsgSize { get; set; }

        /// <summary>
        /// Поддерживает ли сервер команду STARTTLS
        /// </summary>
        Boolean isServerSTARTTLSCapable { get; set; }

        /// <summary>
        /// Максимальный размер отправляемого/принимаемого письма в байтах
        /// </summary>
        Int64 maxMsgSize { get; set; }

        /// <summary>
        /// Поддерживаемые сервером методы аутнтефикации
        /// </summary>
        String serverAuthSupported { get; set; }

        /// <summary>
        /// Ответ последней команды
        /// </summary>
        String LastServerResponse { get; set; }

        /// <summary>
        /// Информация об установленном SSL-соединении
        /// </summary>
        String sslInfo { get; set; }

        /// <summary>
        /// Список поддерживаемых серверов сертификатов
        /// </summary>
        List<String> knownCerverCerts { get; set; }

        /// <summary>
        /// Метод выполняет соединение с сервером в соответствии с протоколом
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
        /// "Отменяет" RCPT команды с адресатами по данному почтовому сообщению
        /// </summary>
        /// <returns></returns>
        Boolean rset();

        /// <summary>
        /// Пустая команда NOOP
        /// </summary>
        /// <returns></returns>
        Boolean noop();

        /// <summary>
        /// Отослать сообщение
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="size"></param>
        /// <param name="content"></param>
        /// <param name="attFilename"></param>
        /// <returns></returns>
        Boolean sendMail(String from, String to, Int32 size, Byte[] content, String attFilename);
        
        /// <summary>
        /// Отослать сообщения из файла
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="tmpFileName"></param>
        /// <param name="attFilename"></param>
        /// <param name="transId"></param>
        /// <returns></returns>
        Boolean sendMailFromFile(String from, String to, String tmpFileName, String attFilename, String transId);



        /// <summary>
        /// Выполняет немного старомодную рассылку почтовых сообщений
        /// </summary>
        /// <param name="from">От кого</param>
        /// <param name="to">На каких адресатов выполнить рассылку</param>
        /// <param name="content">Массив байтов отправляемого сообщения</param>
        /// <param name="attFileName">Имя сообщения</param>
        /// <param name="transId">ИД транспортного конверта</param>
        /// <returns></returns>
        Boolean sendMailBinary(String from, String to, Byte[] content, String attFileName, String transId);
    }
}
