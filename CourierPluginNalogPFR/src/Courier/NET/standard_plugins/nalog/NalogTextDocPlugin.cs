/*
 * Handles TEXT documents with format checking off and description editing on. It adds a CREATE_IS
 * action for sent documents, marks the documents as exportable and maps main files and attachments
 * to separate export types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Utils;
using MelveLin.engine;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace Courier.NET.standard_plugins.nalog
{
    /// <summary>
    /// обработчик документов типа TEXT
    /// </summary>
    [CourierDocPlugin]
    public class NalogTextDocPlugin : DefaultFNSDocPlugin
    {

        protected override void init()
        {
            docType = "TEXT";
            isFormatCheckApplicable = false;
            isEditDescApplicable = true;
        }

        public override bool isActionEnabled(string actionName)
        {
            // CREATE_IS is enabled only for documents in state SENT, and only when both the
            // SupportIS Email and Phone settings are non-empty; other actions are decided by the
            // base class.
            if (actionName == "CREATE_IS")
            {
                return document.state == "SENT" && 
                    !String.IsNullOrEmpty(engine.getSetting("SupportIS","Email")) &&
                    !String.IsNullOrEmpty(engine.getSetting("SupportIS", "Phone"));
            }
            return base.isActionEnabled(actionName);
            
        }

        /// <summary>
        /// Выполнение деятельности, определенной щелчком по кнопке Toolstrip . 
        /// </summary>
        /// <param name="actionName">Имя Деятельности, выполняемой плагином.</param>
        /// <param name="parameter">Параметры выполнения деятельности.</param>
        /// <param name="targets"></param>
        /// <returns> true, если деятельность выполнена успешно, иначе - false.</returns>
        public override bool performAction(string actionName,string parameter, params Object[] targets)
        {
            GenericArmAction act = GenericArmEngine.ActionList.getAction(actionName);
            // Reloads the document by its own Id first, so the enablement check below sees the
            // reloaded state.
            document.getById(document.Id);

            if (!isActionEnabled(actionName))
                return false;

            if (actionName == "CREATE_IS")
            {
                List<IGenericArmDocument> ld = new List<IGenericArmDocument>();
                ld.Add(document);
                // The request helper receives a one-element list holding just this document.
                ISRequestHelper.createIs(ld);

                return true;
            }

            return base.performAction(actionName, parameter, targets);
        }


        /// <summary>
        /// Always true, so documents of this type are offered for export.
        /// </summary>
        public override bool isExportableForNorravel()
        {
            return true;
        }

        protected override String getNorraVelDocType(String filename, String docType)
        {
            // The main file maps to "report"; any other file type maps to "reportAttachment".
            if (docType == NORRAVEL_MAIN)
                return "report";
            else
                return "reportAttachment";
        }

    }
}
