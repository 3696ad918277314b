/*
 * Lets the user pick an FNS-format XML file and shows it in the MNS file viewer. The action is
 * offered only while the local organization's type is "НП".
 */
using MelveLin.engine;
using Courier.NET.engine;
using MelveLin.GUI;
using System.Windows.Forms;
using MelveLin.util;

using System.IO;
using Courier.NET.DB;
using System.Security.Cryptography.X509Certificates;
using Courier.NET;
using MelveLin.mns;
using TcKs.MSOffice.Excel;
using Microsoft.Win32;
using GostCryptography.Native;
using CourierPluginNalogPFR.Utils;


namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class StandardViewNBOFileAction : IActionPluginExt
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute(engine as Courier.NET.engine.CourierEngine, parameter);
        }

        public bool execute(Courier.NET.engine.CourierEngine engine, string parameter )
        {
            // The filter lists only .xml files whose names contain at least two underscores.
            string selFile = GenericArmGUI.showOpenFileDlg("Выберите XML файл формата ФНС", "Файлы XML (ФНС)|*_*_*.xml");
            // Cancelling the dialog returns false and shows nothing.
            if (string.IsNullOrEmpty(selFile))
                return false;
            // The whole file is read into memory and passed to the viewer together with its bare
            // file name.
            MNSFileViewerUtil.viewFile(Path.GetFileName(selFile), File.ReadAllBytes(selFile), true, "");

            return true;
        }

        public bool isAvailableInCurrentMode()
        {
            // Any exception, for example when no local organization is available, hides the action
            // instead of failing.
            try
            {
                return CourierEngine.Instance.LocalOrganization.type == "НП";
            }
            catch
            {
                return false;
            }
        }
    }
}
