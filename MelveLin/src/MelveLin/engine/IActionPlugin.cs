using System.Windows.Forms;
using Courier.NET.engine;

namespace MelveLin.engine
{
    /// <summary>
    /// Интерфейс плагина - действия
    /// </summary>
    public interface IActionPlugin
    {
        /// <summary>
        /// Вызывается при выполнении
        /// </summary>
        /// <param name="engine">Движок АРМа</param>
        /// <param name="parameter"></param>
        /// <returns>requireUpdate</returns>
        bool execute(GenericArmEngine engine, string parameter);
    }
}
