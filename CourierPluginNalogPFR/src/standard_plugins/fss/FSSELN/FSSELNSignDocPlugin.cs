/*
 * Handles signing for ФСС/ЭЛН documents: init sets the document type and code, and the
 * signature-check action shows a notice instead of checking anything.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using MelveLin;
using CourierNETLib.DB;
using Courier.NET;
using MelveLin.GUI;
using Courier.NET.DB;
using TcKs.MSOffice.Excel;
using CourierPluginNalogPFR.standard_plugins.fss.FSSELN.util;
using CourierNETLib;
using CourierNETLib.VisualComponents;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.fss.FSSELN
{
    [CourierDocPluginAttribute()]
    public class FSSELNSignDocPlugin : DefaultSignDocPlugin
    {
        protected override void init()
        {
            // Runs first, so the docType and code assigned below are the values that remain.
            base.init();
            // This ФСС/ЭЛН pair matches the one set by the view and edit plugins for the same
            // document.
            docType = "ФСС";
            code = "ЭЛН";
        }

        /// <summary>
        /// Signatures are checked during the exchange itself, so this action only shows a notice.
        /// </summary>
        public override void checkAndShowDocSignatures()
        {
            ((GenericArmGUI)CourierGUI.Instance).showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");
        }
    }
}
