using System.Windows.Forms;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Вкладки формы; поля на вкладках обходятся как поля формы
	/// </summary>
	public class CourierTabControl : TabControl
	{
		private ToolTip toolTip;
		private string toolTipText;

		public string Description { get; set; }

		public string ToolTipText {
			get { return toolTipText; }
			set {
				toolTipText = value;
				if (toolTip == null) toolTip = new ToolTip();
				toolTip.SetToolTip(this, value);
			}
		}
	}
}
