/*
 * Asks the user for a house GUID from the online FIAS reference, fetches that address from the
 * service and returns its fields as a string dictionary. The dialog stays open on an empty GUID or
 * a failed request and shows the reason. It closes with OK only after a successful fetch, and
 * getAddress then returns the stored result. getOKATO and getOKTMO each show the dialog again and
 * turn the chosen address into a reference entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.Interface
{
	/// <summary>
	/// Выбор адреса в онлайн-справочнике ФИАС (адрес сервиса - настройка GUI/FIASUrl): пользователь
	/// находит дом на странице справочника и вводит его GUID; адрес запрашивается у сервиса
	/// (FIASUrl/getAddressByGUID) и отдается словарем полей (Index, RegCode, L2..L8, House, OKATO, OKTMO...).
	/// </summary>
	public class FIASOnlineForm : Form
	{
		private TextBox guidBox;
		private Label resultLabel;
		/// <summary>
		/// Set only by a successful request and reset by getAddress before each showing, so an
		/// earlier result is never returned.
		/// </summary>
		private Dictionary<string, string> address;

		public FIASOnlineForm()
		{
			Text = "Онлайн-справочник ФИАС";
			Size = new Size(560, 190);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			LinkLabel link = new LinkLabel() { Text = "Открыть справочник ФИАС", Location = new Point(12, 12), AutoSize = true };
			link.LinkClicked += (s, e) => {
				string url = getServiceUrl();
				if (!String.IsNullOrEmpty(url)) GenericArmEngine.viewInShell(url);
			};
			Label l = new Label() { Text = "GUID дома:", Location = new Point(12, 45), AutoSize = true };
			guidBox = new TextBox() { Location = new Point(90, 42), Width = 440 };
			resultLabel = new Label() { Location = new Point(12, 75), Size = new Size(520, 36) };
			Button ok = new Button() { Text = "OK", Location = new Point(360, 118), Width = 80 };
			ok.Click += ok_Click;
			Button cancel = new Button() { Text = "Отмена", Location = new Point(450, 118), Width = 80, DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { link, l, guidBox, resultLabel, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private static string getServiceUrl()
		{
			// Gives an empty string when the engine is not running, which keeps the link from
			// opening anything.
			return CourierEngine.Instance == null ? "" : CourierEngine.Instance.getSetting("GUI", "FIASUrl");
		}

		private void ok_Click(object sender, EventArgs e)
		{
			string guid = guidBox.Text.Trim();
			if (guid.Length == 0) {
				resultLabel.Text = "Укажите GUID дома из справочника ФИАС";
				return;
			}
			try {
				address = requestAddress(guid);
				// Reached only when the request and parsing succeed; any exception leaves the
				// dialog open with the message shown.
				DialogResult = DialogResult.OK;
			} catch (Exception ex) {
				resultLabel.Text = "Ошибка запроса к сервису ФИАС: " + ex.Message;
			}
		}

		/// <summary>
		/// Адрес дома по GUID от сервиса ФИАС (ответ - JSON в кодировке 1251)
		/// </summary>
		public static Dictionary<string, string> requestAddress(string guid)
		{
			// The GUID travels in a "guid" request header, not in the query string.
			HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(getServiceUrl() + "/getAddressByGUID");
			rq.Headers.Add("guid", guid);
			// The response is read as code page 1251 and parsed as a flat JSON object of string
			// values; nested values would not fit this dictionary.
			using (WebResponse resp = rq.GetResponse())
			using (TextReader reader = new StreamReader(resp.GetResponseStream(), Encoding.GetEncoding(1251)))
				return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
		}

		/// <returns>поля адреса или null при отказе</returns>
		public Dictionary<string, string> getAddress()
		{
			address = null;
			if (ShowDialog() != DialogResult.OK) return null;
			return address;
		}

		public CourierRefEntry getOKATO()
		{
			return getCodeEntry("OKATO");
		}

		public CourierRefEntry getOKTMO()
		{
			return getCodeEntry("OKTMO");
		}

		/// <summary>
		/// Запись справочника: ключ - код (ОКАТО/ОКТМО) выбранного адреса, значение - наименование
		/// населенного пункта
		/// </summary>
		private CourierRefEntry getCodeEntry(string codeField)
		{
			Dictionary<string, string> addr = getAddress();
			if (addr == null) return null;
			string code;
			// Null is returned on cancel and when the address lacks the requested code or has it
			// empty.
			if (!addr.TryGetValue(codeField, out code) || String.IsNullOrEmpty(code)) return null;
			CourierRefEntry entry = new CourierRefEntry(CourierEngine.Instance.Reference);
			entry.Key = code;
			StringBuilder name = new StringBuilder();
			// Only the non-empty levels L2, L4, L6 and L7 are joined with ", ", so L2 "A", L4
			// missing and L6 "B" give "A, B".
			foreach (string level in new string[] { "L2", "L4", "L6", "L7" }) {
				string v;
				if (addr.TryGetValue(level, out v) && !String.IsNullOrEmpty(v))
					name.Append(name.Length > 0 ? ", " : "").Append(v);
			}
			entry.Value = name.ToString();
			return entry;
		}
	}
}
