// Stand-in for WindowsFormsAero.ThemeText.ThemedLabel: a label that draws its text aligned by
// TextAlign across and TextAlignVertical down. The glow that the Windows theme draws around text on
// glass has no counterpart here, so GlowEnabled and GlowSize are kept but draw nothing.
using System.Drawing;
using System.Windows.Forms;
using VerticalAlignment = System.Windows.Forms.VisualStyles.VerticalAlignment;

namespace WindowsFormsAero.ThemeText
{
	public class ThemedLabel : Label
	{
		private VerticalAlignment textAlignVertical = VerticalAlignment.Top;

		public bool GlowEnabled { get; set; }

		public int GlowSize { get; set; }

		public VerticalAlignment TextAlignVertical
		{
			get { return textAlignVertical; }
			set
			{
				textAlignVertical = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			TextFormatFlags flags = TextFormatFlags.WordBreak;
			if (!UseMnemonic)
				flags |= TextFormatFlags.NoPrefix;

			switch (TextAlign)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					flags |= TextFormatFlags.Right;
					break;
			}

			switch (textAlignVertical)
			{
				case VerticalAlignment.Center:
					flags |= TextFormatFlags.VerticalCenter;
					break;
				case VerticalAlignment.Bottom:
					flags |= TextFormatFlags.Bottom;
					break;
			}

			Color color = Enabled ? ForeColor : SystemColors.GrayText;
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, color, flags);
		}
	}
}
