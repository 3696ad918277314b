/*
 * Base document plugin for Rosstat statistical reports. It owns the type prefix used by the other
 * Rosstat plugins and allows extra attachments, each typed "приложениеПисьма". Before the CRYPT
 * action it may move the recipient to the regional single receiving module, then hands the action
 * to the base class.
 */
using System;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using System.Xml;
using Courier.NET.standard_plugins.pfr;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
    [CourierDocPlugin]
    public class RSDocPlugin:DefaultDocumentPlugin {
        /// <summary>
        /// This is a public, writable static field. Other plugins read it in init, so changing it
        /// changes their document types.
        /// </summary>
        public static string RS_TYPE_PREFIX = "РОССТАТ"; //Префикс всех типов документов Росстата
        protected override void init() {
            docType = RS_TYPE_PREFIX + "отчетСтат"; 
            permittedSignFlags = RSSignDocPlugin.DEFAULT_REQUIRED_RS_SIGN_FLAGS;
            isFormatCheckApplicable = false;
        }

        public override bool performAction(string actionName, string parameter, params object[] targets) {
            // fixCEMP runs before the base action, so the package is built for the corrected
            // recipient.
            if (actionName == "CRYPT") {
                //При подготовке пакета для отправке при необходимости пересматриваем получателя
                fixCEMP();
            }
            return base.performAction(actionName, parameter, targets);
        }

        protected override bool isAttachAvailable() {
            return true; //Статистика доп файлы допускает
        }

        protected override String getAttacmentDocType(String file) {
            return "приложениеПисьма";
        }

        /// <summary>
        /// Исправляет получателя на ЕМП, если документ был сформирован для старого ТОГС
        /// </summary>
        private void fixCEMP() {
            string rcptCode = document.recipient.code;
            // Only recipients with five-character codes in CEMP mode are checked for conversion.
            if (CourierAbonentRespondent.isCEMPMode(rcptCode) && rcptCode.Length == 5) {
                bool oldTOGSConverted;
                CourierAbonent newTOGS = CourierAbonentRespondent.fixCEMPContragent(document.recipient, out oldTOGSConverted);
                // The recipient id is saved first. The old TOGS code is then written to the "ТОГС"
                // header, so it is kept after the receiver changes, and the XML is saved back.
                if (oldTOGSConverted && newTOGS != null) {
					((GenericArmGUI)CourierGUI.Instance).showWarningMessage("Данный документ был сформирован для старого ТОГС (не в режиме единого модуля обработки).\r\nПолучатель будет автоматически изменен на Единый Модуль Приема соответствующего региона", null);
					this.document.receiverAbnId = newTOGS.Id;
                    this.document.update();
                    XmlNode docNode = document.getDocumentXmlNode();
                    this.document.addXmlDocHeader(docNode, "ТОГС", rcptCode, true);
                    this.document.updateDocContentXML(docNode.OwnerDocument);
                }
            }
        }
    }
}
