/*
 * Base modal dialog for filtering elements while an XML document is viewed. Subclasses put their
 * condition controls in panel3 and override the three plugin methods. With the defaults here, no
 * tag is offered for filtering and every element is kept.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Форма условий фильтра при просмотре XML документа: условия - элементы наследника в panel3,
	/// кнопки - в panel1. Без условий фильтр оставляет все элементы.
	/// </summary>
	public class DefaultViewXMLFilterForm : Form, IXMLFilterPlugin
	{
		protected Panel panel3;
		protected Panel panel1;
		protected Button okButton;
		protected Button cancelButton;

		public DefaultViewXMLFilterForm()
		{
			panel3 = new Panel() { Dock = DockStyle.Fill, Name = "panel3" };
			panel1 = new Panel() { Dock = DockStyle.Bottom, Height = 47, Name = "panel1" };
			okButton = new Button() { Name = "okButton", Text = "Применить", Size = new Size(90, 23), DialogResult = DialogResult.OK };
			cancelButton = new Button() { Name = "cancelButton", Text = "Отмена", Size = new Size(90, 23), DialogResult = DialogResult.Cancel };
			okButton.Anchor = cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			// OK sits 96px to the left of Cancel (90px width plus a 6px gap). Anchoring both
			// top-right keeps that offset from the panel's right edge when the panel resizes.
			okButton.Location = new Point(panel1.Width - 196, 12);
			cancelButton.Location = new Point(panel1.Width - 100, 12);
			panel1.Controls.Add(okButton);
			panel1.Controls.Add(cancelButton);
			// The Fill panel is added before the Bottom panel, so the bottom strip's space is
			// reserved first and panel3 gets the rest.
			Controls.Add(panel3);
			Controls.Add(panel1);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}

		public virtual bool isTagFilterable(XmlNode node)
		{
			return false;
		}

		public virtual bool showFilterForm()
		{
			// True only when the dialog is closed through OK (button or Enter); Cancel or Escape
			// returns false.
			return ShowDialog() == DialogResult.OK;
		}

		public virtual bool isTagNeeded(XmlNode node)
		{
			return true;
		}
	}
}
