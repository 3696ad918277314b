/*
 * Builds and reads back the XML of a KND 1166101 information service request to the tax authority,
 * format 5.07. Callers fill the public properties first. fillDocumentNode then writes the payer,
 * sender and signer blocks, followed by the ЗапрИнфУсл request element, whose optional parts are
 * switched on by the boolean properties. parseDocNode reads back only the KBK, KPP and OKTMO
 * lists. The static helpers map a service code to a display name and tell whether that service
 * takes a period.
 */
using MelveLin.util;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION
{
    public class IONRequest507 : Document534Base
    {
        public const string KND = "1166101";
        /// <summary>
        /// fillDocumentNode sets this to the ЗапрИнфУсл element it creates, so it stays null until
        /// the document node has been filled.
        /// </summary>
        public XmlNode requestNode = null;

        public string RequestServiceCode { get; set; }
        public string KPPText { get; set; }
        /// <summary>
        /// The three lists start empty, so an untouched request writes none of their blocks unless
        /// the matching flag is set.
        /// </summary>
        public List<string> KBKList { get; set; } = new List<string>();
        public List<string> KPPList { get; set; } = new List<string>();
        public List<string> OKTMOList { get; set; } = new List<string>();
        public string AnswerFormat { get; set; }

        public bool AddPeriod { get; set; } = false;
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now;

        public bool DetalSpr { get; set; } = false;
        public bool DetalSved { get; set; } = false;
        public bool InfPrNach { get; set; } = false;
        public bool RaschSummPeni { get; set; } = false;
        public bool DetalNachSumm { get; set; } = false;

        public bool SvDetalSum { get; set; } = false;
        public string PrPredDetalCode { get; set; }
        public string KvartalCode { get; set; }
        public string Year { get; set; }

        public string mchd { get; set; }

        /// <summary>
        /// Setting a Pr flag to true means all values of that kind: the request gets attribute
        /// value 1 and no list, and the matching list is ignored.
        /// </summary>
        public bool PrKBK { get; set; } = false;
        public bool PrKPP { get; set; } = false;
        public bool PrOKTMO { get; set; } = false;
        /// <summary>
        /// PrNalogi gates all three KBK, KPP and OKTMO blocks. When it is false, none of them is
        /// written, whatever the lists or the other flags hold.
        /// </summary>
        public bool PrNalogi { get; set; } = false;

        public IONRequest507()
        {
            // The constructor fixes the KND code and format version 5.07 for every instance.
            knd = KND;
            formatVersion = "5.07";
        }

        protected override void fillDocumentNode(XmlElement docNode)
        {
            XmlElement payer = xml.CreateElement("СвНП");
            docNode.AppendChild(payer);
            // KPPText overwrites the payer's KPP before the payer block is written, so it replaces
            // whatever KPP payerInfo held.
            this.payerInfo.kpp = this.KPPText;
            this.payerInfo.appendAbonentInfoXML(payer, "НПЮЛ", "НПФЛ", false, false);

            XmlElement sender = xml.CreateElement("СвОтпр");
            docNode.AppendChild(sender);
            this.senderInfo.appendAbonentInfoXML(sender, "СвОтпрЮЛ", "СвОтпрФЛ", true, false);

            appendSignerInfo(docNode);


            requestNode = XmlUtil.AppendNode(docNode, "ЗапрИнфУсл");
            XmlUtil.setAttrValue(requestNode, "ИФНС", this.TaxCode);
            XmlUtil.setAttrValue(requestNode, "КодЗапр", this.RequestServiceCode);
            XmlUtil.setAttrValue(requestNode, "ФормОтв", this.AnswerFormat);
            // The period dates are written only when AddPeriod is set, in dd.MM.yyyy form;
            // isPeriodNeeded is not consulted here.
            if (AddPeriod)
            {
                XmlElement period = XmlUtil.AppendNode(requestNode, "Период");
                XmlUtil.setAttrValue(period, "ДатаНач", StartDate.ToString("dd.MM.yyyy"));
                XmlUtil.setAttrValue(period, "ДатаКон", EndDate.ToString("dd.MM.yyyy"));
            }

            // Each of the four detail flags becomes "1" or "0". The СвДеталСум child is added only
            // when SvDetalSum is set, and it gets only the attributes whose text is non-empty.
            if (DetalSpr)
            {
                XmlElement detalSpr = XmlUtil.AppendNode(requestNode, "ДеталСпр");
                XmlUtil.setAttrValue(detalSpr, "ДеталСвед", DetalSved ? "1" : "0");
                XmlUtil.setAttrValue(detalSpr, "ИнфПрНач", InfPrNach ? "1" : "0");
                XmlUtil.setAttrValue(detalSpr, "РасчСуммПени", RaschSummPeni ? "1" : "0");
                XmlUtil.setAttrValue(detalSpr, "ДеталНачСумм", DetalNachSumm ? "1" : "0");

                if (SvDetalSum)
                {
                    XmlElement detalSum = XmlUtil.AppendNode(detalSpr, "СвДеталСум");
                    if (!string.IsNullOrEmpty(PrPredDetalCode))
                    {
                        XmlUtil.setAttrValue(detalSum, "ПрПредДетал", PrPredDetalCode);
                    }
                    if (!string.IsNullOrEmpty(KvartalCode))
                    {
                        XmlUtil.setAttrValue(detalSum, "Квартал", KvartalCode);
                    }
                    if (!string.IsNullOrEmpty(Year))
                    {
                        XmlUtil.setAttrValue(detalSum, "Год", Year);
                    }
                }
            }


            if (PrNalogi)
            {
                // Example: PrKBK false with two codes gives ПрКБК="2" and a ПеречКБК with two КБК
                // children. PrKBK true gives ПрКБК="1" with no list. PrKBK false with an empty
                // list omits ЗапрКБК entirely.
                if (KBKList.Count > 0 || PrKBK)
                {
                    XmlElement zaprKbk = XmlUtil.AppendNode(requestNode, "ЗапрКБК");
                    XmlUtil.setAttrValue(zaprKbk, "ПрКБК", PrKBK ? "1" : "2");
                    if (!PrKBK)
                    {
                        XmlElement perechKBK = XmlUtil.AppendNode(zaprKbk, "ПеречКБК");
                        foreach (string kbk in KBKList)
                        {
                            XmlUtil.AppendNode(perechKBK, "КБК", kbk);
                        }
                    }
                }

                // Service code 4 gets no KPP or OKTMO blocks, even if lists or flags are set.
                if (RequestServiceCode != "4")   //в документе 1160070 этих параметров нет
                {   
                    if (KPPList.Count > 0 || PrKPP)
                    {
                        XmlElement zaprKpp = XmlUtil.AppendNode(requestNode, "ЗапрКПП");
                        XmlUtil.setAttrValue(zaprKpp, "ПрКПП", PrKPP ? "1" : "2");
                        if (!PrKPP)
                        {
                            XmlElement perechKPP = XmlUtil.AppendNode(zaprKpp, "ПеречКПП");
                            foreach (string kpp in KPPList)
                            {
                                XmlUtil.AppendNode(perechKPP, "КПП", kpp);
                            }
                        }
                    }

                    if (OKTMOList.Count > 0 || PrOKTMO)
                    {
                        XmlElement zaprOKTMO = XmlUtil.AppendNode(requestNode, "ЗапрОКТМО");
                        XmlUtil.setAttrValue(zaprOKTMO, "ПрОКТМО", PrOKTMO ? "1" : "2");
                        if (!PrOKTMO)
                        {
                            XmlElement perechOKTMO = XmlUtil.AppendNode(zaprOKTMO, "ПеречОКТМО");
                            foreach (string oktmo in OKTMOList)
                            {
                                XmlUtil.AppendNode(perechOKTMO, "ОКТМО", oktmo);
                            }
                        }
                    }
                }
            }

            // The document date attribute is set last, on the document node itself, after all its
            // children.
            XmlUtil.setAttrValue(docNode, "ДатаДок", this.DocDate.ToString("dd.MM.yyyy"));
        }
        /// <summary>
        /// Returns a KND-labelled name for service codes 3 to 9. Any other code, including null,
        /// yields the unknown-service text with the code appended.
        /// </summary>
        public static string getServiceName(string requestServiceCode)
        {
            string DocumentName = "Неизвестный тип сервиса " + requestServiceCode;

            switch (requestServiceCode)
            {
                case "3":
                    DocumentName = "КНД 1166108: Перечень налоговых деклараций (расчетов) и бухгалтерской отчетности";
                    break;
                case "4":
                    DocumentName = "КНД 1160070: Акт сверки принадлежности сумм денежных средств";
                    break;
                case "5":
                    DocumentName = "КНД 1120101: Справка об исполнении обязанности по уплате налогов, сборов, пеней, штрафов, процентов";
                    break;
                case "6":
                    DocumentName = "КНД 1120502: Справка о принадлежности сумм денежных средств, перечисленных в качестве единого налогового платежа";
                    break;
                case "7":
                    DocumentName = "КНД 1160082: Справка о наличии по состоянию на дату формирования справки положительного, отрицательного или нулевого сальдо";
                    break;
                case "8":
                    DocumentName = "КНД 1120518: Cведения о наличии (отсутствии) задолженности в размере отрицательного сальдо ЕНС";
                    break;
                case "9":
                    DocumentName = "КНД 1120525: Cправка о принадлежности сумм денежных средств, перечисленных в качестве единого налогового платежа (агрегированные данные)";
                    break;
            }
            return DocumentName;
        }

        public static bool isPeriodNeeded(string requestServiceCode)
        {
            // Returns true for codes 3, 4, 6, 8 and 9. Codes 5 and 7, and any other value, return
            // false.
            return requestServiceCode == "3" || requestServiceCode == "4" || requestServiceCode == "6" || requestServiceCode == "8" || requestServiceCode == "9";
        }

        protected virtual void appendSignerInfo(XmlElement docNode)
        {
            // Without signer info, no Подписант element is written.
            if (this.signerInfo != null)
            {
                appendSignerInfoXML507(docNode, "Подписант");
            }
        }

        /// <summary>
        /// Writes the signer's name and the signing basis. ПрПодп is 2, with a СвПред block, only
        /// when signerExtraInfo exists and its signType is 2; otherwise it is 1.
        /// </summary>
        public virtual XmlElement appendSignerInfoXML507(XmlNode node, string tagName)
        {
            XmlDocument doc = node.OwnerDocument;

            XmlElement el = doc.CreateElement(tagName);

            XmlElement FIOnode = doc.CreateElement("ФИО");

            XmlUtil.setAttrValue(FIOnode, "Фамилия", this.signerInfo.fio.lastName);
            XmlUtil.setAttrValue(FIOnode, "Имя", this.signerInfo.fio.firstName);
            // The middle name goes through setAttrValueIfNull, unlike the first and last names,
            // which use setAttrValue.
            XmlUtil.setAttrValueIfNull(FIOnode, "Отчество", this.signerInfo.fio.middleName);

            el.AppendChild(FIOnode);

            node.AppendChild(el);

            if (this.signerInfo.signerExtraInfo != null && this.signerInfo.signerExtraInfo.signType == 2)
            {
                XmlUtil.setAttrValue(el, "ПрПодп", "2");
                XmlElement signerInfo = XmlUtil.AppendNode(el, "СвПред");
                // The representative's document name is the mchd text when one is given, otherwise
                // "Доверенность".
                XmlUtil.setAttrValue(signerInfo, "НаимДок", string.IsNullOrEmpty(this.mchd) ? "Доверенность" : this.mchd);
            }
            else
            {
                XmlUtil.setAttrValue(el, "ПрПодп", "1");
            }

            return el;
        }

        /// <summary>
        /// Appends the KBK, KPP and OKTMO values found under ЗапрИнфУсл to the existing lists
        /// without clearing them, so parsing twice duplicates entries. The Pr flags and the other
        /// properties are not restored.
        /// </summary>
        protected override void parseDocNode(XmlNode docNode)
        {
            XmlNodeList KBKs = docNode.SelectNodes("ЗапрИнфУсл/ЗапрКБК/ПеречКБК/КБК");
            XmlNodeList KPPs = docNode.SelectNodes("ЗапрИнфУсл/ЗапрКПП/ПеречКПП/КПП");
            XmlNodeList OKTMOs = docNode.SelectNodes("ЗапрИнфУсл/ЗапрОКТМО/ПеречОКТМО/ОКТМО");
            foreach (XmlNode KBK in KBKs)
            {
                KBKList.Add(KBK.InnerText);
            }
            foreach (XmlNode KPP in KPPs)
            {
                KPPList.Add(KPP.InnerText);
            }
            foreach (XmlNode OKTMO in OKTMOs)
            {
                OKTMOList.Add(OKTMO.InnerText);
            }
        }
    }
}
