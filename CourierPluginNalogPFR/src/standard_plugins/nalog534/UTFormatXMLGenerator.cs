/*
 * Adapts the FNS XML generator to the UT format. It adds КодНО to the document node, ОГРН to a
 * legal-entity taxpayer node, and a ПрПодп code to the signer node. AbnExtData gathers phone, ИНН,
 * ОГРН and identity-document name for a signer, either from a reference entry or from an abonent's
 * extended XML. It resolves the document code to a name through the ДокУЛ reference.
 */
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.settings;
using Courier.NET.VisualComponents;
using MelveLin.util;
using CourierPluginNalogPFR.standard_plugins.pfr;
using System;
using System.Collections.Generic;
using System.Xml;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public class UTFormatXMLGenerator : FNSFormatXMLGenerator
    {
        public bool isSignerNaimDocNodeNeeded = false;

        public UTFormatXMLGenerator(CourierExtDocForm form, CourierDocument document)
            : base(form, document)
        {

        }

        protected override XmlNode generateDocNode(XmlDocument xml)
        {
            XmlNode node = base.generateDocNode(xml);
            // КодНО is added to the node built by the base, with its value taken from
            // bz.taxAgency.
            XmlUtil.setAttrValue(node, "КодНО", bz.taxAgency.getValue());
            return node;
        }

        protected override XmlNode generateNPNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent npAbn)
        {
            XmlNode npNode = base.generateNPNode(form, xml, npAbn);
            // ОГРН is added only when the base produced an НПЮЛ sub-node; other taxpayer nodes are
            // left as they are.
            XmlNode npul = XmlUtil.getFirstSubnodeByTag(npNode, "НПЮЛ");
            if (npul != null)
            {
                XmlUtil.setAttrValue(npul, "ОГРН", npAbn.getExtProperty("ExtInfo/OGRN"));
            }
            return npNode;
        }
        protected override XmlNode generateSignerNode(CourierExtDocForm form, XmlDocument xml, CourierAbonent senderAbn, CourierRefEntry podpisAbnEntry)
        {
            XmlNode node = base.generateSignerNode(form, xml, senderAbn, podpisAbnEntry);
            // The representative test and the codes "3" and "4" go to setPrPodpAttr, which writes
            // ПрПодп.
            setPrPodpAttr(node, isUP(form, podpisAbnEntry), "3", "4");
            return node;
        }

        /// <summary>
        /// A representative always gets СвПред with НаимДок "Доверенность", even when aed.NaimDoc
        /// is set. Otherwise СвПред is added only for a non-empty NaimDoc, and when neither
        /// applies, no element is appended.
        /// </summary>
        public static void addNaimSignerDocNode(CourierExtDocForm form, XmlNode signer, AbnExtData aed, CourierRefEntry podpisAbnEntry)
        {
            if (isUP(form, podpisAbnEntry))
            {
                XmlNode spr = XmlUtil.AppendNode(signer, "СвПред");
                XmlUtil.setAttrValue(spr, "НаимДок", "Доверенность");
            }
            else if (!string.IsNullOrEmpty(aed.NaimDoc))
            {
                XmlNode spr = XmlUtil.AppendNode(signer, "СвПред");
                XmlUtil.setAttrValue(spr, "НаимДок", aed.NaimDoc);
            }
        }
        /// <summary>
        /// Вспомогательный класс для хранения дополнительных атрибутов организации/лица, отправляющего/подписывающего документ.
        /// <para>Содержит свойства:</para>
        /// <para>"Phone" - рабочий телефон</para>
        /// <para>"InnFl" - ИНН физического лица</para>
        /// <para>"NaimDoc" - наименование документа, удостоверяющего личность физического лица - подписанта</para>
        /// <para>"Ogrn" - ОГРН юридического лица - подписанта</para>
        /// </summary>
        public class AbnExtData
        {
            public string Phone { get; set; }
            public string InnFl { get; set; }
            public string NaimDoc { get; set; }
            public string Ogrn { get; set; }
            /// <summary>
            /// Null ИНН and ОГРН columns become "". An exception, for example from a null document
            /// code reaching getNaimDocFromDB, is swallowed, leaving NaimDoc, Phone and possibly
            /// InnFl and Ogrn null, so callers must expect nulls.
            /// </summary>
            public AbnExtData(CourierRefEntry podpisAbnEntry)
            {
                try
                {
                    InnFl = podpisAbnEntry.getColumnValue("ИНН");
                    Ogrn = podpisAbnEntry.getColumnValue("ОГРН");

                    string code = podpisAbnEntry.getColumnValue("Код вида документа");
                    NaimDoc = getNaimDocFromDB(code).Trim();
                    if (InnFl == null)
                        InnFl = "";
                    if (Ogrn == null)
                        Ogrn = "";
                    Phone = "";
                }
                catch (Exception)
                { }
            }

            /// <summary>
            /// Each missing ExtInfo node gives "". An exception, for example when there is no
            /// document element, leaves the later properties null.
            /// </summary>
            public AbnExtData(CourierAbonent senderAbn)
            {
                try
                {
                    XmlDocument xml = senderAbn.getExtInfoXml();
                    XmlNode phone = xml.DocumentElement.SelectSingleNode("ExtInfo/PhoneNumber");
                    Phone = phone == null ? "" : phone.InnerText.Trim();
                    XmlNode innfl = xml.DocumentElement.SelectSingleNode("ExtInfo/ИННФЛ");
                    InnFl = innfl == null ? "" : innfl.InnerText.Trim();
                    XmlNode ogrn = xml.DocumentElement.SelectSingleNode("ExtInfo/OGRN");
                    Ogrn = ogrn == null ? "" : ogrn.InnerText.Trim();

                    RennefenLogger.info("ищем узел КодВидДок");
                    XmlNode codenode = xml.DocumentElement.SelectSingleNode("ExtInfo/УЛ/КодВидДок");
                    RennefenLogger.info(codenode == null ? "NULL" : "узел найден");
                    string code = codenode == null ? "" : codenode.InnerText.Trim();
                    RennefenLogger.info("codedoc=" + code);
                    NaimDoc = getNaimDocFromDB(code).Trim();
                }
                catch (Exception)
                {}

            }

            /// <summary>
            /// Получить наименование документа по его коду из справочника ДокУЛ
            /// </summary>
            /// <param name="code">код документа</param>
            /// <returns>наименование документа</returns>
            private string getNaimDocFromDB(string code)
            {
                // An empty code returns "" without querying the reference.
                if (code.Length == 0)
                {
                    return "";
                }
                CourierReference reference = new CourierReference(CourierEngine.Instance);
                // Single quotes are doubled before being placed in the filter literal, so O'1
                // becomes O''1. The first matching entry's Value is returned, or "" when nothing
                // matches.
                List<CourierRefEntry> entries = reference.getAllEntries("ДокУЛ", string.Format("REF_CATEGORY='ДокУЛ' and REF_KEY='{0}'", code.Replace("'", "''")));
                if (entries.Count == 0)
                    return "";
                CourierRefEntry entry = entries[0];
                return entry.Value;
            }
        }

      
    }

}
