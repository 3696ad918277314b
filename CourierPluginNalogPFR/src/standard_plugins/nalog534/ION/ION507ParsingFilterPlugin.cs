/*
 * Accepts only ION content of version 5.07 by setting the required version before the inherited
 * check, and titles the file picker to match.
 */
using MelveLin.GUI;
using Courier.NET.standard_plugins.nalog;
namespace CourierPluginNalogPFR.standard_plugins.nalog534.ION;

public class ION507ParsingFilterPlugin : ION506ParsingFilterPlugin {
    public override bool isContentSuitable() {
        requiredVersion = "5.07";
        return base.isContentSuitable();
    }
    public override string getFileDialogTitle() {
        return "Выберите файл ИОН версии 5.07:";
    }
}
