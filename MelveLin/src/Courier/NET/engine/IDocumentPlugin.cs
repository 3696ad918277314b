using MelveLin.engine;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин-тип документа Courier.NET (действия над документом, иконки, доступность действий)
    /// </summary>
    public interface IDocumentPlugin : IGenericArmDocumentPlugin, IGenericDocPlugin
    {
        /// <summary>
        /// Действие над документом; параметр действия необязателен (plugin.performAction("SIGN"))
        /// </summary>
        new bool performAction(string actionName, string parameter = "", params object[] targets);
    }
}
