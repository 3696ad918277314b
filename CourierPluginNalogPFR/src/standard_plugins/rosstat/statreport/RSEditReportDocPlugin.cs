/*
 * Edit and view plugin for Rosstat statistical report documents. Editing and display choose the
 * encoding from the file: XML is treated as Windows-1251, anything else as code page 866. view
 * asks before showing the raw XML of a combined accounting report (code БухСтатОтч, name starting
 * SO_). Other reports are shown as stat forms, as HTML text or through the shell. The edit path
 * appends no signature stamp and runs no check after editing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography.X509Certificates;

using MelveLin.transport;
using MelveLin.mns;
using MelveLin.GUI;
using MelveLin.util;

using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.statreport
{
    [CourierDocPluginAttribute]
    public class RSEditReportDocPlugin : EditNalogXmlDocPlugin
    {
        protected override void init()
        {
			docType = RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат";
        }
        
        public override bool edit()
        {
            // Only the .xml extension, in any letter case, selects 1251; a .txt report, for
            // example, is edited as 866.
            bool isXml = document.filename.ToLower().EndsWith(".xml");
            return editDocument(Encoding.GetEncoding(isXml ? 1251 : 866));
        }

        /// <summary>
        /// XML is passed through unchanged. Other content is decoded as 866 and re-encoded as 1251,
        /// so the viewer always receives 1251 bytes.
        /// </summary>
        public override byte[] getContentInWin1251(byte[] content)
        {
            // для визуализации получим содержимое в XML-кодировке
            return (XmlUtil.isXml(content)) ? content : Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(content));
        }

        /// <summary>
        /// Не ставим штамп ЭП
        /// </summary>
        protected override string askAndAppendSignDataToHtml()
        {
            return "";
        }
        
        public override void view()
        {
            if (document.Code == "БухСтатОтч")
            {
                // Names starting SO_ are the merged files that the accounting report create plugin
                // writes, and they are shown as XML only if the user agrees. Other БухСтатОтч
                // files use the base view.
                if (document.filename.StartsWith("SO_"))
                {
                    if (engine.getGUI().showWarningDlg(
                        "Основной документ пакета скомбинирован из отдельных файлов бухгалтерской отчетности, которые могут быть просмотрены в виде печатных форм по отдельности как вложения (см. нижнюю часть окна предпросмотра).\r\n" +
                        "Просмотреть основной документ в виде XML?", (CustomDialogBox.NeverAskAgainInfo?)null))
                    {
                        CourierEngine.viewInShell(document);
                    }
                }
                else
                {
                    base.view();
                }
            }
            else
            {
                // загрузим контент
                ICourierFilestore fs = CourierEngine.Instance.getFileStore();

                byte[] contents = null;
                try
                {
                    // A read failure shows an error and ends view without opening anything.
                    contents = fs.readFile(document.Id, document.filename, true);
                }
                catch (System.Exception e)
                {
                    engine.getGUI().showErrorMessage("Ошибка открытия файла", e);
                    return;
                }

                String fnameLC = document.filename.ToLower();
                if (fnameLC.EndsWith(".xml"))
                {
                    string tmpFile = "";

                    // Stamps are offered only when the document has signatures. The related
                    // processed document whose description starts with "Извещение ОГС" is passed
                    // to the HTML generator together with this document.
                    if (document.getSignatures(false, false).Count>0 && CourierGUI.Instance.showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
                    {
                        CourierDocument dblDoc = CourierDocument.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_DESCRIPTION LIKE @param2 AND DOC_STATE='PROCESSED'",
                                              document.relatedOriginalDocId,
                                              CourierEngine.Instance.dbAdapter.getDBType()=="MSSQL" ? "Извещение ОГС%" : "Извещение ОГС%");

                        tmpFile = SignatureDataHtmlGenerator.generateHtmlForSignatureData(document, "RSSignDataTemplate.htm", dblDoc);
                    }

                    RosstatHelper.viewStatFile(document.filename, contents, true, tmpFile);
                }
                else if (fnameLC.EndsWith(".txt"))
                    viewTextAsHtml();
                else
                    CourierEngine.viewInShell(document);
            }
        }

        /// <summary>
        /// Returns an empty list, so the plugin declares no alias types.
        /// </summary>
        public override List<String> getPluginAliasTypes()
        {
            return new List<String>();
        }

        protected override bool extraCheckAfterEdit(byte[] content)
        {
            // ничего не проверяем - в Росстате актуализация может вообще в отдельную процедуру вынесена быть (вместо ФЛК ОГС применяется внешний ПО)
            return true;
        }
    }
}
