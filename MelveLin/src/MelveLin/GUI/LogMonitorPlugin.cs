/*
 * Opens the log monitor window. It reuses the current instance and creates a new one only when
 * none exists or the old one was disposed.
 */
using MelveLin.engine;

namespace MelveLin.GUI
{
    /// <summary>
    /// Действие LOG_MONITOR: окно монитора лога текущей работы программы
    /// </summary>
    [Plugin]
    public class LogMonitorPlugin : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            LogMonitorForm form = LogMonitorForm.Instance;
            if (form == null || form.IsDisposed)
                form = new LogMonitorForm();
            form.Show();
            // An already open window is raised above the others; the action always reports
            // success.
            form.BringToFront();
            return true;
        }
    }
}
