/*
 * Builds the XML body of a request document in format 5.05 and reads part of it back.
 * fillDocumentNode appends, in order, the payer, the sender, the signer, and then the ЗапрИнфУсл
 * element. That element gets the tax office, service code and answer format, an optional period
 * and an optional КБК block, and the document date is set last. requestNode keeps the written
 * request element for later use. parseDocNode restores only the КБК list, and the static helpers
 * map a service code to a display name and say whether it takes a period.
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
    /// запрос (КНД 1166101) формат 5.05
    /// </summary>
    public class IONRequest505 : Document534Base {
        public const string KND = "1166101";

        public string RequestServiceCode { get; set; }
        public string KPP { get; set; }
        /// <summary>
        /// Both dates default to the moment of construction and are written only when AddPeriod is
        /// true.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;
        public string AnswerFormat { get; set; }
        public bool AddPeriod { get; set; }
        /// <summary>
        /// When true, ПрКБК becomes "1", no codes are listed even if KBKList has some, and ЗапрКБК
        /// is written even for an empty list.
        /// </summary>
        public bool PrKBK { get; set; }
        public System.Collections.Generic.List<string> KBKList { get; set; } = new System.Collections.Generic.List<string>();



        /// <summary>
        /// Null until fillDocumentNode runs, then it holds the ЗапрИнфУсл element just appended.
        /// </summary>
        public System.Xml.XmlNode requestNode;

        public IONRequest505() {
            knd = KND;
            formatVersion = "5.05";
        }

        protected override void fillDocumentNode(XmlElement docNode) {
            // СвНП
            XmlElement snp = xml.CreateElement("СвНП");
            docNode.AppendChild(snp);
            // This writes KPP into the shared payerInfo object before output, so the change stays
            // after the call.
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
            // The period is written only on request. The service code does not switch it on here,
            // even for codes where isPeriodNeeded is true.
            if (AddPeriod) {
                XmlElement period = XmlUtil.AppendNode(requestNode, "Период");
                XmlUtil.setAttrValue(period, "ДатаНач", StartDate.ToString("dd.MM.yyyy"));
                XmlUtil.setAttrValue(period, "ДатаКон", EndDate.ToString("dd.MM.yyyy"));
            }
            // Example: code "4" with an empty list and PrKBK false still writes ЗапрКБК, with
            // ПрКБК="2" and no children.
            if (RequestServiceCode == "4" || (KBKList.Count > 0) || PrKBK)
            {
                XmlElement requestKbc = XmlUtil.AppendNode(requestNode, "ЗапрКБК");
                XmlUtil.setAttrValue(requestKbc, "ПрКБК", PrKBK ? "1" : "2");
            // In 5.05 each code gets its own ПеречКБК element, with the code in the КБК attribute.
            // With no codes, ЗапрКБК has only ПрКБК.
            if (!PrKBK) { 
            foreach (string kbc in KBKList) {                
                    XmlElement kbcListElm = XmlUtil.AppendNode(requestKbc, "ПеречКБК"); 
                    XmlUtil.setAttrValue(kbcListElm, "КБК", kbc);
                }
            }
            }
            XmlUtil.setAttrValue(docNode, "ДатаДок", DocDate.ToString("dd.MM.yyyy")); //обязательно должен быть после  СвНП, т.к. по ХСД расположен GetАР_PRO_DOCDATE
        }

        /// <summary>
        /// Format 5.05 knows only services 3–7. Other codes give the fallback text.
        /// </summary>
        public static String getServiceName(String requestServiceCode) {
            // The fallback includes the code itself, so "9" gives "Неизвестный тип сервиса 9".
            string name = "Неизвестный тип сервиса " + requestServiceCode;
            switch (requestServiceCode) {
                case "3": name = "КНД 1166108: Перечень налоговых деклараций (расчетов) и бухгалтерской отчетности"; break;
                case "4": name = "КНД 1160070: Акт сверки принадлежности сумм денежных средств"; break;
                case "5": name = "КНД 1120101: Справка об исполнении обязанности по уплате налогов, сборов, пеней, штрафов, процентов"; break;
                case "6": name = "КНД 1120502: Справка о принадлежности сумм денежных средств, перечисленных в качестве единого налогового платежа"; break;
                case "7": name = "КНД 1160082: Справка о наличии по состоянию на дату формирования справки положительного, отрицательного или нулевого сальдо"; break;

            }
            return name;
        }

        /// <summary>
        /// In 5.05 only services 3, 4 and 6 need a period.
        /// </summary>
        public static bool isPeriodNeeded(String requestServiceCode) {
            // This is an exact string match, so " 3" or "03" gives false.
            return requestServiceCode == "3" || requestServiceCode == "4" || requestServiceCode == "6";
        }

        /// <summary>
        /// Virtual so a subclass can change the signer output. With no signerInfo, no Подписант
        /// element is written.
        /// </summary>
        protected virtual void appendSignerInfo(XmlElement docNode) {            
            if (signerInfo != null) {
                signerInfo.appendSignerInfoXML(docNode, "Подписант");              
            }
        }

        /// <summary>
        /// Only KBKList is filled from the parsed XML. Every other property keeps the value it had
        /// before.
        /// </summary>
        protected override void parseDocNode(XmlNode docNode) {
            // This reads ПеречКБК elements with the code in the КБК attribute, the shape written
            // above. It appends without clearing.
            System.Xml.XmlNodeList kbkList = docNode.SelectNodes("ЗапрИнфУсл/ЗапрКБК/ПеречКБК");
            foreach (XmlNode kbkNode in kbkList) {
                // An element without a КБК attribute adds an empty string to the list.
                KBKList.Add(((XmlElement)kbkNode).GetAttribute("КБК"));
            }
        }
    }
}
