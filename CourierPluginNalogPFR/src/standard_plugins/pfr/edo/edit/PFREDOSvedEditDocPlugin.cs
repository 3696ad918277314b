/*
 * Shows СведПФР_ЭДО documents as HTML while a progress form is displayed, which is always hidden
 * at the end. Only files named pfr… or пфр… with ".xml" are shown. The XSL name taken from the
 * file content selects the renderer: names starting with "pfredo" go to the browser view, and
 * others are loaded from the forms folder and run through Saxon after the namespace is removed.
 * For signed СЗВ-ТД files the user may add signature stamps, built with the matching processed
 * delivery notification.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.nalog;
using Courier.NET.standard_plugins.pfr.sved;
using Courier.NET.Utils;
using Courier.NET.VisualComponents;
using System;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo.edit
{
    [CourierDocPluginAttribute]
    public class PFREDOSvedEditDocPlugin : PfrSvedEditPlugin
    {
        protected override void init()
        {
            base.init();
            this.docType = "СведПФР_ЭДО";
        }
        public override void view()
        {
            GenericArmGUI.showProgressForm("XSLT-преобразование...");
            try
            {
                string lowerInvariant = this.document.filename.ToLower();
                // The prefix and extension test works on the lower-cased name, so "ПФР_…XML" also
                // qualifies.
                if ((lowerInvariant.StartsWith("pfr") || lowerInvariant.StartsWith("пфр")) && lowerInvariant.EndsWith(".xml"))
                {
                    byte[] file = this.document.getFile();
                    string xslName = this.getXslName(file);
                    string signaturesHtml = "";
                    // Stamps are offered only when the document has signatures and its name
                    // contains "сзв-тд".
                    if (this.document.getSignatures(false, false).Count > 0 && lowerInvariant.Contains("сзв-тд"))
                    {
                        if (((GenericArmGUI)CourierGUI.Instance).showConfirmDlgYesNo("Добавить штампы с ЭП под документом?"))
                        {
                            // Finds a PROCESSED notification linked to the same original document
                            // whose description starts with the delivery-notification text.
                            CourierDocument notificationDoc = AGenericDBRecord.get<CourierDocument>("DOC_ORIG_REL_DOC_ID=@param1 AND DOC_DESCRIPTION LIKE @param2 AND DOC_STATE='PROCESSED'", new object[]
                            {
                                this.document.relatedOriginalDocId,
                                "Уведомление о доставке (из ЭДО)%"
                            });
                            signaturesHtml = Utils.SignatureDataHtmlGenerator.generateHtmlForSignatureData(this.document, "SignDataTemplate.htm", notificationDoc);
                        }
                    }

                    if (string.IsNullOrWhiteSpace(xslName))
                    {
                        ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Для документа " + this.document.filename + " не обнаружен шаблон просмотра и он не может быть визуализирован!", null);
                    }
                    else
                    {
                        if (xslName.StartsWith("pfredo"))
                        {
                            // Stamps built above are not passed on this path; only the Saxon path
                            // receives signaturesHtml.
                            this.showXsltWithBrowser(file, xslName);
                        } else
                        {
                            byte[] xsl = System.IO.File.ReadAllBytes(System.Windows.Forms.Application.StartupPath + "/forms/" + xslName);
                            // The namespace is stripped before the transform; ".saxon" at the end
                            // of the template name sets the matching showWithSaxon flag.
                            file = MelveLin.pfr.PFRFileParser.removePFRNamespace(file);
                            ((GenericArmGUI)CourierGUI.Instance).showWithSaxon(document.filename, file, xsl, xslName.ToLower().EndsWith(".saxon"), true, false, "", signaturesHtml);
                        }
                    }
                }
                else
                {

                    ((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Неизвестный тип файла!", null);
                }
            } catch(Exception)
            {
                // Errors propagate to the caller unchanged; the finally block still hides the
                // progress form.
                throw;
            }
            finally
            {
                GenericArmGUI.hideProgressForm();
            }
        }
    }
}
