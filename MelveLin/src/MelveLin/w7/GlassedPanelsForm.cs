/*
 * A form base class that extends the Aero glass frame over an optional top panel and bottom panel.
 * On load, setAeroEffect passes each panel to prepareForGlassing, which recolours the panel and
 * its children either for glass or for the plain look. Only then, and only when composition is
 * active, is the frame extended by the panels' heights. removeAeroEffect sets the margins back to
 * zero, and PanelBackgroundImage is a background shared by all instances for the case without
 * glass.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsFormsAero.ThemeText;
using MelveLin.GUI;
using WindowsFormsAero;

namespace MelveLin.w7
{
    public partial class GlassedPanelsForm : Form
    {
        /// <summary>
        /// Static, so one image serves every form; it is set on a panel only when glass is not
        /// active.
        /// </summary>
        public static Image PanelBackgroundImage;

        /// <summary>
        /// Верхняя этикетка в окне (будет подсвечена в случае Aero)
        /// </summary>
        [Category("Aero")]
        public Control GlassTopPanel { get; set; }

        /// <summary>
        /// Нижняя этикетка в окне (будет подсвечена в случае Aero)
        /// </summary>
        [Category("Aero")]
        public Control GlassBottomPanel { get; set; }

        /// <summary>
        /// Отступ подсветки слева
        /// </summary>
        [Category("Aero")]
        public int GlassMarginLeft { get; set; }

        /// <summary>
        /// Отступ подсветки справа
        /// </summary>
        [Category("Aero")]
        public int GlassMarginRight { get; set; }

        [DefaultValue(true), Category("Aero")]
        public bool IsGlassEnabled { get; set; }

        [Category("Aero"), DefaultValue(typeof(Color), "White")]
        public Color AeroForeColor { get; set; }

        public GlassedPanelsForm()
            : base()
        {
            // Set here to match the DefaultValue(true) attribute, which the designer only uses to
            // decide whether the value is serialized.
            IsGlassEnabled = true;
            if (!DesignMode)
                ForeColor = CustomColorPalette.MainForeColor;
            InitializeComponent();
        }

        /// <summary>
        /// Unlike setAeroEffect, this also puts PanelBackgroundImage on each panel when glass is
        /// off, and it never changes the frame margins.
        /// </summary>
        public void prepareForGlassing()
        {
            if ((!IsGlassEnabled) || DesignMode)
                return;

            if (GlassBottomPanel != null)
            {
                prepareForGlassing(GlassBottomPanel);
                setBGImage(GlassBottomPanel);
            }

            if (GlassTopPanel != null)
            {
                prepareForGlassing(GlassTopPanel);
                setBGImage(GlassTopPanel);
            }
        }

        private void setBGImage(Control panel)
        {
            if (!W7Utils.isAeroGlassEnabled())
                panel.BackgroundImage = PanelBackgroundImage;
        }

        /// <summary>
        /// Recurses into nested scrollable containers, and its two branches undo each other's
        /// colours: a black panel falls back to SystemColors.Control without glass, and any panel
        /// turns black with glass.
        /// </summary>
        protected void prepareForGlassing(Control panel)
        {
            if (!W7Utils.isAeroGlassEnabled())
            {
                if (panel.BackColor == Color.Black) panel.BackColor = SystemColors.Control;

                foreach (Control child in panel.Controls)
                {
                    if (child is ThemedLabel)
                    {
                        // Only labels left transparent by the glass branch are switched back to
                        // plain text rendering without a glow.
                        if (child.BackColor == Color.Transparent)
                        {
                            (child as ThemedLabel).GlowEnabled = false;
                            (child as ThemedLabel).UseCompatibleTextRendering = true;
                        }
                    }
                    else if (child is ScrollableControl)
                        prepareForGlassing(child);
                }
                return;
            }
            
            // Pure black is drawn as glass inside the extended frame, so the panel becomes
            // see-through.
            panel.BackColor = Color.Black;
            panel.BackgroundImage = null; //чтобы не мешало подсветке Aero
            // Almost black but not pure black, so button text in this colour stays visible instead
            // of being drawn as glass.
            Color darkness = Color.FromArgb(0, 0, 1);
                    
            foreach (Control child in panel.Controls)
            {
                if (child is ThemedLabel)
                    child.BackColor = Color.Transparent;
                else if (child is Label || child is CheckBox)
                    child.ForeColor = Color.FloralWhite;
                else if (child is Button)
                {
                    (child as Button).UseCompatibleTextRendering = true;
                    // ToArgb is compared because Color equality also checks whether a colour is
                    // named, so a known black such as a system colour could fail ==.
                    if (child.ForeColor.ToArgb() == Color.Black.ToArgb()) //hack для кнопок, компилированных под .NET 4 -- у них почему-то появляется
                        child.ForeColor = darkness;                            //при запуске в .NET 4.5 цвет Control.ForeColor = Color.Black
                }
                else if (child is ScrollableControl)
                    prepareForGlassing(child);
            }
        }

        /// <summary>
        /// Runs after base.OnLoad, when the window handle needed by the DWM call exists; the
        /// palette fix runs whether glass is on or off.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsGlassEnabled)
                setAeroEffect();

            CustomColorPalette.fixColorPalette(this);
        }

        public void setAeroEffect()
        {
            if (IsGlassEnabled)
            {
                if (GlassBottomPanel != null)
                    prepareForGlassing(GlassBottomPanel);
                if (GlassTopPanel != null)
                    prepareForGlassing(GlassTopPanel);
                // Panel colours are set even without composition; only the frame extension needs
                // DWM.
                if (!W7Utils.isAeroGlassEnabled()) return;
                W7Utils.MARGINS margins = new W7Utils.MARGINS();
                // Each margin spans its whole panel: a top panel 60 pixels high gives Top = 60,
                // and a missing panel gives 0.
                margins.Top = GlassTopPanel == null ? 0 : GlassTopPanel.Size.Height;
                margins.Left = GlassMarginLeft;
                margins.Bottom = GlassBottomPanel == null ? 0 : GlassBottomPanel.Size.Height;
                margins.Right = GlassMarginRight;
                W7Utils.DwmExtendFrameIntoClientArea(Handle, ref margins);
            }
        }

        /// <summary>
        /// Zero margins shrink the glass back to the normal frame, while colours set by
        /// prepareForGlassing stay. It checks composition rather than IsGlassEnabled or the
        /// application setting, so it acts whenever DWM is running.
        /// </summary>
        public void removeAeroEffect()
        {
            if (W7Utils.isDWMCompositionEnabled())
            {
                W7Utils.MARGINS margins = new W7Utils.MARGINS();
                margins.Top = 0;
                margins.Left = 0;
                margins.Bottom = 0;
                margins.Right = 0;
                W7Utils.DwmExtendFrameIntoClientArea(Handle, ref margins);
            }
        }
    }
}
