using CourierPluginNalogPFR.standard_plugins;

namespace Courier.NET.GUI.FormDocument
{
    /// <summary>
    /// The extended state names of the document forms and reports: those of VerboseExtDocStatePlugin.
    /// </summary>
    public class GenericVerboseExtDocStatePlugin : VerboseExtDocStatePlugin
    {
    }
}
