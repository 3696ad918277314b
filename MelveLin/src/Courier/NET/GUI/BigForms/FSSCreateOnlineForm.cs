/*
 * Shows a small fixed dialog with three links into the СФР web portal for the current local
 * organization. The portal address is the FSSSite extended property of the organization's mail
 * server, or the [FSS] FSSSite setting if that is empty. The registration number is the
 * organization's FSSRegNum property, or its code if that is empty. Each link joins the address and
 * a path, and all links are disabled when no address is found.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.GUI.BigForms
{
    /// <summary>
    /// Онлайн-сервисы СФР для текущей организации: страницы портала СФР (адрес - свойство FSSSite
    /// карточки СФР или настройка [FSS] FSSSite), открываемые в браузере
    /// </summary>
    public class FSSCreateOnlineForm : Form
    {
        private readonly string site;
        private readonly string regNum;

        public FSSCreateOnlineForm()
        {
            CourierEngine engine = CourierEngine.Instance;
            CourierAbonent org = engine.LocalOrganization;
            CourierAbonent fss = org?.getMailServer();
            site = fss?.getExtProperty("FSSSite");
            if (string.IsNullOrEmpty(site))
                site = engine.getSetting("FSS", "FSSSite", "");
            // Trailing slashes are trimmed because every path passed to link starts with "/"; a
            // site ending in "/" would otherwise give "//uploadfile". A null result from both
            // sources becomes "", which the label shows as "(не задан)".
            site = (site ?? "").TrimEnd('/');
            regNum = org?.getExtProperty("FSSRegNum");
            if (string.IsNullOrEmpty(regNum))
                regNum = org?.code ?? "";

            Text = "Онлайн-сервисы СФР";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 170);
            Controls.Add(new Label() { Text = "Портал СФР: " + (site.Length == 0 ? "(не задан)" : site), Location = new Point(12, 12), Size = new Size(396, 18) });
            // EscapeDataString keeps a registration number containing spaces, "&" or "=" inside
            // the regnum query value.
            link("Кабинет страхователя (рег. номер " + regNum + ")", "/fss/office?regnum=" + Uri.EscapeDataString(regNum), 40);
            link("Состояние отправленных отчетов", "/fss/statusreport?regnum=" + Uri.EscapeDataString(regNum), 70);
            link("Загрузка файла отчета", "/uploadfile", 100);
            Button close = new Button() { Text = "Закрыть", DialogResult = DialogResult.Cancel, Location = new Point(328, 134), Width = 80 };
            Controls.Add(close);
            CancelButton = close;
        }

        private void link(string text, string path, int y)
        {
            LinkLabel l = new LinkLabel() { Text = text, Location = new Point(12, y), Size = new Size(396, 18), Enabled = site.Length > 0 };
            // The handler opens site + path at click time through the shared GUI instance;
            // disabled links never raise it.
            l.LinkClicked += (s, e) => GenericArmGUI.getInstance().openUrl(site + path);
            Controls.Add(l);
        }
    }
}
