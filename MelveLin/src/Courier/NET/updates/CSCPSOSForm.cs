using System;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.engine;

namespace Courier.NET.updates
{
	/// <summary>
	/// Карточка получателя, с которым обмен идет через сервер CSCP (система обмена сообщениями):
	/// основа карточки абонента и кнопка настроек CSCP на главной вкладке.
	/// </summary>
	public class CSCPSOSForm : EditAbonentForm
	{
		public Button editCscpButton;

		public CSCPSOSForm()
		{
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			editCscpButton = new Button();
			editCscpButton.Name = "editCscpButton";
			editCscpButton.Text = "Настройки CSCP...";
			editCscpButton.Size = new Size(130, 23);
			editCscpButton.Location = new Point(tabPageMain.ClientSize.Width - 140, tabPageMain.ClientSize.Height - 30);
			editCscpButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			tabPageMain.Controls.Add(editCscpButton);
		}
	}
}
