/*
 * Document plugins for ЭДО СведПФР documents. Each init calls its base first and only then
 * overrides fields, so PfrEDOUPUPDocPlugin keeps the СведПФР_ЭДО doc type and adds its own code
 * and version. The CREATE_IS action is enabled only for a document in state SENT when both
 * SupportIS settings, Email and Phone, are non-empty. Every other action is decided by the base
 * class. The UPUP variant turns off editing of the document and its description, and reports
 * attachments as unavailable.
 */
using System;

using CourierPluginNalogPFR.standard_plugins.pfr;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using MelveLin.util;
using Courier.NET.DB;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr.edo
{
    /// <summary>
    /// Плагин типа 1 для документа "СведПФР_ЭДО".
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDODocPlugin : PfrDocPlugin
    {
        /// <summary>
        /// The ЭДО import plugins assign this value to their docType, either through this constant
        /// or as the same literal.
        /// </summary>
        public const string DOCTYPE_SVED_PFR_EDO = "СведПФР_ЭДО";
        public const string DOCTYPE_LETTER_PFR_EDO = "Письмо_ЭДО";
        public const string DOCTYPE_UTOCHNENIE_PLAT_EDO = "УточнениеПлат_ЭДО";

        protected override void init()
        {
            base.init();

            this.docType = DOCTYPE_SVED_PFR_EDO;
        }

        public override bool isActionEnabled(string actionName)
        {
            if (actionName == "CREATE_IS")
            {
                return
                    (this.document.state == "SENT")
                    && !String.IsNullOrEmpty((this.engine as GenericArmEngine).getSetting("SupportIS", "Email"))
                    && !String.IsNullOrEmpty((this.engine as GenericArmEngine).getSetting("SupportIS", "Phone"));
            }
            else return base.isActionEnabled(actionName);
        }
    }

    /// <summary>
    /// Плагин типа 1 для документа "СведПФР_ЭДО" со способом передачи "УПУП" (Уведомление о предоставлении
    /// уполномоченному представителю полномочий представителя).
    /// 
    /// Особенности:
    /// - не поддерживать создание новых и редактирование существующих
    /// - не поддерживать вложения
    /// </summary>
    [CourierDocPluginAttribute]
    public class PfrEDOUPUPDocPlugin : PfrEDODocPlugin
    {
        protected override void init()
        {
            base.init();

            this.code = DOCCODE_SVEDENIA;
            this.version = VERSION_UPUP;

            // обработка плагином
            this.isEditApplicable = this.isEditDescApplicable = false;
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }
    }
}
