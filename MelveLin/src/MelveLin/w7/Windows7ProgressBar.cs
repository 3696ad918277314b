using System;
using System.Windows.Forms;

namespace MelveLin.w7
{
    /// <summary>
    /// Полоса прогресса, которая на Windows 7 дублирует ход операции на кнопке программы в панели
    /// задач. Панель задач есть только в Windows; здесь это обычная полоса прогресса с теми же
    /// свойствами.
    /// </summary>
    public class Windows7ProgressBar : ProgressBar
    {
        /// <summary>
        /// Форма, на кнопке которой в панели задач показывается прогресс.
        /// </summary>
        public ContainerControl ContainerControl { get; set; }

        /// <summary>
        /// Показывать ли прогресс в панели задач.
        /// </summary>
        public bool ShowInTaskbar { get; set; }

        public ProgressBarState State { get; set; } = ProgressBarState.Normal;
    }
}
