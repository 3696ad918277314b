/*
 * Loads ogni2forms.dll from the application folder, then reads the local organization's manager
 * and chief accountant names, КПП, tax office code and INN. It then returns false to the caller.
 */
using Courier.NET.engine;
using SHDocVw;
using System.IO;
using System.Windows.Forms;
using Courier.NET.GUI;
using Courier.NET.DB;
using System.Reflection;
using MelveLin.util;
using MelveLin.GUI;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class Ogni2Action : IActionPlugin
    {
#pragma warning disable 618
        public bool execute(GenericArmEngine engine, string parameter)
        {
            string OgniAssemblyPath = Path.Combine(Application.StartupPath, "ogni2forms.dll");
            // LoadFile throws if the assembly cannot be loaded, so execute ends before any
            // property is read.
            Assembly Ogni2Assembly = Assembly.LoadFile(OgniAssemblyPath);

            var courierEngine = engine as CourierEngine;

            var np = courierEngine.LocalOrganization;
            string Фамилия1 = np.getExtProperty("ExtInfo/LastName1");
            string Имя1 = np.getExtProperty("ExtInfo/FirstName1");
            string Отчество1 = np.getExtProperty("ExtInfo/MiddleName1");
            string Фамилия2 = np.getExtProperty("ExtInfo/LastNameBuh");
            string Имя2 = np.getExtProperty("ExtInfo/FirstNameBuh");
            string Отчество2 = np.getExtProperty("ExtInfo/MiddleNameBuh");
            string КПП = np.getExtProperty("КПП");
            string КодНО = np.getExtProperty("КодНО");
            string INN = np.code;

            return false;
        }
    }
}
