using System;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;

namespace Courier.NET.GUI
{
	/// <summary>
	/// Помощник подготовки документа к отправке: по очереди выполняет над документом доступные
	/// его плагину шаги - проверку (CHECK), подпись (SIGN) и шифрование для отправки (CRYPT).
	/// Останавливается на первом неудавшемся или отмененном шаге.
	/// </summary>
	public class CourierDocWizard
	{
		private static readonly string[] steps = { "CHECK", "SIGN", "CRYPT" };

		private CourierDocument document;
		/// <summary>Спрашивать пользователя перед запуском</summary>
		public bool askForStart = true;
		/// <summary>Сообщить об успешном завершении</summary>
		public bool showSuccessMsg = true;

		public CourierDocWizard(CourierDocument document)
		{
			this.document = document;
		}

		/// <returns>true, если документ подготовлен к отправке</returns>
		public bool Run()
		{
			if (document == null)
				return false;
			GenericArmGUI gui = GenericArmGUI.getInstance();
			if (askForStart && !gui.showConfirmDlg("Подписать и подготовить к отправке документ \"" + document.description + "\"?"))
				return false;
			CourierEngine engine = CourierEngine.Instance;
			bool anyDone = false;
			foreach (string step in steps) {
				IGenericArmDocumentPlugin plugin = engine.PluginsManager.getDocPlugin(document);
				if (plugin == null || !plugin.isActionEnabled(step))
					continue;
				bool ok;
				try {
					ok = plugin.performAction(step, "", document);
				} catch (Exception ex) {
					gui.showErrorMessage("Ошибка при подготовке документа к отправке", ex);
					return false;
				}
				if (!ok)
					return false;
				anyDone = true;
				document.getById(document.Id);
			}
			if (!anyDone)
				return false;
			if (showSuccessMsg)
				gui.showMessage("Документ \"" + document.description + "\" подготовлен к отправке.");
			return true;
		}
	}
}
