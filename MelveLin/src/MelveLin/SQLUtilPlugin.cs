using System;
using MelveLin.engine;

namespace MelveLin
{
    /// <summary>
    /// Действие "SQL-утилита": открывает SQLUtilForm над базой данных программы
    /// </summary>
    [Plugin]
    public class SQLUtilPlugin : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            using (SQLUtilForm form = new SQLUtilForm(engine))
                form.ShowDialog();
            return false;
        }
    }
}
