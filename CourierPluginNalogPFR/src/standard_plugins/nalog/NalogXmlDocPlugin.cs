/*
 * Adapts the inherited tax-document plugin to one XML document type. It fixes the type code and an
 * alias, and answers several attachment and export questions with fixed values. It adds a
 * file-picker path for attachments, whose names must share parts of the main file's name.
 * Attaching first builds a wildcard filter from the main filename, then passes the chosen file to
 * a validator before attaching it. Inventory creation has two overloads: the one with a parameter
 * handles the UTOCHNENIE case through a reflection flag on the creating plugin, and otherwise
 * defers to the plain one, which checks type and originality.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.Utils;
using Courier.NET.standard_actions;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
    [CourierDocPluginAttribute]
    public class NalogXmlDocPlugin : NalogDocPlugin
    {
        public const String DOCTYPE_NALOGXML534 = "NALOGXML534";


        /// <summary>
        /// base.init runs first, so the type code and edit-description flag set here are applied
        /// after, and win over, any values the base assigns.
        /// </summary>
        protected override void init()
        {
            base.init();
            docType = DOCTYPE_NALOGXML534;
            isEditDescApplicable = true;
        }

        public override List<String> getPluginAliasTypes()
        {
            return new List<String> { "NALOGXML" };
        }

        protected override bool isAttachAvailable()
        {
            return false;
        }

        protected override String getAttacmentDocType(String file)
        {
            return "приложение";
        }

        protected override void performAttachAction()
        {
            // The main filename without its extension is split on underscores; at least seven
            // parts are required, because parts 2, 3, 4 and 6 are copied into the filter.
            String[] parts = System.IO.Path.GetFileNameWithoutExtension(document.filename).Split("_".ToCharArray());
            if (parts.Length < 7)
                throw new Exception("Имя основного документа не позволяет сформировать фильтр имен вложений - скорее всего, это НЕ бухотчетность!");
            // Example: a main name A_B_C_D_E_F_G yields the filter NO_*_C_D_E_G_*_*, leaving part
            // 5 and the trailing parts open; the dialog then offers this filter with each
            // permitted extension appended.
            String filter = "NO_*_" + parts[2] + "_" + parts[3] + "_" + parts[4] + "_" + parts[6] + "_*_*";
            String file = GenericArmGUI.showOpenFileDlg("Выберите файл для вложения", "Все разрешенные типы приложений к БО|"
                + filter + ".pdf;"
                + filter + ".doc*;"
                + filter + ".xls*;"
                + filter + ".xml;"
                + filter + ".jpg;"
                + filter + ".tif*;"
                + filter + ".odf;"
                + filter + ".ods;"
                + filter + ".rtf");
            // A null result from the dialog does nothing; a chosen file is attached only if the
            // validator accepts its prefix and extension for this main document, otherwise a
            // warning is shown.
            if (file != null)
            {
                if (NBOAdditionsValidator.canAttach(document.filename, file))
                {
                    attachFile(file);
                }
                else
                {
                    GenericArmGUI.getInstance().showWarningMessage("Файл " + file + " не будет приложен, т.к. его префикс или расширение не соответствуют допустимым согласно справочнику.\r\n" +
                    "В случае, если Вы считаете это неправильным, обратитесь в Центр поддержки клиентов.");
                }
            }
        }

        protected override bool isFileAttacheable(string file)
        {
            // The image check runs first, and a failure rejects the file without consulting the
            // base rules.
            if (!ImageChecker.checkAttachIfImage(file))
                return false;
            return base.isFileAttacheable(file);
        }

        protected override bool isAttachmentDeletable(CourierAttachment att)
        {
            return false;
        }

        public override bool isActionEnabled(string actionName)
        {
            return base.isActionEnabled(actionName);

        }

        public override bool performAction(String actionName, String parameter, params Object[] targets)
        {
            GenericArmAction action = MelveLin.engine.GenericArmEngine.ActionList.getAction(actionName);
            document.getById(document.Id);
            // The enabled check runs after the document lookup, and a disabled action returns
            // false without reaching the base.
            if (!isActionEnabled(actionName))
                return false;
            return base.performAction(actionName, parameter, targets);
        }

        protected virtual void performCreateOPDOCNO(CourierDocument document)
        {
            // Only a FZ229 or NALOGXML534 document that is its own original (relatedOriginalDocId
            // equals Id) may get an inventory; anything else shows an error and stops.
            if ((!document.docType.Equals("FZ229") && !document.docType.Equals(DOCTYPE_NALOGXML534))
                || document.relatedOriginalDocId != document.Id)
            {
                GenericArmGUI.getInstance().showErrorMessage("Для этого типа документа нельзя создавать опись!");
                return;
            }
            new StandardCreateDocAction().createDocument(engine, "UT229", "1165034", "5.03", null, document);
        }

        protected virtual void performCreateOPDOCNO(CourierDocument document, string parameter)
        {
            // Any parameter other than UTOCHNENIE, including null, falls back to the plain
            // overload with its type and originality checks.
            if (parameter == null || !(parameter.Equals("UTOCHNENIE")))
            {
                performCreateOPDOCNO(document);
                return;
            }
            if (!document.filename.StartsWith("NO_NDS"))
            {
                GenericArmGUI.getInstance().showErrorMessage("Для этого типа документа нельзя создавать опись!");
                return;
            }
            ICreateDocPlugin plugin = engine.PluginsManager.getCreateDocPlugin("UT229", "1165034", "5.03");
            // The create-doc plugin must expose a public instance field named isUtochnenie; it is
            // set to true on the same plugin instance that is then passed to createDocument, so
            // the flag reaches that creation.
            System.Reflection.FieldInfo field = plugin.GetType().GetField("isUtochnenie");
            field.SetValue(plugin, true);
            new StandardCreateDocAction().createDocument(engine, "UT229", "1165034", "5.03", plugin, null, document, null);
        }

		public override bool isExportableForNorravel()
		{
			return true;
		}

		protected override string getNorraVelDocType(string filename, string docType)
		{
			// Only the main document is exported as report; every other type becomes
			// reportAttachment.
			if (docType == NORRAVEL_MAIN)
				return "report";
			else
				return "reportAttachment";
		}
    }
}
