/*
 * ListView that, when OwnerDraw is on, paints alternating row backgrounds and a vertical gradient
 * on selected rows in Details view. Headers, and every item in other views, are drawn by the
 * default renderer. Every cell is filled, then given its icon (first column only) and its text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Список с чередующимся фоном строк и градиентной подсветкой выбранной строки (при OwnerDraw)
	/// </summary>
	public class RennefenListView : ListView
	{
		public Color EvenBackColor { get; set; }
		public Color OddBackColor { get; set; }
		public Color SelectedItemColor1 { get; set; }
		public Color SelectedItemColor2 { get; set; }

		public RennefenListView()
		{
			EvenBackColor = Color.White;
			OddBackColor = Color.FromArgb(240, 245, 250);
			SelectedItemColor1 = SystemColors.Highlight;
			SelectedItemColor2 = SystemColors.Highlight;
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			// Headers always use the default drawing.
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			// In Details view, the items are drawn cell by cell in OnDrawSubItem.
			if (View != View.Details) e.DrawDefault = true;
			base.OnDrawItem(e);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			Rectangle r = e.Bounds;
			bool selected = e.Item.Selected;
			if (selected) {
				// With both colours left at Highlight, the gradient looks like a flat fill.
				using (LinearGradientBrush b = new LinearGradientBrush(r, SelectedItemColor1, SelectedItemColor2, LinearGradientMode.Vertical))
					e.Graphics.FillRectangle(b, r);
			} else {
				// An item colour other than the list's BackColor (and not Empty) wins. Otherwise
				// index 0, 2, ... use EvenBackColor and 1, 3, ... use OddBackColor.
				Color back = e.Item.BackColor != BackColor && e.Item.BackColor != Color.Empty ? e.Item.BackColor
					: (e.ItemIndex % 2 == 0 ? EvenBackColor : OddBackColor);
				using (SolidBrush b = new SolidBrush(back))
					e.Graphics.FillRectangle(b, r);
			}
			int x = r.X + 2;
			// Only the first column gets an icon, and only for an index within SmallImageList. The
			// icon is centred vertically, and the text moves past it: a 16px icon at r.X+2 puts
			// the text at r.X+20.
			if (e.ColumnIndex == 0 && SmallImageList != null && e.Item.ImageIndex >= 0 && e.Item.ImageIndex < SmallImageList.Images.Count) {
				e.Graphics.DrawImage(SmallImageList.Images[e.Item.ImageIndex], x, r.Y + (r.Height - SmallImageList.ImageSize.Height) / 2);
				x += SmallImageList.ImageSize.Width + 2;
			}
			Color fore = selected ? SystemColors.HighlightText : e.SubItem.ForeColor;
			// The text is ellipsised at the cell's right edge; NoPrefix keeps '&' literal.
			TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font ?? Font, new Rectangle(x, r.Y, r.Right - x, r.Height), fore,
				TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}
	}
}
