/*
 * Builds and reads the XML body of a format 5.06 information-service request with KND 1166101. The
 * constructor sets the KND and format version. fillDocumentNode appends the taxpayer, sender,
 * signer and ЗапрИнфУсл sections from the public properties, and then sets ДатаДок. parseDocNode
 * reads back only the КБК list. The static helpers map a service code to a description and say
 * which codes call for a period, but fillDocumentNode does not use them and decides on the period
 * from AddPeriod alone.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION {
    /// <summary>
    /// запрос (КНД 1166101) формат 5.06
    /// </summary>
    public class IONRequest506 : Document534Base {
        public const string KND = "1166101";

        public string RequestServiceCode { get; set; }
        public string KPP { get; set; }
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;
        public string AnswerFormat { get; set; }
        public bool AddPeriod { get; set; }
        public bool PrKBK { get; set; }
        public System.Collections.Generic.List<string> KBKList { get; set; } = new System.Collections.Generic.List<string>();



        /// <summary>
        /// Holds the ЗапрИнфУсл element from the last fillDocumentNode call, so it stays null until
        /// that call runs.
        /// </summary>
        public System.Xml.XmlNode requestNode;

        public IONRequest506() {
            knd = KND;
            formatVersion = "5.06";
        }

        protected override void fillDocumentNode(XmlElement docNode) {
            // СвНП
            XmlElement snp = xml.CreateElement("СвНП");
            docNode.AppendChild(snp);
            // Copies KPP into the shared payerInfo before it is serialized, so the payer object
            // keeps this KPP after the call.
            payerInfo.kpp = KPP;
            payerInfo.appendAbonentInfoXML(snp, "НПЮЛ", "НПФЛ", false, false);
            // СвОтпр
            XmlElement so = xml.CreateElement("СвОтпр");
            docNode.AppendChild(so);
            senderInfo.appendAbonentInfoXML(so, "СвОтпрЮЛ", "СвОтпрФЛ", true, false);
            // Подписант
            appendSignerInfo(docNode);
            // ЗапрИнфУсл
            requestNode = XmlUtil.AppendNode(docNode, "ЗапрИнфУсл");
            XmlUtil.setAttrValue(requestNode, "ИФНС", TaxCode);
            XmlUtil.setAttrValue(requestNode, "КодЗапр", RequestServiceCode);
            XmlUtil.setAttrValue(requestNode, "ФормОтв", AnswerFormat);
            if (AddPeriod) {
                XmlElement period = XmlUtil.AppendNode(requestNode, "Период");
                XmlUtil.setAttrValue(period, "ДатаНач", StartDate.ToString("dd.MM.yyyy"));
                XmlUtil.setAttrValue(period, "ДатаКон", EndDate.ToString("dd.MM.yyyy"));
            }
            // ЗапрКБК is written when the code is "4", when any КБК is listed, or when PrKBK is
            // set. With PrKBK the flag is "1" and no list is written. Otherwise the flag is "2"
            // and ПеречКБК holds one КБК per entry. For example, code "4" with an empty list and
            // PrKBK false gives ПрКБК="2" with an empty ПеречКБК.
            if (RequestServiceCode == "4" || (KBKList.Count > 0) || PrKBK) {
                XmlElement requestKbc = XmlUtil.AppendNode(requestNode, "ЗапрКБК");
                XmlUtil.setAttrValue(requestKbc, "ПрКБК", PrKBK ? "1" : "2");
                if (!PrKBK) {
                    XmlElement kbcListElm = XmlUtil.AppendNode(requestKbc, "ПеречКБК");
                    foreach (string kbc in KBKList) {
                        XmlUtil.AppendNode(kbcListElm, "КБК", kbc);
                    }
                }
            }
            XmlUtil.setAttrValue(docNode, "ДатаДок", DocDate.ToString("dd.MM.yyyy")); //обязательно должен быть после  СвНП, т.к. по ХСД расположен GetАР_PRO_DOCDATE
        }

        /// <summary>
        /// Codes "3" through "9" get a fixed description. Any other value, including "1", "2" or
        /// null, falls through to the unknown-service text with the code appended.
        /// </summary>
        public static String getServiceName(String requestServiceCode) {
            string name = "Неизвестный тип сервиса " + requestServiceCode;
            switch (requestServiceCode) {
                case "3": name = "КНД 1166108: Перечень налоговых деклараций (расчетов) и бухгалтерской отчетности"; break;
                case "4": name = "КНД 1160070: Акт сверки принадлежности сумм денежных средств"; break;
                case "5": name = "КНД 1120101: Справка об исполнении обязанности по уплате налогов, сборов, пеней, штрафов, процентов"; break;
                case "6": name = "КНД 1120502: Справка о принадлежности сумм денежных средств, перечисленных в качестве единого налогового платежа"; break;
                case "7": name = "КНД 1160082: Справка о наличии по состоянию на дату формирования справки положительного, отрицательного или нулевого сальдо"; break;
                case "8": name = "КНД 1120518: Cведения о наличии (отсутствии) задолженности в размере отрицательного сальдо ЕНС"; break;
                case "9": name = "КНД 1120525: Cправка о принадлежности сумм денежных средств, перечисленных в качестве единого налогового платежа (агрегированные данные)"; break;

            }
            return name;
        }

        /// <summary>
        /// Returns true for 3, 4, 6, 8 and 9, and false for 5, 7 and any other value.
        /// </summary>
        public static bool isPeriodNeeded(String requestServiceCode) {
            return requestServiceCode == "3" || requestServiceCode == "4" || requestServiceCode == "6" || requestServiceCode == "8" || requestServiceCode == "9";
        }

        /// <summary>
        /// With no signerInfo, the Подписант element is left out entirely.
        /// </summary>
        protected virtual void appendSignerInfo(XmlElement docNode) {            
            if (signerInfo != null) {
                signerInfo.appendSignerInfoXML(docNode, "Подписант");              
            }
        }

        /// <summary>
        /// The КБК values are read relative to the document node and appended to KBKList, so an
        /// instance that already has entries keeps them as well.
        /// </summary>
        protected override void parseDocNode(XmlNode docNode) {
            System.Xml.XmlNodeList kbkList = docNode.SelectNodes("ЗапрИнфУсл/ЗапрКБК/ПеречКБК/КБК");
            foreach (XmlNode kbkNode in kbkList) {
                KBKList.Add(kbkNode.InnerText);
            }
        }
    }
}
