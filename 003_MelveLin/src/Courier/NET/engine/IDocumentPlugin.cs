using MelveLin.engine;

namespace Courier.NET.engine
{
    /// <summary>
    /// Плагин-тип документа Courier.NET (действия над документом, иконки, доступность действий)
    /// </summary>
    public interface IDocumentPlugin : IGenericArmDocumentPlugin
    {
    }
}
