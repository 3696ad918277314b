/*
 * Adds a drop-down button to ReferencePicker that lists the entries in a context menu; choosing
 * one goes through the same selectEntry path as the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.DB;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Выбор записи справочника с выпадающим списком записей (кнопка "▼") и окном справочника ("...")
	/// </summary>
	public class ReferencePickerWithDropdown : ReferencePicker
	{
		protected Button dropButton;

		public ReferencePickerWithDropdown()
		{
			dropButton = new Button();
			dropButton.Text = "▼";
			dropButton.Width = 20;
			dropButton.Click += (s, e) => showDropdown();
			Controls.Add(dropButton);
			layoutControls();
		}

		protected override void layoutControls()
		{
			base.layoutControls();
			// The base constructor calls this override before dropButton is created; that call
			// lays out only the base controls.
			if (dropButton == null) return;
			dropButton.Height = textBox.Height;
			// Placed just left of the select button; the text box shrinks to end 2px before it.
			dropButton.Location = new Point(selectButton.Left - dropButton.Width, 0);
			textBox.Width = Math.Max(10, dropButton.Left - 2);
		}

		protected void showDropdown()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			try {
				foreach (CourierRefEntry e in getEntries()) {
					// Each Click handler captures its own entry.
					CourierRefEntry entry = e;
					// Items show the key followed by the entry's Value.
					ToolStripItem item = menu.Items.Add(entry.Key + " " + entry.Value);
					item.Click += (s, a) => selectEntry(entry);
				}
			} catch {
			}
			// Empty or failed entry lists show one disabled placeholder item.
			if (menu.Items.Count == 0) menu.Items.Add("(нет записей)").Enabled = false;
			menu.Show(textBox, new Point(0, textBox.Height));
		}
	}
}
