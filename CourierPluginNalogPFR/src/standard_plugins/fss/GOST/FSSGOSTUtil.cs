using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.GOST
{
    /// <summary>
    /// Общие приемы работы с XML сообщений СФР перед подписью ГОСТ
    /// </summary>
    public class FSSGOSTUtil
    {
        /// <summary>
        /// Удаляет переносы строк и пробельные узлы между тэгами (подпись считается от документа в таком виде)
        /// </summary>
        public static XmlDocument removeWhitespaces(XmlDocument xml)
        {
            XmlDocument res = new XmlDocument() { PreserveWhitespace = false };
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = false }))
                    xml.Save(w);
                ms.Position = 0;
                res.Load(ms);
            }
            res.PreserveWhitespace = true;
            return res;
        }

        /// <summary>
        /// Личный сертификат учетной записи для подписи запросов к сервису СФР: с правом rights,
        /// а если таких нет - с правом подписи
        /// </summary>
        public static X509Certificate2 findClientCert(CourierAbonent account, int rights, string serviceName)
        {
            List<CourierCert> certs = account.getMyCertificatesForSigning(rights, false);
            if (certs.Count == 0)
                certs = account.getMyCertificatesForSigning(1, false);
            foreach (CourierCert cert in certs)
            {
                try
                {
                    X509Certificate2 res = CryptUtils.getCertFromStore(cert.Thumbprint, StoreName.My, StoreLocation.CurrentUser);
                    if (res != null)
                        return res;
                }
                catch (Exception ex)
                {
                    RennefenLogger.warn("Сертификат " + cert.Thumbprint + " недоступен: " + ex.Message);
                }
            }
            throw new Exception("Не найдено ни одного личного сертификата учетной записи " + account.code + " для подписи запросов к " + serviceName + "!");
        }

        /// <summary>
        /// Подпись тела SOAP-запроса ЭП страхователя (wsu:Id тела - "OGRN_" + рег. номер) со ссылкой на МЧД
        /// представителя (doverGUID); так подписываются запросы к сервисам ЭЛН и ОВЭД
        /// </summary>
        public static XmlDocument signInsurerRequest(XmlDocument soap, CourierAbonent account, X509Certificate2 cert, string doverGUID)
        {
            string regNum = account.code;
            FSSSOAPBase.getBodyNode(soap).SetAttribute("Id", FSSSOAPBase.WSU_NAMESPACE, "OGRN_" + regNum);
            soap = removeWhitespaces(soap);
            SignedXmlCryptUtil.setGostProviderType(cert);
            FSSCryptUtilGOST.GenerateSignedXml(soap, "http://eln.fss.ru/actor/insurer/" + regNum, cert, "OGRN", regNum,
                FSSEDODoverUtil.generateDoverObjectXml(doverGUID));
            return soap;
        }
    }
}
