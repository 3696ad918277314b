using System.Windows.Forms;
using Courier.NET.engine;

namespace MelveLin.engine
{
    /// <summary>
    /// Расширение интерфейса действия
    /// </summary>
    public interface IActionPluginExt : IActionPlugin
    {
        /// <summary>
        /// Показывается ли действие в текущем режиме
        /// </summary>
        /// <returns></returns>
        bool isAvailableInCurrentMode();
    }
}
