/*
 * Checks information-service request documents by handing their XML to the engine's MNS file
 * parser and polling until it finishes. Route checking always passes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class CheckNalogIONPlugin : CheckNalogXmlDocPlugin
{
    protected override void init()
    {
        base.docType = "ION-REQUEST";
    }

    public override List<string> getPluginAliasTypes()
    {
        return new List<string> { "NALOGION534" };
    }

    public override bool check()
    {
        var content = document.getDocContent();
        return check(content);
    }

    public override bool check(byte[] content)
    {
        GenericArmGUI.showProgressForm("Проверка документа");
        var mnsP = engine.getMNSFileParser();
        mnsP.checkXMLFile(document.filename, content);
        // The parser signals completion through CheckCompleted. Pumping UI messages every 50 ms
        // keeps the progress form responsive while it waits.
        while (!mnsP.CheckCompleted)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(50);
        }
        errors = mnsP.Errors;
        GenericArmGUI.hideProgressForm();
        // The errors field keeps the parser's list, so callers can show it after a false result.
        return errors.Count == 0;
    }

    public override bool checkRoute()
    {
        return true;
    }

}
}
