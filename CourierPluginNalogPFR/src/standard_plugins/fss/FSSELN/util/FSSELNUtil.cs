/*
 * Client for the ELN web service. createFSSELNClient takes the gateway URL from the settings.
 * getELNPrivateData builds a getPrivateLNData envelope, adds the registration number, ELN number
 * and SNILS, signs it and posts it. parseReestrFile signs and posts an envelope the caller has
 * already built. Both parse the reply into a response object. The signing certificate is looked up
 * on the first request and cached on the instance, and DoverGUID must be set before a request for
 * it to be included in the signature.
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

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util
{
    /// <summary>
    /// Клиент сервиса ЭЛН СФР (FileOperationsLn): SOAP-запросы getPrivateLNData и prParseReestrFile,
    /// подписанные ЭП страхователя (WS-Security, ГОСТ), отправляются POST-ом на адрес шлюза ЭЛН.
    /// </summary>
    public class FSSELNUtil
    {
        public enum ElnVersions { V11, V20 }

        public const string XMLNS_ELN = FSSELNResponseBase.XMLNS_ELN;

        public string ServiceUrl { get; private set; }
        public CourierAbonent Account { get; private set; }
        public ElnVersions ElnVersion { get; private set; }

        /// <summary>
        /// GUID МЧД представителя: ссылка на нее подписывается вместе с телом запроса
        /// </summary>
        public string DoverGUID { get; set; }

        /// <summary>
        /// Filled lazily by sign() and reused by every later request on this instance. A value
        /// assigned in advance skips the lookup.
        /// </summary>
        public X509Certificate2 ClientCert;

        public FSSELNUtil(string url, CourierAbonent account, ElnVersions elnVersion)
        {
            ServiceUrl = url;
            Account = account;
            ElnVersion = elnVersion;
        }

        public static FSSELNUtil createFSSELNClient(CourierAbonent account, ElnVersions elnVersion)
        {
            return new FSSELNUtil(getElnGateway(elnVersion), account, elnVersion);
        }

        public static ElnVersions getDefaultELNVersion()
        {
            // Reads the FSS ELNVersion setting, which defaults to "V20".
            return getElnVersion(CourierEngine.Instance.getSetting("FSS", "ELNVersion", "V20"));
        }

        public static string getDefaultELNVersionStr()
        {
            return getDefaultELNVersion().ToString();
        }

        /// <summary>
        /// "V11" / "1.1" -> V11; прочее - V20
        /// </summary>
        public static ElnVersions getElnVersion(string version)
        {
            // Dots are removed after trimming and uppercasing: "1.1" becomes "11" and maps to V11,
            // as does "V11". Empty, null or any other text maps to V20.
            string v = (version ?? "").Trim().ToUpperInvariant().Replace(".", "");
            return v == "V11" || v == "11" ? ElnVersions.V11 : ElnVersions.V20;
        }

        public static string getElnGateway(ElnVersions elnVersion)
        {
            // Returns an empty string when the setting is missing, and post() then stops with an
            // error before any request is sent.
            return CourierEngine.Instance.getSetting("FSS", "FSSELNGateway", "");
        }

        private XmlDocument sign(XmlDocument soap)
        {
            if (ClientCert == null)
                ClientCert = FSSGOSTUtil.findClientCert(Account, SignFSSDocPlugin.FSS_ELN_FLAGS, "сервису ЭЛН");
            // The request is signed with the insurer's certificate together with DoverGUID, which
            // may be null.
            return FSSGOSTUtil.signInsurerRequest(soap, Account, ClientCert, DoverGUID);
        }

        private string post(XmlDocument soap, string action)
        {
            if (string.IsNullOrEmpty(ServiceUrl))
                throw new Exception("В настройках не введен URL портала СФР ЭЛН!");
            // The SOAPAction is the ELN namespace followed by "/" and the method name.
            return FSSSOAPBase.post(ServiceUrl, soap, XMLNS_ELN + "/" + action, "сервиса ЭЛН");
        }

        /// <summary>
        /// Данные ЭЛН по номеру и СНИЛС застрахованного
        /// </summary>
        public FSSELNResponse getELNPrivateData(string elnNumber, string snils)
        {
            // The response object serves only as an envelope template here. The actual reply is
            // parsed into a new instance.
            FSSELNResponse template = new FSSELNResponse(ElnVersion);
            XmlDocument soap = template.generateSOAPTemplate("getPrivateLNData");
            // The method element is the first child of Body because generateSOAPTemplateExtra
            // appends only that element.
            XmlNode op = FSSSOAPBase.getBodyNode(soap).FirstChild;
            XmlUtil.AppendNodeWithNamespace(op, "regNum", XMLNS_ELN, Account.code);
            XmlUtil.AppendNodeWithNamespace(op, "lnCode", XMLNS_ELN, elnNumber);
            XmlUtil.AppendNodeWithNamespace(op, "snils", XMLNS_ELN, snils);
            // Signing happens after all parameters are appended, so the signature covers them. The
            // response does not throw on a bad status, so the caller checks Status.
            return new FSSELNResponse(post(sign(soap), "getPrivateLNData"), ElnVersion);
        }

        /// <summary>
        /// Отправка данных работодателя (реестра ЭЛН): doc - SOAP-сообщение prParseReestrFile документа
        /// </summary>
        public FSSELNReestrResponse parseReestrFile(CourierDocument document, XmlDocument doc)
        {
            // The LN_CODE header and the file name are used only in the log. doc is sent as given
            // after signing.
            RennefenLogger.info("Отправка данных работодателя по ЭЛН " + document.getHeader("LN_CODE") + " (" + document.filename + ")");
            return new FSSELNReestrResponse(post(sign(doc), "prParseReestrFile"), ElnVersion);
        }
    }
}
