/*
 * Combines a caption Label and a CourierTextBox into one component. Every ICourierVisualComponent
 * property, the CustomCheck event and the value, check and XML calls are passed to the inner text
 * box, so the pair acts as a single field. layoutControls places the label above the box or beside
 * it, and it runs again whenever the caption, the font, the orientation or the size changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Поле ввода с надписью (надпись над полем, слева или в одну строку)
	/// </summary>
	public class CourierLabeledEdit : UserControl, ICourierVisualComponent
	{
		/// <summary>
		/// Horizontal and LeftRight give the same layout, because layoutControls checks only for
		/// Vertical; the lowercase name is an alias of Vertical.
		/// </summary>
		public enum ControlsOrientation { Vertical, Horizontal, LeftRight, vertical = Vertical }

		public CourierTextBox textBox;
		private Label label;
		private ControlsOrientation orientation = ControlsOrientation.Vertical;

		public event CheckFieldEventHandler CustomCheck {
			// Handlers are attached to the inner box, so they run during its check with the text
			// box as the component.
			add { textBox.CustomCheck += value; }
			remove { textBox.CustomCheck -= value; }
		}

		public CourierLabeledEdit()
		{
			label = new Label();
			label.AutoSize = true;
			textBox = new CourierTextBox();
			// Raises TextChanged on this control, so subscribers to the composite see the edits
			// made in the inner box.
			textBox.TextChanged += (s, e) => OnTextChanged(e);
			Controls.Add(textBox);
			Controls.Add(label);
			layoutControls();
		}

		public string XmlTagName { get { return textBox.XmlTagName; } set { textBox.XmlTagName = value; } }
		public bool Required { get { return textBox.Required; } set { textBox.Required = value; } }
		public string CheckPattern { get { return textBox.CheckPattern; } set { textBox.CheckPattern = value; } }
		public string Description { get { return textBox.Description; } set { textBox.Description = value; } }
		public bool DontCheckEmpty { get { return textBox.DontCheckEmpty; } set { textBox.DontCheckEmpty = value; } }
		public string ExternalXMLField { get { return textBox.ExternalXMLField; } set { textBox.ExternalXMLField = value; } }
		public bool ExternalXMLWriteEmpty { get { return textBox.ExternalXMLWriteEmpty; } set { textBox.ExternalXMLWriteEmpty = value; } }
		public bool IsDocHeader { get { return textBox.IsDocHeader; } set { textBox.IsDocHeader = value; } }
		public bool IsExternalXMLAttr { get { return textBox.IsExternalXMLAttr; } set { textBox.IsExternalXMLAttr = value; } }
		public string ToolTipText { get { return textBox.ToolTipText; } set { textBox.ToolTipText = value; } }
		public bool TrimTextValue { get { return textBox.TrimTextValue; } set { textBox.TrimTextValue = value; } }
		public bool ReadOnly { get { return textBox.ReadOnly; } set { textBox.ReadOnly = value; } }
		public int MaxTextLength { get { return textBox.MaxLength; } set { textBox.MaxLength = value; } }
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form form { get { return textBox.form; } set { textBox.form = value; } }

		public string LabelText { get { return label.Text; } set { label.Text = value; layoutControls(); } }
		public Font LabelFont { get { return label.Font; } set { label.Font = value; layoutControls(); } }
		public Color LabelColor { get { return label.ForeColor; } set { label.ForeColor = value; } }

		public ControlsOrientation Orientation {
			get { return orientation; }
			set { orientation = value; layoutControls(); }
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public override string Text {
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			layoutControls();
		}

		private void layoutControls()
		{
			// Skips layout until both child controls exist.
			if (textBox == null || label == null) return;
			label.Location = new Point(0, 0);
			if (orientation == ControlsOrientation.Vertical) {
				textBox.Location = new Point(0, label.PreferredHeight + 2);
				// The text box takes the full width below the label, but never less than 10
				// pixels.
				textBox.Width = Math.Max(10, ClientSize.Width);
			} else {
				// Example: a label 60 pixels wide puts the box at x = 64, with a width of
				// ClientSize.Width - 64 (at least 10); the label moves down 3 pixels to line up
				// with the box text.
				int lw = label.PreferredWidth + 4;
				label.Location = new Point(0, 3);
				textBox.Location = new Point(lw, 0);
				textBox.Width = Math.Max(10, ClientSize.Width - lw);
			}
		}

		public string getValue() { return textBox.getValue(); }
		public void setValue(string value) { textBox.setValue(value); }

		public bool check(out string errorMessage)
		{
			if (String.IsNullOrEmpty(textBox.Description)) {
				// в сообщении поле называется по надписи
				textBox.Description = label.Text.TrimEnd(':', ' ');
				try {
					return textBox.check(out errorMessage);
				} finally {
					textBox.Description = null;
				}
			}
			return textBox.check(out errorMessage);
		}

		public void loadFromXML(XmlNode docNode) { textBox.loadFromXML(docNode); }
		public void saveToXML(XmlNode docNode) { textBox.saveToXML(docNode); }
	}
}
