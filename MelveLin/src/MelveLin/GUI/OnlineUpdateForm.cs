/*
 * Shows the installed product version and, on request, asks a configured update server for the
 * latest version number, then puts the resulting message into the label. The button handler calls
 * checkForUpdates. That method reads the Updater/URL setting from the engine instance, fetches the
 * response body over HTTP and compares both strings as System.Version values.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.util;

namespace MelveLin.GUI
{
	/// <summary>
	/// Проверка обновлений программы: текущая версия и версия на сервере обновлений
	/// (настройка Updater/URL - адрес, по которому сервер отдает номер последней версии)
	/// </summary>
	public class OnlineUpdateForm : SimpleOKCancelForm
	{
		private Label infoLabel;
		private Button checkBtn;

		public OnlineUpdateForm()
		{
			Text = "Обновление программы";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			ClientSize = new Size(420, 150);
			infoLabel = new Label() { Location = new Point(12, 12), Size = new Size(396, 60), Name = "infoLabel" };
			infoLabel.Text = "Установлена версия " + GenericArmEngine.ProductVersion;
			checkBtn = new Button() { Location = new Point(12, 78), Size = new Size(160, 23), Text = "Проверить обновления", Name = "checkBtn" };
			// The check runs inside the click handler on the UI thread, so the label keeps its old
			// text until the request completes or fails.
			checkBtn.Click += (s, e) => infoLabel.Text = checkForUpdates();
			Controls.Add(infoLabel);
			Controls.Add(checkBtn);
			// Only the inherited Cancel button gets new text; OK keeps its default text and dialog
			// result.
			CancelBtn.Text = "Закрыть";
		}

		/// <summary>
		/// Запрос номера последней версии у сервера обновлений; возвращает текст для пользователя
		/// </summary>
		public string checkForUpdates()
		{
			GenericArmEngine engine = GenericArmEngine.getGenericEngineInstance();
			// A missing engine instance is treated like an empty setting, so the method returns
			// the "not configured" message without any network call.
			string url = engine != null ? engine.getSetting("Updater", "URL", "") : "";
			string current = "Установлена версия " + GenericArmEngine.ProductVersion + ".\r\n";
			if (String.IsNullOrEmpty(url))
				return current + "Сервер обновлений не задан (настройка Updater/URL).";
			try
			{
				HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(url);
				// Timeout is in milliseconds: 15000 makes GetResponse give up after 15 seconds and
				// throw, which ends in the catch block below.
				rq.Timeout = 15000;
				string last;
				using (WebResponse resp = rq.GetResponse())
				using (StreamReader r = new StreamReader(resp.GetResponseStream()))
					last = r.ReadToEnd().Trim();
				Version lv, cv;
				// A new version is reported only when both strings parse and the server's value is
				// strictly greater. For example, server "2.1.0" against installed "2.0.5" reports
				// an update, while a reply that does not parse as a version falls through to "no
				// updates".
				if (Version.TryParse(last, out lv) && Version.TryParse(GenericArmEngine.ProductVersion, out cv) && lv > cv)
					return current + "Доступна новая версия " + last + ".";
				return current + "Обновлений нет.";
			}
			catch (Exception ex)
			{
				// Any failure, such as a bad URL, a network error or an error status, is logged
				// and returned as user text instead of being thrown.
				RennefenLogger.warn("Проверка обновлений: " + ex.Message);
				return current + "Не удалось связаться с сервером обновлений: " + ex.Message;
			}
		}
	}
}
