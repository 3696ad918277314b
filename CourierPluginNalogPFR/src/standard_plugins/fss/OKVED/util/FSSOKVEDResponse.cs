/*
 * Reads the service's reply to okvedConfirmRequest. The constructor hands the SOAP text to the
 * base class, and parseData fills SoapResponse from the payload element through
 * OkvedConfirmOpenServiceClient.readBaseResponse. getPayload is static and is also used by
 * OKVEDProcessResultResponse, so both replies turn a SOAP Fault into the same exception.
 */
using System;
using System.Xml;
using CourierPluginNalogPFR.FSSOkved;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED.util
{
    /// <summary>
    /// Ответ сервиса ОВЭД на заявление (okvedConfirmResponse): транспортный идентификатор и статус
    /// </summary>
    public class FSSOKVEDResponse : FSSOKVEDBase
    {
        public baseResponse SoapResponse { get; private set; }

        public FSSOKVEDResponse(string soap) : base(soap)
        {
        }

        /// <summary>
        /// Содержательная часть ответа; SOAP Fault - исключение с текстом ошибки
        /// </summary>
        public static XmlElement getPayload(XmlDocument soap)
        {
            XmlElement body = getBodyNode(soap);
            // Non-element children such as whitespace or comments are skipped, and the first
            // element decides the result.
            foreach (XmlNode n in body.ChildNodes)
                if (n is XmlElement)
                {
                    if (n.LocalName == "Fault")
                    {
                        // faultstring is the SOAP 1.1 reason; otherwise Text in any namespace, as
                        // in a SOAP 1.2 Reason, is tried; if neither is present, the whole Fault
                        // text goes into the message.
                        XmlNodeList reason = ((XmlElement)n).GetElementsByTagName("faultstring");
                        if (reason.Count == 0)
                            reason = ((XmlElement)n).GetElementsByTagName("Text", "*");
                        throw new Exception("Сервис ОВЭД вернул ошибку: " + (reason.Count > 0 ? reason[0].InnerText : n.InnerText));
                    }
                    // Only the first element child is returned; any later elements in Body are
                    // ignored.
                    return (XmlElement)n;
                }
            // Reached when Body has no element child at all.
            throw new Exception("Пустой ответ сервиса ОВЭД");
        }

        protected override void parseData()
        {
            SoapResponse = new baseResponse();
            OkvedConfirmOpenServiceClient.readBaseResponse(getPayload(xmlDoc), SoapResponse);
        }
    }
}
