using CourierPluginNalogPFR.standard_plugins;

namespace Courier.NET.GUI.FormDocument
{
    /// <summary>
    /// The state names of the document forms and reports: those of VerboseDocStatePlugin.
    /// </summary>
    public class GenericVerboseDocStatePlugin : VerboseDocStatePlugin
    {
    }
}
