/*
 * Reference-list filter that keeps either all entries or only those whose key starts with the
 * local region code. The designer fills the first two combo items, "[Все]" and "[Мой регион]", and
 * init adds a third; DrawItem draws the first two in bold blue and puts a line above the third.
 * filterItems reads the selected index each time it is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelveLin.engine;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using Courier.NET.DB;
using MelveLin;
using MelveLin.GUI;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.reffilters
{
    [PluginAttribute]
    public partial class UPFRRefFilter : UserControl, IReferenceFilter
    {
        public UPFRRefFilter()
        {
            InitializeComponent();
            // Index 1 makes "[Мой регион]" the default, so a new filter shows only the local
            // region.
            RegionComboBox.SelectedIndex = 1;
        }

        public List<CourierRefEntry> filterItems(List<CourierRefEntry> items)
        {
            try
            {
                int filterIndex = RegionComboBox.SelectedIndex;
                // The region code is the first three characters of the local organization's code.
                // If this throws, the catch logs a warning and returns the list unfiltered.
                string regCode = CourierEngine.Instance.LocalOrganization.code.Substring(0, 3);

                if (filterIndex == 0)
                    return items;

                // For example, with code "078" only keys starting "078" are kept. Index 2 and
                // beyond are not checked here, so those items fall through to the unfiltered list.
                if (filterIndex == 1)
                {
                    return items.Where(p => p.Key.StartsWith(regCode)).ToList();
                }

            }
            catch (Exception e)
            {
                RennefenLogger.warn(e.Message);
                return items;
            }

            return items;
        }

        public void init(Courier.NET.ReferenceForm form)
        {
            fillRegionComboBox();
        }

        private void RegionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        private void fillRegionComboBox()
        {
            RegionComboBox.Items.Add("Санкт-Петербург");
        }

        private void RegionComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Color lastColor = CustomColorPalette.MainForeColor;
            Font f = e.Font;
            int index = e.Index;

            if (index < 2)
                f = new Font(f, FontStyle.Bold);

            if (index == 0 )
                lastColor = Color.Blue;
            else if (index == 1 )
                lastColor = Color.Blue;


            // The third item gets a light-blue line along its top edge, separating it from the two
            // fixed choices.
            if (index == 2)
            {
                e.Graphics.DrawLine(Pens.LightBlue, new Point(e.Bounds.X, e.Bounds.Y), new Point(e.Bounds.X + e.Bounds.Width, e.Bounds.Y));
            }

            using (Brush brush = new SolidBrush(lastColor))
            {
                e.Graphics.DrawString(RegionComboBox.Items[e.Index].ToString(), f, brush, new RectangleF(e.Bounds.X + 2, e.Bounds.Y+1, e.Bounds.Width, e.Bounds.Height));
            }
            e.DrawFocusRectangle();
        }

    }
}
