/*
 * Groups form fields and, when ExternalXMLField is set, wraps their transport output in one
 * element with that name. Saving and restoring values are passed to VisualComponentUtils for every
 * field inside the group.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Группа полей формы; при заданном ExternalXMLField поля группы выводятся во внешний XML
	/// внутри узла с этим именем
	/// </summary>
	public class CourierGroupBox : GroupBox
	{
		private ToolTip toolTip;
		private string toolTipText;

		public string Description { get; set; }
		public string ExternalXMLField { get; set; }

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				// The ToolTip is created on the first assignment and reused for later ones.
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}

		public void writeXMLForTransport(XmlNode parent)
		{
			XmlNode target = parent;
			if (!String.IsNullOrEmpty(ExternalXMLField)) {
				// parent may be the XmlDocument itself, which has no OwnerDocument, so it is used
				// directly in that case.
				XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
				target = parent.AppendChild(doc.CreateElement(ExternalXMLField));
			}
			VisualComponentUtils.writeXMLForTransport(this, target);
		}

		public void saveControlsState(XmlNode docNode)
		{
			VisualComponentUtils.saveControlsState(this, docNode);
		}

		public void restoreControlsState(XmlNode docNode)
		{
			VisualComponentUtils.restoreControlsState(this, docNode);
		}
	}
}
