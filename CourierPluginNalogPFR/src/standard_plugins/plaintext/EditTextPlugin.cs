/*
 * Plain-text document plugin. Both view and edit open the stored file through openFile with the
 * extension chosen by getExtension, and edit can write the changed copy back.
 */
using System.IO;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.plaintext
{
    [CourierDocPluginAttribute]
    public class EditTextPlugin : DefaultEditDocPlugin
    {
        public override bool edit()
        {
            // Reset so that a non-null value afterwards means openFile produced a temporary copy
            // during this call.
            tmpname = null;
            openFile(getExtension());

            if (tmpname != null)
            {
                GenericArmGUI gui = (GenericArmGUI)engine.getGUI();
                // Changes are written back under the same file name only when the user confirms.
                // The temporary file is deleted either way, and edit returns false.
                if (gui.showConfirmDlg("Сохранить внесенные в документ изменения?"))
                {
                    byte[] outBytes = File.ReadAllBytes(tmpname);
                    ICourierFilestore storage = CourierEngine.Instance.getFileStore();
                    storage.writeFile(document.Id, document.filename, outBytes);
                }
            }
            if (tmpname != null)
                File.Delete(tmpname);
            return false;
        }

        public override void view()
        {
            openFile(getExtension());
        }
        
        protected override void init()
        {
            docType = "TEXT";
        }
    }
}
