/*
 * Runs one of two manual test routines chosen by the parameter. CHECKNDS checks counterparties in
 * the inner attachments listed by a chosen file, and SENDFSS uploads a chosen encrypted container.
 * Both routines start with an open-file dialog and return false when it is cancelled. Any other
 * parameter is reported to the user.
 */
using System;
using System.Collections.Generic;
using MelveLin.engine;
using Courier.NET.engine;
using System.Windows.Forms;
using System.IO;


using MelveLin.GUI;


using CourierNETLib;
using Courier.NET.DB;
using MelveLin.util;
using TcKs.MSOffice.Excel;
using Courier.NET.GUI;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using CourierPluginNalogPFR.standard_plugins.rosstat;
using MelveLin.network;
using System.Security.Cryptography.Xml;
using System.Runtime.Serialization.Json;
using System.Linq;
using MelveLin.transport;
using CourierPluginNalogPFR.standard_plugins.egrul;
using System.Security.Cryptography.X509Certificates;
using System.CodeDom.Compiler;
using System.Net.Security;
using CourierPluginNalogPFR.Utils;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class TestActionPlugin : IActionPlugin
    {
        /// <summary>
        /// The general engine is cast with as, so an engine that is not a CourierEngine reaches the
        /// overload below as null.
        /// </summary>
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute(engine as Courier.NET.engine.CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            // The parameter is compared with ==, so a null parameter does not throw. It falls
            // through to the final branch, whose message concatenation also accepts null.
            if (parameter == "CHECKNDS")
            {
                // parthSize defaults to 1000.
                int parthSize = engine.getIntSetting("FNSNBOChecker", "parthSize", 1000);
                long msec = 0;
                // The filter offers only files whose names start with NO_ and end in .xml.
                string selNBOFile = GenericArmGUI.showOpenFileDlg("Выберите файл НБО для парсинга", "Все файлы|NO_*.xml");
                if (string.IsNullOrEmpty(selNBOFile))
                    return false;
                // Inner attachments are resolved against the folder of the selected file.
                string selECPFolder = Path.GetDirectoryName(selNBOFile);
                // The list of inner attachment names comes from the selected file itself, so the
                // parts are only read after this call has parsed it.
                List<string> innerParts = NBOAdditionsValidator.getInnerAttachements(selNBOFile);
                
                List<CourierNETLib.FNSNDS.NdsRequest2NP> requestsFromParths 
                    = new List<CourierNETLib.FNSNDS.NdsRequest2NP>();
                List<CourierNETLib.FNSNDS.NdsResponse2NP> responseFromParths 
                    = new List<CourierNETLib.FNSNDS.NdsResponse2NP>();
                try
                {
                    foreach (string part in innerParts)
                    {
                        // Each part is opened read-only, and the using block closes the stream
                        // even when the checker throws.
                        using (FileStream fs =
                            new FileStream(
                               selECPFolder + "/" + part,
                                   FileMode.Open,
                                   FileAccess.Read))
                        {
                            bool fileIsProper = false;
                            // The checker fills these two values for each part. A part with errors
                            // stops the loop only when the checker throws.
                            int errorCount = 0;
                            // Each inner part is checked on its own. The first exception stops the
                            // remaining parts and is shown to the user.
                            FnsNboChecker.checkContragents(fs, Path.GetFileName(part), out fileIsProper, out errorCount);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ((GenericArmGUI)CourierGUI.Instance).showErrorMessage(ex.Message);
                }
                // responseFromParths is never filled in this method, so this summary does not
                // appear.
                if (responseFromParths.Count > 0)
                {
                    // A response counts as an error when its State text is not "0". The minutes
                    // come from integer division, so 150000 ms shows as 2 min.
                    string msg = "Результаты проверки контрагентов";
                    ((GenericArmGUI)CourierGUI.Instance).showMessage("Всего проверено: " + responseFromParths.Count + "\n" +
                                              "Из них, ошибочных: " + responseFromParths.Where(i => i.State.ToString() != "0").Count() + "\n" +
                                              "Затрачено: " + msec + " ms. [" + (msec / 60000) + " min.]", msg);
                }

            }
            else if (parameter == "SENDFSS")
            {
                // Sends a chosen encrypted .esl container and shows the identifier it was
                // assigned.
                string path2 = GenericArmGUI.showOpenFileDlg("Выберите шифрованный контейнер СФР", "Файлы СФР|E_*_*.esl");
                if (string.IsNullOrEmpty(path2))
                    return false;
                FSSClientUtil client = new FSSClientUtil();
                ICourierFilestore fs = engine.getFileStore();
                string fname = Path.GetFileName(path2);
                byte[] content = File.ReadAllBytes(path2);

                // The third argument is passed as an empty string, and the returned identifier is
                // shown to the user unchanged.
                string reguid = client.sendFile(fname, content, "");
                GenericArmGUI.getInstance().showMessage("Присвоенный идентификатор: " + reguid);
                // The progress form is hidden only after the message box is closed.
                GenericArmGUI.hideProgressForm();
                
            }
            else
            {
                ((GenericArmGUI)CourierGUI.Instance).showMessage("Нет такого действия - " + parameter);
                // An unknown parameter is reported to the user and returns false.
                return false;
            }
            // Both routines return true once they finish, including when CHECKNDS caught and
            // displayed an exception.
            return true;
        }
    }
}
