/*
 * Finishes a newly inserted TCZAYAV534 document from its form: it fills the XML headers, stores
 * the transport file in the filestore, adds a warrant if one is needed and runs the format check.
 * Both tax codes start as the form's tax agency value; in one-window mode the organisation's КодНО
 * replaces TaxCode1. If adding the warrant fails, the document stays saved but the check is
 * skipped, so its state is left as it was. A passing check moves the document to CHECKED. The
 * draft folder counters are refreshed in every case.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.util;
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using com.rennefen.mns.formatchecker.intf;
using Courier.NET.GUI;
using MelveLin.GUI;
using CourierPluginNalogPFR.standard_plugins.nalog534.Declaration;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.TC
{
    [CourierDocPlugin]
    internal class CreateTCDocPlugin : CreateFNSDocPlugin
    {
        protected override void init()
        {
            // base.init runs first, so the docType set next overrides anything the base assigns.
            base.init();
            docType = "TCZAYAV534";
        }

        public override void addWarrantIfNeed(string TaxCode1, string TaxCode2)
        {
            ImportTCZayavPlugin534 importPlugin = new ImportTCZayavPlugin534();
            // Hands the current document and a TC import plugin to the inherited overload, which
            // does the warrant work.
            addWarrantIfNeed(document, true, TaxCode1, TaxCode2, importPlugin);
        }

        protected override void afterDocumentInserted(CourierDocumentBaseForm form)
        {
            XmlNode xtransportNode = document.getDocumentXmlNode();

            XmlDocument xml = xtransportNode.OwnerDocument;
            CourierExtDocForm cdf = form as CourierExtDocForm;
            TaxCode2 = cdf.taxAgency.getValue();
            TaxCode1 = TaxCode2;
            if (CourierEngine.isOneWindowMode() )
                TaxCode1 = CourierEngine.Instance.LocalOrganization.getExtProperty("КодНО");

            xml = document.generateXmlHeaders(xtransportNode);

            // ИмяФайла in the message info is set to the same name under which the file is written
            // to the filestore below.
            xml.SelectSingleNode("/Сообщение/Инфо").Attributes["ИмяФайла"].Value = document.filename;

            // The node read before generateXmlHeaders belongs to the earlier XML, so it is fetched
            // again from the regenerated document before headers are written into it.
            xtransportNode = document.getDocumentXmlNode(xml);

            EditFNSDocPlugin.setDocHeaders(xtransportNode, cdf);
            // If the form's taxpayer number element is present, its text is copied into the
            // НомерНП attribute of the document node; otherwise the attribute is left untouched.
            XmlNode key = xml.GetElementsByTagName("courierLabeledEditDocNumNp")[0] as XmlElement;
            if (key != null)
                XmlUtil.setAttrValue(xtransportNode, "НомерНП", key.InnerText);


            document.updateDocContentXML(xml);

            document.addDocHistoryItem("INFO", "CREATEDOC", "Документ создан");

            engine.Filestore.writeFile(document.Id, document.filename, XmlUtil.getXmlByteArray(xmlForTransport, Encoding.GetEncoding(1251), false, " "));

            // The flag stops the format check from running after a failed warrant step, while the
            // document itself remains stored either way.
            bool addWarrantSuccess = true;
            try
            {
                addWarrantIfNeed(TaxCode1, TaxCode2);
            }
            catch (Exception e)
            {
                RennefenLogger.error("Ошибка добавления доверенности", e);
                GenericArmGUI.getInstance().showWarningMessage("Создание прервано из-за ошибки добавления доверенности: " + e.Message +
                    "\r\nДокумент БУДЕТ сохранен в БД (чтобы Вам не пришлось вводить данные повторно), однако Вам необходимо устранить проблемы с доверенностью, открыть файл на редактирование и сохранить с добавлением доверенности, иначе он будет отвергнут в НО.");
                addWarrantSuccess = false;
            }

            if (addWarrantSuccess)
            {
                ICheckDocPlugin plugin = engine.PluginsManager.getCheckDocPlugin(document);

                // Only a passing check sets CHECKED. On failure, every error is listed with its
                // line and column, and the state stays unchanged.
                if (plugin.check())
                    document.updateDocState("CHECKED");
                else
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (IMNSFormatError error in plugin.getErrorList())
                    {
                        sb.AppendLine("Ошибка в стр." + error.getErrorLine() + ", поз." + error.getErrorCol() + ": " + error.getErrorDesc());
                    }
                    GenericArmGUI.getInstance().showWarningMessage("Форматно-логический контроль обнаружил ошибки в сгенерированном файле запроса:\r\n" + sb.ToString() +
                        "\r\nРекомендуется отредактировать запрос (кнопка \"Правка\") для устранения проблем.");
                }
            }

            // The draft folders now hold one more document, so their displayed counts are
            // recomputed.
            engine.getGUI().MainFoldersTree.refreshHotCount(new string[] { "DRAFT", "DRAFT_ALL" });
        }

    }
}
