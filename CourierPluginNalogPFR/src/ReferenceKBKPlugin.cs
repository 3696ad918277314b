/*
 * Supplies a reference-list plugin that accepts every entry and tints KBK rows according to a
 * four-character segment of the key. The instance override passes the key to a static helper,
 * which can be called without a plugin instance.
 */
using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CourierPluginNalogPFR
{    
    [Plugin]
    public class ReferenceKBKPlugin : ReferencePluginBase
    {                
        /// <summary>
        /// These pale tints stand for segment values 3000, 2000 and 1000; any other segment stays
        /// white.
        /// </summary>
        protected static Color red1 = Color.FromArgb(255, 220, 220);
        protected static Color yellow1 = Color.FromArgb(255, 255, 220);
        protected static Color green1 = Color.FromArgb(220, 255, 220);

        public override void highlightItem(ListViewItem item, CourierRefEntry entry)
        {
            highlightItem(item, entry.Key);
        }

        public static void highlightItem(ListViewItem item, string kbk)
        {
            try
            {
                // Any exception is shown as a warning instead of propagating. For example, a null
                // key throws at kbk.Length inside getKBKItemColor.
                item.BackColor = getKBKItemColor(kbk);
                // выставить цвет для всех subItemов
                item.UseItemStyleForSubItems = true;
            }
            catch (Exception ex)
            {
                CourierGUI.Instance.showWarningMessage(ex.Message);
            }
        }

        public static Color getKBKItemColor(string kbk)
        {
            
            Color c = Color.White;
            // Substring(13, 4) needs at least 17 characters, so shorter keys keep the default
            // white.
            if (kbk.Length < 17) return c;
            // This takes characters 14 to 17 of the key. For example, a key whose characters 14 to
            // 17 are "2000" gets yellow1.
            string s14 = kbk.Substring(13, 4);
            if (s14.Equals("1000")) c = green1;
            else if (s14.Equals("2000")) c = yellow1;
            else if (s14.Equals("3000")) c = red1;
            return c;
        }

        public override bool customCheckEntry(CourierRefEntry entry, out string errorMessage)
        {
            // No entry is ever rejected, and the error message is always empty.
            errorMessage = "";
            return true;
        }
    }
}
