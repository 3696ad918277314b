/*
 * Plugin for NDS declaration documents with code 1151001 that forbids adding or deleting
 * attachments and adds the CHECK_NDS_CONTRAGENTS action. That action reads the declaration's own
 * INN from its header and runs the contragent check on each attached no_nds.*.xml file. It sums
 * the number of contragents checked and reports one overall result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.transport;
using System.Security.Cryptography.X509Certificates;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    [CourierDocPlugin]
    public class NalogNDSDocPlugin : standard_plugins.nalog.NalogXmlDocPlugin
    {
        protected override void init()
        {
            base.init();
            this.code = "1151001";
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            // запрещаем удалять приложения
            return false;
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }


       
        public override bool isActionEnabled(string actionName)
        {
            // Always enabled here, whatever the base returns; every other action defers to the
            // base.
            if (actionName == "CHECK_NDS_CONTRAGENTS")
                return true;

            return base.isActionEnabled(actionName);
        }

        public override bool performAction(string actionName, string parameter, params object[] targets)
        {
             GenericArmAction action = GenericArmEngine.ActionList.getAction(actionName);
             
				 	document.getById(document.Id);

            if (!isActionEnabled(actionName))
                return false;
            else if (actionName == "CHECK_NDS_CONTRAGENTS")
            {
                performCheckContragents();
                return true;
            }
            else
                return base.performAction(actionName, parameter, targets);
        }

        private void performCheckContragents()
        {

           // A string comparison: "5.03" sorts before "5.04" and returns with a warning, while
           // "5.04" continues.
           if (document.version.CompareTo("5.04") < 0)
            {
                CourierGUI.Instance.
                    showWarningMessage("Файлы НДС версий ниже 5.04 не содержат приложений " +
                                       "с информацией о контрагентах, и проверять их нет смысла!");
                return;
            }

            List<CourierAttachment> atts = document.getAttachments("приложение");

            // Stays true only while every checked file passes.
            bool allChecksOK = true;
            int contragentsCount = 0;

            //сформируем и сохраним в памяти ИНН нашего ИНННП, чтобы не проверять его
            MNSXmlFileHeaderInfo headerInfo = new MNSXmlFileHeaderInfo("XDesc");
            headerInfo.parse(document.filename, document.getDocContent());
            // Set once on the checker type before the loop, so each attachment check below sees
            // the same INN.
            FnsNboChecker.myINN = headerInfo.INN;
            RennefenLogger.info("Извлекли основной ИНННП, который будем пропускать при проверках: "
                + headerInfo.INN);

            foreach (CourierAttachment att in atts)
            {
                // Lower-cased so that "NO_NDS.X.XML" passes both filters; any other attachment is
                // skipped.
                string fn = att.FileName.ToLower();
                if (!fn.EndsWith(".xml"))
                    continue;
                if (!fn.StartsWith("no_nds."))
                    continue;

                using (Stream attStr = att.getFileStream())
                {
                    bool errorIsCritical = false;
                    int currentContrCount = 0;
                    // On bool, &= does not short-circuit, so checkContragents still runs for every
                    // file after an earlier failure and its count is still added.
                    allChecksOK &= FnsNboChecker.checkContragents(attStr, att.FileName, out errorIsCritical, out currentContrCount);
                    contragentsCount += currentContrCount;
                    // Asks only when the running result is false and this file reported a critical
                    // error; declining stops the loop and keeps the counts gathered so far.
                    if (!allChecksOK && errorIsCritical)
                    {
                        if (!CourierGUI.Instance.
                            showWarningDlg("Продолжить проверки следующих файлов, несмотря на ошибку (не рекомендуется)?"))
                            break;
                    }
                }
            }
            GenericArmGUI.hideProgressForm();
            // The reported number is the total over all files checked, including a run cut short
            // by break.
            if (allChecksOK)
                CourierGUI.Instance.
                    showMessage("Все контрагенты (" + contragentsCount.ToString() + ") успешно прошли проверку!");
            else
                CourierGUI.Instance.
                     showErrorMessage("Часть контрагентов (из " + contragentsCount.ToString()
                          + ") не прошла проверку!");

        }

        

       

    
    }

}
