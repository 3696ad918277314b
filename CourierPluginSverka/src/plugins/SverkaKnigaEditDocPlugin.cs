/*
 * Shows a reconciliation book document as a filtered HTML report. view asks for filter settings,
 * taking the default year and quarter from the document header, and then loops. In each pass the
 * document stream is filtered into a temporary XML file, which is rendered to HTML with the format
 * string "5.04" plus an optional suffix. The page is then shown, the temporary file is deleted,
 * and the user may try again with new settings. Subclasses change only the document code set in
 * init.
 */
using System;

using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.mns;
using Courier.NET.DB;
using Courier.NET.GUI;

using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Declaration;
using CourierPluginNalogPFR.standard_plugins;
using System.IO;

namespace CourierPluginSverka.plugins
{
    //открытие файла из книги
    public class SverkaKnigaEditDocPlugin : SverkaEditDocPlugin
    {
        /// <summary>
        /// Sets the docType and code pair for this plugin; the subclasses replace only the code.
        /// </summary>
        protected override void init()
        {
            docType = "Сверка";
            code = "Книга";
        }

        /* Просмотр коробочного xml-формата декларации */
        public override void view()
        {
            // An empty parameter adds no suffix, so the plain "5.04" view is used.
            view("");
        }


        /* Просмотр xml файла декларации, определенного как коробочный xml */
        public void view(string parameter)
        {
            try
            {
                // The filter dialog is reused for every retry and disposed when the loop ends,
                // however it ends.
                using (NdsFilterForm filterDialog = EditNalogNDS_504_Plugin.getFilter11(true))
                {
                    string doc_content_xml = document.getDocContentXML();
                    string defaultYear = DateTime.Now.Year.ToString();
                    // Used together with the current year when the header is not exactly six
                    // characters long.
                    string defaultQuarter = "21";

                    string doc_header = document.getXmlDocHeader(document.getDocumentXmlNode(), "Квартал");

                    // A six-character header such as "3-2024" is read as the quarter digit, a
                    // separator and a four-digit year: it gives year "2024" and quarter "23".
                    if (doc_header.Length == 6)
                    {
                        defaultYear = doc_header.Substring(2);
                        defaultQuarter = "2" + doc_header.Substring(0,1);
                    }


                    // Cancelling the first filter form leaves before the document content is
                    // filtered.
                    if (!filterDialog.showFilterForm(defaultQuarter, defaultYear))
                        return;

                    // Each pass re-reads the document with the dialog's current settings; it ends
                    // on cancel, a No answer, a blank HTML path or an error.
                    while (true)
                    {
                        try
                        {
                            int recordsCount, linesCount;
                            bool contragentsExists;

                            string fileName;
                            // -1 is passed to filterize unless the table view asks for every tag.
                            int tagNumber = -1;

                            // если выбрана таблица, то не нужно отфильтровывать нерелевантные теги, чтобы был норм вывод
                            if (parameter == "Table")
                                tagNumber = Int32.MaxValue;
                            
                            // The stream is opened fresh in each pass and closed before the
                            // filtered file is used.
                            using (Stream stream = document.getStream())
                            {
                                fileName = EditNalogNDS_504_Plugin.filterize(stream, filterDialog, document.filename, out recordsCount, out contragentsExists, tagNumber);
                            }

                            // There is nothing to show only when there are no records and no
                            // counterparties; continue restarts the pass with the new settings,
                            // and cancelling leaves the loop.
                            if (recordsCount == 0 && contragentsExists == false)
                            {
                                CourierGUI.Instance.showWarningMessage("Не найдено данных для таких параметров фильтрации!", null);

                                if (!filterDialog.showFilterForm())
                                    break;
                                else
                                    continue;
                            }

                            RennefenLogger.info("xml с отфильтрованными тегами: " + fileName);

                            string indexFileName = EditNalogNDS_504_Plugin.getIndexByFilename(document.filename);

                            // Parameter "Table" gives "_Table", so the format string becomes
                            // "5.04_Table".
                            string appendParameter = string.IsNullOrEmpty(parameter)? "" : "_" + parameter;

                            // виден ли раздел 7
                            bool showPart7 = true;

                            // ноль гарантирует, что хоть один запрашиваемый атрибут будет присутствовать
                            //   (фильтрацию уже произвели, поэтому можем так сделать)
                            string htmlFilePath = MNSFileViewerUtil.viewXMLMNSFileOnlyHtml(fileName, null, "1151001", "5.04" + appendParameter, indexFileName, showPart7, "", false);

                            // A blank path ends view at once, with no retry prompt.
                            if (string.IsNullOrWhiteSpace(htmlFilePath))
                                return;

                            long htmlFileLength = new FileInfo(htmlFilePath).Length;

                            EditNalogNDS_504_Plugin.checkHtmlMaxAvailableSize(htmlFileLength);

                            EditNalogNDS_504_Plugin.barcodesAndLastInfo(htmlFilePath, fileName, 0L);

                            ParReader.viewFile(htmlFilePath, document.description);

                            // The filtered XML is removed only after the HTML has been built and
                            // shown.
                            File.Delete(fileName);

                            // Yes reopens the filter form and loops again; No, or cancelling that
                            // form, ends the loop.
                            if (
                            !CourierGUI.Instance.showConfirmDlgYesNo(
                                "Попробовать с другими параметрами фильтрации?", null))
                                break;
                            else
                                if (!filterDialog.showFilterForm())
                                    break;
                        }
                        catch (Exception ex)
                        {
                            // An error inside a pass is reported and ends the loop; the outer
                            // catch covers failures before the loop, such as building the filter
                            // or reading the header.
                            CourierGUI.Instance.showErrorMessage("Ошибка просмотра документа", ex);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { CourierGUI.Instance.showErrorMessage("Ошибка просмотра документа", ex); }
        }

    }
}
