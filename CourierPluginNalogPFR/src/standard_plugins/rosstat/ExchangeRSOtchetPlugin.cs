/*
 * Builds the report-description XML that goes with an outgoing statistics report and sets the
 * fixed subject for these messages. init sets the document type, the main document type and the
 * package-signature flag. addDescriptionFile reads the year, period type, period number, report
 * number and report kind from the document headers, and fills defaults with a logged warning when
 * one is missing. It then builds an "описаниеОтчета" tree, encodes it in Windows-1251 and adds it
 * to the container as a separate XML document.
 */
using System;
using System.Text;
using System.Xml;
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    /// <summary>
    /// Плагин для работы с <b>Отчетом (бухгалтерская статистическая отчетность)</b>.
    /// </summary>
    [CourierDocPlugin]
    public class ExchangeRSOtchetPlugin : ExchangeRSDocPlugin {
        protected override void init() {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат";
            mainDocType = "отчет";
            addPackDescSignature = true;
        }
        /// <summary>
        /// При наличии файла, содержащего один или несколько отчетов статистики, создаем для него вложенный файл, содержащий описание отчетности.
        /// </summary>
		/// <returns>Возвращает тот же документ, куда положили описание отчетности (до окончательного формирования пакета).</returns>
		protected override UniFormDocument addDescriptionFile(UniFormatContainer container) {
            // Only the year check treats null as missing. The period type and period number checks
            // below compare only with the empty string.
            String reportYear = document.getHeader("ГодОтч");
            if (string.IsNullOrEmpty(reportYear)) {
                // The fallback year comes from the local clock. For example, a report prepared in
                // January without a ГодОтч header is described with the new year.
                reportYear = DateTime.Now.ToString("yyyy");
                RennefenLogger.warn("Не удалось определить год отчетности из заголовков для описания, ставим текущий!");
            }
            String reportPeriodType = document.getHeader("ТипПериода");
            if (reportPeriodType == "") {
                reportPeriodType = "месяц";
                RennefenLogger.warn("Не удалось определить тип периода из заголовков для описания, ставим месяц!");
            }
            String reportPeriodNum = document.getHeader("НомерПериода");
            if (reportPeriodNum == "") {
                reportPeriodNum = "1";
                RennefenLogger.warn("Не удалось определить номер периода из заголовков для описания, ставим 1!");
            }
            String KND = document.Code;
            // For the generic code "БухСтатОтч", the form identifier is taken from the КНД header
            // instead of the document code.
            if (KND == "БухСтатОтч") KND = document.getHeader("КНД"); //обработка не вполне корректного файла, который может запроектировать создание 10 уведомления вместо 4
            XmlDocument descDoc = new XmlDocument();
            XmlElement rootNode = XmlUtil.AppendNode(descDoc, "описаниеОтчета", null);
            // ОКПО is filled from the local organization's code, not from a document header.
            XmlUtil.AppendNode(rootNode, "ОКПО", engine.LocalOrganization.code);
            XmlElement formNode = XmlUtil.AppendNode(rootNode, "форма", null);
            XmlUtil.AppendNode(formNode, "название", document.description); //отдаем в описание то, что в расшифровке отчета (для БО))
            XmlUtil.AppendNode(formNode, "идентификатор", KND);
            XmlUtil.AppendNode(rootNode, "год", reportYear);
            XmlUtil.AppendNode(rootNode, "типПериода", reportPeriodType);
            XmlUtil.AppendNode(rootNode, "номерПериода", reportPeriodNum);
            XmlUtil.AppendNode(rootNode, "номерОтчета", document.getHeader("НомерОтч"));
            XmlUtil.AppendNode(rootNode, "видОтчета", document.getHeader("ВидОтч"));
            RSUniDocument uniDoc = new RSUniDocument();
            uniDoc.DocContent = XmlUtil.getXmlByteArray(descDoc, Encoding.GetEncoding(1251), true, " ");
            // The GUID and the file name come from two separate calls, so the ".bin" name does not
            // repeat the document GUID.
            uniDoc.DocGUID = TextUtils.getGUIDNoDashes();
            uniDoc.DocFileName = TextUtils.getGUIDNoDashes() + ".bin";
            uniDoc.UseOriginalFileName = false;
            uniDoc.DocContentType = "xml";
            uniDoc.DocType = "описаниеОтчета";
            container.addDocument(uniDoc);
            // The returned object is the same one just added to the container, so callers can
            // still change it before the package is finalised.
            return uniDoc;
        }
        public override string generateMsgSubject() {
            return "stat-unformal";
        }
    }
}
