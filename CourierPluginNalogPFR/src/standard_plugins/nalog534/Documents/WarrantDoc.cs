/*
 * Represents a power of attorney and checks it against the abonent of a document being imported.
 * checkWarrant decodes the bytes, compares the format version with the current one from
 * ImportNalogXmlPlugin534, then parses the document into the fields that parseDocNode fills:
 * represented payer, representative, signer, number and validity dates. Each failed check appends
 * one line to the returned text, so an empty string means every check passed. Exceptions are not
 * thrown to the caller; they are shown, logged and appended as well.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents
{
    public class WarrantDoc : Document534Base
    {
        /// <summary>
        /// warDoc is assigned a new instance before anything can fail, so the caller always gets an
        /// object, possibly only partly filled. testAbn is modified by this call: an empty inn
        /// becomes twelve zeros and a null kpp becomes an empty string.
        /// </summary>
        public static string checkWarrant(byte[] dovcontent, AbonentInfo testAbn, out WarrantDoc warDoc)
        {
            string error = "";
            warDoc = new WarrantDoc();
            try
            {
                XmlDocument xmlDov = new XmlDocument();
                // The bytes are decoded with Encoding.Default before LoadXml. Because LoadXml
                // takes a string, any encoding named in the XML declaration plays no part in
                // decoding.
                string xmlDovStr = Encoding.Default.GetString(dovcontent);
                xmlDov.LoadXml(xmlDovStr);
                string vers = XmlUtil.getAttrValue(xmlDov.DocumentElement, "ВерсФорм");
                string DOVFormatCurr = ImportNalogXmlPlugin534.getCurrentDoverVersion();
                // A version mismatch is only reported. Parsing and the later checks still run, so
                // several problems can be listed at once.
                if (!vers.Equals(DOVFormatCurr))
                {
                    error += "Версия формата " + vers + " доверенности не совпадает с текущими требованиями (" + DOVFormatCurr + "). Вероятно, Вы должны обновить (перегенерировать) данный файл!\r\n";
                }
                warDoc.parse(xmlDov);
                // beginDate holds a date at midnight and is compared with the current time. A
                // warrant that starts today is therefore already valid.
                if (warDoc.beginDate > DateTime.Now)
                    error += "Выбранная доверенность еще не вступила в силу. Начало действия " + warDoc.beginDate.Value.ToString("dd.MM.yyyy") + ".\r\n";
                // endDate stays null when ДатаОкон is absent, meaning no expiry. It is compared
                // with today's date, so a warrant ending today still passes.
                if (warDoc.endDate != null && warDoc.endDate < DateTime.Now.Date)
                    error += "Выбранная доверенность просрочена. Окончание действия " + warDoc.endDate.Value.ToString("dd.MM.yyyy") + ".\r\n";
                AbonentInfo representer = warDoc.representedPayer;
                if (representer == null)
                    error += "Не обнаружена информация о Представляемом Лице.\r\n";
                else
                {
                    // Empty INNs on both sides are normalised to twelve zeros. Two empty INNs
                    // therefore compare equal, while one empty and one filled still differ.
                    if (string.IsNullOrEmpty(representer.inn))
                        representer.inn = "000000000000";
                    if (string.IsNullOrEmpty(testAbn.inn))
                        testAbn.inn = "000000000000";

                    if (!representer.inn.Equals(testAbn.inn))
                        error += "Не совпадают ИНН НП (Предст.лица) в доверенности " + representer.inn + " и в импортируемом документе " + testAbn.inn + ".\r\n";
                    if (representer.kpp == null)
                        representer.kpp = "";
                    if (testAbn.kpp == null)
                        testAbn.kpp = "";
                    // The KPP check runs only when the imported document has a KPP. It can be
                    // switched off through the Dover/CheckKPP setting, which defaults to true. A
                    // warrant KPP with an empty imported KPP passes.
                    if (testAbn.kpp != "")
                    {
                        if (!representer.kpp.Equals(testAbn.kpp) && CourierEngine.Instance.getBoolSetting("Dover", "CheckKPP", true))
                            error += "Не совпадают КПП НП (Предст.лица) в доверенности " + representer.kpp + " и в импортируемом документе " + testAbn.kpp + ".\r\n";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as malformed XML or a missing element inside parseDocNode,
                // ends the checks here. The exception is shown in a warning, logged, and added to
                // the result text.
                GenericArmGUI.getInstance().showWarningMessage("Общая ошибка проверки доверенности:\r\n" + ex, null);
                RennefenLogger.error("Общая ошибка проверки доверенности", ex);
                error += "Общая ошибка проверки доверенности: " + ex.Message + "\r\n";
            }
            return error;
        }
        public AbonentInfo representedPayer;
        public AbonentInfo accRepresentative;
        public AbonentInfo accRepSigner;
        public DateTime? beginDate;
        public DateTime? endDate;
        public string DoverNum;
        /// <summary>
        /// Presets form code 1166005 and format version 5.03 in the inherited fields.
        /// </summary>
        public WarrantDoc()
        {
            knd = "1166005";
            formatVersion = "5.03";
        }
        protected override void parseDocNode(XmlNode docNode)
        {
            //Информация о НП, от имени которого представляются документы
            XmlNode representerNode = docNode.SelectSingleNode("СвПредст").ChildNodes[0];
            representedPayer = new AbonentInfo();
            representedPayer.parse(representerNode);
            //Полномочия представителя
            XmlNode repNode = docNode.SelectSingleNode("СвУпПред").SelectSingleNode("СвПред");
            XmlNode accRepNode = repNode.SelectSingleNode("СвОрг");
            if (accRepNode == null)
                accRepresentative = null;
            else
            {
                accRepresentative = new AbonentInfo();
                accRepresentative.parse(accRepNode);
            }
            XmlNode accRepSignerNode = repNode.SelectSingleNode("СведФизЛ");
            accRepSigner = new AbonentInfo();
            accRepSigner.parse(accRepSignerNode);
            // Without an organisation, accRepresentative refers to the same AbonentInfo object as
            // accRepSigner.
            if (accRepresentative == null)
                accRepresentative = accRepSigner;

            XmlNode dateNode = docNode.SelectSingleNode("УчСвДов");
            DoverNum = dateNode.Attributes["НомДовер"].Value;
            // НомДовер and ДатаНач are required; a missing one gives a null attribute and throws.
            // Dates must match dd.MM.yyyy exactly under ru-RU.
            IFormatProvider provider = new CultureInfo("ru-RU", true);
            beginDate = DateTime.ParseExact(dateNode.Attributes["ДатаНач"].Value, "dd.MM.yyyy", provider);
            // ДатаОкон is optional; without it endDate keeps its null value.
            XmlAttribute okonAttr = dateNode.Attributes["ДатаОкон"];
            if (okonAttr != null)
                endDate = DateTime.ParseExact(okonAttr.Value, "dd.MM.yyyy", provider);
        }        
    }
}
