/*
 * Registers a checker for alcohol declarations that keeps the inherited check logic and answers
 * only to the NALOGALCO534 alias, not to its own NALOGALCO type.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.engine;
using Courier.NET.standard_plugins.nalog;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class CheckNalogAlcoDocPlugin : CheckNalog23DocPlugin
{
    protected override void init()
    {
        base.docType = "NALOGALCO";
    }

    public override List<string> getPluginAliasTypes()
    {
        return new List<string>
        { "NALOGALCO534"
// не учитываем старый формат эксцизов (23-формат поз. для алко-деклараций) - "NALOGALCO"
        };
    }
}
}
