/*
 * Client for the fund's ОВЭД confirmation service. createFSSOKVEDClient takes the endpoint from
 * the FSS/FSSOKVEDGateway setting. Both calls go through sign and then post. sign picks a
 * certificate on first use and caches it in ClientCert, then signs the body with DoverGUID as the
 * representative's power-of-attorney reference. Set DoverGUID before sending, because it is read
 * at signing time. post rejects an empty URL and derives SOAPAction from GTW_NS and the operation
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.fss.GOST;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED.util
{
    /// <summary>
    /// Клиент сервиса подтверждения ОВЭД СФР: заявление (okvedConfirmRequest) и запрос результата
    /// (getResultByIdRequest) подписываются ЭП страхователя (WS-Security, ГОСТ) и отправляются POST-ом
    /// на адрес [FSS] FSSOKVEDGateway.
    /// </summary>
    public class FSSOKVEDUtil
    {
        /// <summary>
        /// Base of every SOAPAction, e.g. okvedConfirmRequest gives GTW_NS +
        /// "/OkvedConfirmOpenService/okvedConfirmRequest".
        /// </summary>
        public const string GTW_NS = "http://gtw.ws.fss.ru/openservice/okvedconfirmgtw";

        public string ServiceUrl { get; private set; }
        public CourierAbonent Account { get; private set; }

        /// <summary>
        /// GUID МЧД представителя: ссылка на нее подписывается вместе с телом запроса
        /// </summary>
        public string DoverGUID { get; set; }

        /// <summary>
        /// May be set by the caller beforehand; otherwise the first sign looks it up, and later
        /// requests reuse it.
        /// </summary>
        public X509Certificate2 ClientCert;

        public FSSOKVEDUtil(string url, CourierAbonent account)
        {
            ServiceUrl = url;
            Account = account;
        }

        public static FSSOKVEDUtil createFSSOKVEDClient(CourierAbonent account)
        {
            return new FSSOKVEDUtil(getOkvedGateway(), account);
        }

        public static string getOkvedGateway()
        {
            // An empty default makes post throw until the setting is filled.
            return CourierEngine.Instance.getSetting("FSS", "FSSOKVEDGateway", "");
        }

        private XmlDocument sign(XmlDocument soap)
        {
            // Looks for certificates with the ОВЭД rights first; findClientCert falls back to
            // plain signing rights and throws if none can be opened from the store.
            if (ClientCert == null)
                ClientCert = FSSGOSTUtil.findClientCert(Account, SignFSSDocPlugin.FSS_OKVED_FLAGS, "сервису ОВЭД");
            // Signing sets the Body Id to "OGRN_" plus the account code and rewrites the document
            // without whitespace, so the returned document, not the argument, has to be posted.
            return FSSGOSTUtil.signInsurerRequest(soap, Account, ClientCert, DoverGUID);
        }

        private string post(XmlDocument soap, string action)
        {
            if (string.IsNullOrEmpty(ServiceUrl))
                throw new Exception("В настройках не введен URL портала СФР ОКВЭД!");
            return FSSSOAPBase.post(ServiceUrl, soap, GTW_NS + "/OkvedConfirmOpenService/" + action, "сервиса ОВЭД");
        }

        /// <summary>
        /// Отправка заявления: soap - SOAP-сообщение документа (okvedConfirmRequest)
        /// </summary>
        public FSSOKVEDResponse sendRequest(CourierDocument document, XmlDocument soap)
        {
            RennefenLogger.info("Отправка заявления о подтверждении ОВЭД " + document.filename);
            // The caller's soap must already hold the okvedConfirmRequest operation in its Body.
            return new FSSOKVEDResponse(post(sign(soap), "okvedConfirmRequest"));
        }

        /// <summary>
        /// Результат обработки заявления по его транспортному идентификатору (реквизит transportId)
        /// </summary>
        public OKVEDProcessResultResponse getResultById(CourierDocument document)
        {
            FSSOKVEDRequest req = new FSSOKVEDRequest();
            // The template puts the operation element as the first child of Body, and op relies on
            // that.
            XmlDocument soap = req.generateSOAPTemplate("getResultByIdRequest");
            XmlNode op = FSSSOAPBase.getBodyNode(soap).FirstChild;
            FSSOkved.systemInfo info = FSSOKVEDBase.generateSystemInfo();
            // systemInfo and its children are created without a namespace, and only the operation
            // element carries the service prefix.
            XmlElement sys = (XmlElement)op.AppendChild(soap.CreateElement("systemInfo"));
            sys.AppendChild(soap.CreateElement("specVersion")).InnerText = info.specVersion;
            sys.AppendChild(soap.CreateElement("software")).InnerText = info.software;
            sys.AppendChild(soap.CreateElement("softwareVersion")).InnerText = info.softwareVersion;
            // The transport id comes from the document's transportId header.
            op.AppendChild(soap.CreateElement("transportId")).InnerText = document.getHeader("transportId");
            return new OKVEDProcessResultResponse(post(sign(soap), "getResultByIdRequest"));
        }
    }
}
