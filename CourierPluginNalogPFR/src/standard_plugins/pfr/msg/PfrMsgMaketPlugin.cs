/*
 * Message plugin for "макет" documents that carry scanned attachments: it caps their size,
 * restricts their types and keeps at least one attachment on the document.
 */
using Courier.NET.standard_plugins.pfr;
using System;
using System.IO;
using MelveLin.GUI;
using Courier.NET.GUI;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class PfrMsgMaketPlugin : PfrMsgPlugin
    {
        /// <summary>
        /// Limit in megabytes; subclasses may raise it in init.
        /// </summary>
        protected int AttLimitMB = 2;

        protected override void init()
        {
            base.init();
            code = "макет";
        }

        protected override bool checkAttExtra(FileInfo fi)
        {
            // Compared in bytes: 2 MB is 2,097,152, and a file of exactly that size still passes.
            if (fi.Length > AttLimitMB * 1024 * 1024)
            {
                CourierGUI.Instance.showWarningMessage("Размер данного файла больше " + AttLimitMB.ToString() + "МБ - Вы не можете его приложить, согласно форматным требованиям!");
                return false;
            }
            return true;
        }

        protected override string getAttFilter()
        {
            return "Сканы документов|*.jpg;*.jpeg;*.djvu";
        }

        protected override void performDeleteAttachmentAction(Int32 attId)
        {

            // The last attachment cannot be removed, so replacing it means adding the new one
            // first.
            if (document.getAttachments().Count == 1)
            {
                throw new Exception("Вы не можете удалять единственное вложение у документа данного типа!\r\nЕсли Вы хотите заменить его на другое, добавьте новое, а затем удалите это.");
            }
            base.performDeleteAttachmentAction(attId);
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "DELETE_ATTACHMENT")
            {
                // Deletion is offered only in DRAFT or CHECKED state, whatever the base would
                // answer.
                return document.state.Equals("DRAFT") || document.state.Equals("CHECKED");
            }
            else
                return base.isActionEnabled(actionName);

        }

    }
}
