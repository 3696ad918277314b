using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using MelveLin.engine;

namespace Courier.NET.updates
{
	/// <summary>
	/// Настройки HTTP-прокси для обращений программы в сеть (обновления, порталы обмена):
	/// раздел Updater - UseProxy (auto/true/false), Proxy (SYSTEM либо хост:порт), Authenticate
	/// </summary>
	public static class UpdatesLoader
	{
		/// <summary>Логин и пароль прокси, введенные пользователем в этой сессии</summary>
		public static string ProxyLogin = "";
		public static string ProxyPassword = "";

		/// <summary>
		/// Устанавливает прокси по умолчанию для HttpWebRequest согласно настройкам
		/// </summary>
		public static void setProxySettings()
		{
			GenericArmEngine engine = GenericArmEngine.getGenericEngineInstance();
			string useProxy = engine.getSetting("Updater", "UseProxy", "auto");
			string proxy = engine.getSetting("Updater", "Proxy", "SYSTEM");
			bool authenticate = engine.getBoolSetting("Updater", "Authenticate", true);

			if (useProxy.Equals("false", StringComparison.OrdinalIgnoreCase))
			{
				// напрямую
				WebRequest.DefaultWebProxy = new WebProxy();
				return;
			}
			IWebProxy wp;
			if (string.IsNullOrEmpty(proxy) || proxy.Equals("SYSTEM", StringComparison.OrdinalIgnoreCase))
			{
				wp = WebRequest.GetSystemWebProxy();
			}
			else
			{
				wp = new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy, true);
			}
			if (authenticate)
			{
				wp.Credentials = string.IsNullOrEmpty(ProxyLogin)
					? CredentialCache.DefaultNetworkCredentials
					: new NetworkCredential(ProxyLogin, ProxyPassword);
			}
			WebRequest.DefaultWebProxy = wp;
		}

		/// <summary>
		/// Запрос у пользователя логина и пароля прокси-сервера. false - пользователь отказался (значения не меняются)
		/// </summary>
		public static bool askForProxyPassword(ref string login, ref bool savePassword, ref string password)
		{
			using (Form f = new Form())
			{
				f.Text = "Авторизация на прокси-сервере";
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.StartPosition = FormStartPosition.CenterScreen;
				f.MaximizeBox = f.MinimizeBox = false;
				f.ClientSize = new Size(320, 140);
				Label l1 = new Label { Text = "Логин:", Location = new Point(12, 15), Size = new Size(80, 20) };
				TextBox tbLogin = new TextBox { Text = login, Location = new Point(100, 12), Size = new Size(205, 20) };
				Label l2 = new Label { Text = "Пароль:", Location = new Point(12, 45), Size = new Size(80, 20) };
				TextBox tbPwd = new TextBox { Text = password, Location = new Point(100, 42), Size = new Size(205, 20), UseSystemPasswordChar = true };
				CheckBox cbSave = new CheckBox { Text = "Сохранить пароль", Checked = savePassword, Location = new Point(100, 70), Size = new Size(205, 20) };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(144, 104), Size = new Size(75, 25) };
				Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(230, 104), Size = new Size(75, 25) };
				f.Controls.AddRange(new Control[] { l1, tbLogin, l2, tbPwd, cbSave, ok, cancel });
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				if (f.ShowDialog() != DialogResult.OK) return false;
				login = tbLogin.Text;
				password = tbPwd.Text;
				savePassword = cbSave.Checked;
				ProxyLogin = login;
				ProxyPassword = password;
				return true;
			}
		}
	}
}
