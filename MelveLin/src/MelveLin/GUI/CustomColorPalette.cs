using System.Drawing;
using System.Windows.Forms;

namespace MelveLin.GUI
{
    /// <summary>
    /// Цвета интерфейса программы: основной цвет текста и цвет выделенных (рекламируемых) действий.
    /// </summary>
    public static class CustomColorPalette
    {
        public static Color MainForeColor = SystemColors.ControlText;
        public static Color AdvertisedActionColor = Color.DarkGreen;

        /// <summary>
        /// Gives the form and its controls that still show the system text colour the main one.
        /// </summary>
        public static void fixColorPalette(Control control)
        {
            if (control == null || MainForeColor == SystemColors.ControlText) return;
            if (control.ForeColor == SystemColors.ControlText) control.ForeColor = MainForeColor;
            foreach (Control c in control.Controls)
                fixColorPalette(c);
        }
    }
}
