/*
 * Viewer plugin for incoming tax-office documents with a fixed code. Editing is refused, and
 * viewing reads the stored file and passes its bytes to the ZIV file viewer.
 */
using MelveLin.GUI;
using MelveLin.mns;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog_old
{
    [CourierDocPluginAttribute]
    public class OldIVEditDocPlugin : CourierPluginNalogPFR.standard_plugins.nalog.EditNalogDocPlugin
    {
        public override bool edit()
        {
            // Editing is not offered: nothing is opened and false is returned.
            return false;
        }

        public override void view()
        {
            ICourierFilestore fstorage = CourierEngine.Instance.getFileStore();
            byte[] xmlBytes = null;

            try
            {
                // If reading fails for any reason, the error is shown to the user and the method
                // returns, so the viewer is never called without file bytes.
                xmlBytes = fstorage.readFile(document.Id, document.filename, true);
            }
            catch (System.Exception e)
            {
                GenericArmGUI gui = engine.getGUI();
                gui.showErrorMessage("Ошибка открытия файла", e);
                return;
            }
            MNSFileViewerUtil.viewMNSZIVFile(document.filename, xmlBytes);
        }
        
        protected override void init()
        {
            docType = "NALOG-IN";
            code = "1182034";
        }
    }
}
