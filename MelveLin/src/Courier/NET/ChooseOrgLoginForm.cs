/*
 * Dialog for choosing one of the local organizations and a login. chooseLogin fills the list from
 * the engine and preselects the current organization. It prefills the login, shows the dialog, and
 * stores the chosen organization's Id in choosenAbnId. List positions map one to one onto the
 * organizations list, which is how the selection is turned back into an abonent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace Courier.NET
{
    /// <summary>
    /// Выбор организации (учетной записи), от имени которой работает пользователь, и его логина в ней.
    /// </summary>
    public class ChooseOrgLoginForm : Form
    {
        protected ListBox OrgList;
        protected TextBox LoginBox;
        protected Button OKBtn;
        protected Button CancelBtn;
        protected List<CourierAbonent> organizations = new List<CourierAbonent>();

        /// <summary>
        /// Id выбранной организации (0, если выбор отменен).
        /// </summary>
        public int choosenAbnId;

        public ChooseOrgLoginForm()
        {
            Text = "Выбор организации";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(460, 300);
            Label l1 = new Label { Text = "Организация:", Left = 10, Top = 8, Width = 440 };
            OrgList = new ListBox { Left = 10, Top = 28, Width = 440, Height = 190 };
            // A double-click on an item acts as OK; a double-click with nothing selected does
            // nothing.
            OrgList.DoubleClick += (s, e) => { if (OrgList.SelectedIndex >= 0) OKBtn.PerformClick(); };
            Label l2 = new Label { Text = "Пользователь (логин):", Left = 10, Top = 228, Width = 140 };
            LoginBox = new TextBox { Left = 150, Top = 225, Width = 300 };
            OKBtn = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 294, Top = 262, Width = 75 };
            CancelBtn = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Left = 375, Top = 262, Width = 75 };
            Controls.AddRange(new Control[] { l1, OrgList, l2, LoginBox, OKBtn, CancelBtn });
            AcceptButton = OKBtn;
            CancelButton = CancelBtn;
        }

        /// <summary>
        /// Заполняет список организаций базы; текущая организация выбрана.
        /// </summary>
        public void fillOrganizations(IEnumerable<CourierAbonent> abonents, int currentAbnId)
        {
            // A copy of the sequence is kept so that list indices stay aligned with organizations
            // even if the source changes.
            organizations = new List<CourierAbonent>(abonents);
            OrgList.Items.Clear();
            foreach (CourierAbonent abn in organizations)
            {
                int i = OrgList.Items.Add(abn.code + "  " + abn.Name);
                if (abn.Id == currentAbnId)
                    OrgList.SelectedIndex = i;
            }
            // When the current organization is not among the abonents, the first item is selected.
            if (OrgList.SelectedIndex < 0 && OrgList.Items.Count > 0)
                OrgList.SelectedIndex = 0;
        }

        /// <summary>
        /// Показывает выбор организации и логина (по умолчанию - логин текущего пользователя или login);
        /// возвращает логин (null при отмене), выбранная организация - в choosenAbnId.
        /// </summary>
        public string chooseLogin(string login = null)
        {
            CourierEngine engine = CourierEngine.Instance;
            fillOrganizations(engine.getLocalAbonents(), engine.LocalOrganization == null ? 0 : engine.LocalOrganization.Id);
            // The logged-in user's login takes precedence over the login argument.
            if (engine.User != null)
                LoginBox.Text = engine.User.login;
            else if (!String.IsNullOrEmpty(login))
                LoginBox.Text = login;
            // Reset first, so that a cancelled call leaves 0 and not the result of an earlier
            // call.
            choosenAbnId = 0;
            // Returns null on cancel or when no organization is selected (for example, an empty
            // list).
            if (ShowDialog() != DialogResult.OK || OrgList.SelectedIndex < 0)
                return null;
            choosenAbnId = organizations[OrgList.SelectedIndex].Id;
            // The login is trimmed and may be empty; only cancel gives null.
            return LoginBox.Text.Trim();
        }
    }
}
