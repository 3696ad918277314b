// Клиент HTTP-портала обмена (СОЭД). Протокол, по которому с ним должен совпадать сервер (в т.ч. замена портала в stubs/):
//
//   Url - адрес портала из настроек (SOEDHTTPPortalURL и т.п.), к нему дописывается имя операции (через "/", если его нет).
//   Каждый запрос несет HTTP-заголовок "RennefenClient: CourierNET" (FNSPortalUtil.getRequest);
//   параметры GET - в строке запроса, в UTF-8 (Uri.EscapeDataString); ответы читаются в windows-1251 (FNSPortalUtil.decodeStream).
//   Ошибка (в т.ч. неверный пароль) - любой HTTP-статус и XML-ответ с элементом <Error>текст</Error>: текст доходит до пользователя.
//
//   GET  {Url}/GetMessageStat?email=E&password=P
//        -> <Stat Count="2" Size="12345"/>                       (число и общий размер непрочитанных сообщений)
//   GET  {Url}/GetMessageList?email=E&password=P&quick=0|1
//        -> <Messages><Message Id="..." From="адрес отправителя" ExchangeId="X-Message-ID" Filename="имя вложения" Size="123"/>...</Messages>
//   GET  {Url}/GetMessage?email=E&password=P&id=ID&filename=F&start=N&max=M
//        -> 200, application/octet-stream: байты сообщения с позиции N, не более M; заголовок X-Total-Size - полный размер
//   GET  {Url}/MarkMessageRead?email=E&password=P&id=ID&filename=F
//        -> <Result Status="OK"/>                                (сообщение больше не выдается в GetMessageList/GetMessageStat)
//   POST {Url}/PostMessage  multipart/form-data (FNSPortalUtil.sendMultipartHTTPPost), поля:
//        email, password, exchangeid, mailto, subject, extraheaders, offset, totalsize, RennefenClient, и файл в поле "filein";
//        большое сообщение идет частями не длиннее MaxChunkSize с возрастающим offset;
//        -> на промежуточную часть <Result Status="Partial" Received="N"/>,
//           на последнюю <Result Status="Accepted" Id="..."/> (внутри может быть <Warning>замечание портала</Warning>)
//   GET  {Url}/GetContragentNames?type=T&inns=ИНН1,ИНН2
//        -> <Абоненты><Абонент ИНН="..." КПП="..." Наим="..."/>...</Абоненты>, при ошибке <ERROR>текст</ERROR>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using MelveLin.util;

namespace MelveLin.network
{
    /// <summary>
    /// Клиент HTTP-портала обмена: отправка, список, получение и отметка о прочтении сообщений
    /// </summary>
    public class SOEDHttpPortalClient : IPortalClient
    {
        public delegate void OnTransferProgressEvent(long bytesTransferred);

        /// <summary>Ход передачи текущего сообщения (байт передано)</summary>
        public OnTransferProgressEvent OnTransferProgress;

        public string Url { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public int MaxChunkSize { get; set; }

        /// <summary>Размер текущего передаваемого сообщения</summary>
        public long currentMsgSize = 0;

        /// <summary>Текст последней ошибки getMessage</summary>
        public string LastError = "";

        public SOEDHttpPortalClient()
        {
            Url = "";
            Email = "";
            Password = "";
            MaxChunkSize = 65536;
        }

        string action(string name, params string[] args)
        {
            string res = (Url.EndsWith("/") ? "" : "/") + name;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                res += (i == 0 ? "?" : "&") + args[i] + "=" + Uri.EscapeDataString(args[i + 1] ?? "");
            }
            return res;
        }

        void progress(long bytes)
        {
            OnTransferProgressEvent handler = OnTransferProgress;
            if (handler != null) handler(bytes);
        }

        /// <summary>
        /// Ответ сервера; ошибка HTTP с ответом портала становится HttpPortalException с его текстом
        /// </summary>
        static WebResponse getResponse(HttpWebRequest req)
        {
            try
            {
                return req.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                FNSPortalUtil.processResult(ex.Response);
                throw new HttpPortalException("Ошибка обмена с порталом: " + ex.Message, "", ex.Response.Headers);
            }
        }

        XmlDocument get(string act)
        {
            using (WebResponse resp = getResponse(FNSPortalUtil.getRequest(Url, act)))
            {
                return FNSPortalUtil.processResult(resp);
            }
        }

        public void GetMessageStat(out Int32 count, out Int64 size)
        {
            XmlDocument res = get(action("GetMessageStat", "email", Email, "password", Password));
            XmlElement stat = res.DocumentElement;
            count = Int32.Parse(stat.GetAttribute("Count"));
            size = Int64.Parse(stat.GetAttribute("Size"));
        }

        public List<HttpMsgInfo> GetMessageList(bool isQuickCheck = false)
        {
            XmlDocument res = get(action("GetMessageList", "email", Email, "password", Password, "quick", isQuickCheck ? "1" : "0"));
            List<HttpMsgInfo> list = new List<HttpMsgInfo>();
            foreach (XmlElement m in res.GetElementsByTagName("Message"))
            {
                list.Add(new HttpMsgInfo(m.GetAttribute("Id"), m.GetAttribute("From"), m.GetAttribute("ExchangeId"), m.GetAttribute("Filename")));
            }
            return list;
        }

        /// <summary>
        /// Сообщение целиком (частями по MaxChunkSize, начиная со startPos); null - ошибка (текст в LastError)
        /// </summary>
        public Byte[] getMessage(String id, String filename, Int32 startPos = 0)
        {
            LastError = "";
            try
            {
                MemoryStream ms = new MemoryStream();
                long pos = startPos;
                long total = -1;
                do
                {
                    HttpWebRequest req = FNSPortalUtil.getRequest(Url, action("GetMessage", "email", Email, "password", Password,
                        "id", id, "filename", filename, "start", pos.ToString(), "max", MaxChunkSize.ToString()));
                    using (WebResponse resp = getResponse(req))
                    {
                        if (resp.ContentType != null && resp.ContentType.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            FNSPortalUtil.processResult(resp);
                            throw new HttpPortalException("Портал не выдал содержимое сообщения " + filename, "", resp.Headers);
                        }
                        long t;
                        if (Int64.TryParse(resp.Headers["X-Total-Size"], out t)) total = t;
                        currentMsgSize = total > 0 ? total : resp.ContentLength;
                        long before = ms.Length;
                        using (Stream s = resp.GetResponseStream())
                        {
                            copyStream(s, ms);
                        }
                        long got = ms.Length - before;
                        pos += got;
                        progress(pos);
                        if (got == 0) break;
                    }
                }
                while (total > 0 && pos < total);
                return ms.ToArray();
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        static void copyStream(Stream from, Stream to)
        {
            byte[] buf = new byte[65536];
            int n;
            while ((n = from.Read(buf, 0, buf.Length)) > 0) to.Write(buf, 0, n);
        }

        public XmlDocument MarkMessageRead(String id, String filename)
        {
            return get(action("MarkMessageRead", "email", Email, "password", Password, "id", id, "filename", filename));
        }

        /// <summary>
        /// Отправка сообщения частями по MaxChunkSize. Отказ портала - null и его текст в warningMsg;
        /// замечания портала к принятому сообщению - тоже в warningMsg.
        /// </summary>
        public XmlDocument PostMessage(String filename, String ExchangeId, String mailTo, Byte[] content, out String warningMsg, Int32 sentBytesCount = 0, String subject = "", String ExtraHeaders = "")
        {
            warningMsg = "";
            currentMsgSize = content.LongLength;
            int chunk = MaxChunkSize > 0 ? MaxChunkSize : content.Length;
            int offset = sentBytesCount;
            XmlDocument res = null;
            try
            {
                do
                {
                    int len = Math.Min(chunk, content.Length - offset);
                    byte[] part = new byte[len];
                    Buffer.BlockCopy(content, offset, part, 0, len);
                    Dictionary<string, string> fields = new Dictionary<string, string>();
                    fields.Add("email", Email);
                    fields.Add("password", Password);
                    fields.Add("exchangeid", ExchangeId ?? "");
                    fields.Add("mailto", mailTo ?? "");
                    fields.Add("subject", subject ?? "");
                    fields.Add("extraheaders", ExtraHeaders ?? "");
                    fields.Add("offset", offset.ToString());
                    fields.Add("totalsize", content.Length.ToString());
                    HttpWebRequest req = FNSPortalUtil.getRequest(Url, action("PostMessage"));
                    WebResponse resp;
                    try
                    {
                        resp = FNSPortalUtil.sendMultipartHTTPPost(req, filename, part, fields);
                    }
                    catch (WebException ex)
                    {
                        if (ex.Response == null) throw;
                        resp = ex.Response;
                    }
                    using (resp)
                    {
                        res = FNSPortalUtil.processResult(resp);
                    }
                    offset += len;
                    progress(offset);
                }
                while (offset < content.Length);
            }
            catch (HttpPortalException ex)
            {
                warningMsg = ex.Message;
                return null;
            }
            XmlNodeList warnings = res.GetElementsByTagName("Warning");
            foreach (XmlNode w in warnings)
            {
                warningMsg += (warningMsg.Length > 0 ? "\r\n" : "") + w.InnerText;
            }
            return res;
        }

        /// <summary>
        /// Наименования абонентов портала заданного типа по списку ИНН через запятую
        /// </summary>
        public XmlDocument getContragentNames(string abnType, string innList)
        {
            using (WebResponse resp = getResponse(FNSPortalUtil.getRequest(Url, action("GetContragentNames", "type", abnType, "inns", innList))))
            {
                return FNSPortalUtil.processResult(resp);
            }
        }
    }
}
