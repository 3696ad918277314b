using System;
using System.Data.Common;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Courier.NET.DB;
using MelveLin.DB;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;

namespace Courier.NET
{
    /// <summary>
    /// Вход в базу данных: логин и пароль, соединение по настройкам раздела DB
    /// (Type - тип БД, по умолчанию SQLCE, ConnectionString - строка подключения).
    /// </summary>
    public partial class DBLoginForm : Form
    {
        /// <summary>
        /// Адаптер БД после успешного входа.
        /// </summary>
        public ICourierDBAdapter DBAdapter { get; protected set; }

        public string DBType { get; set; }
        public string ConnectionString { get; set; }

        public DBLoginForm()
        {
            InitializeComponent();
            DBType = CourierSQLCEDBAdapter.SQLCE;
            ConnectionString = "";
        }

        public string Login
        {
            get { return LoginBox.Text.Trim(); }
            set { LoginBox.Text = value; }
        }

        public string Password
        {
            get { return PwdBox.Text; }
            set { PwdBox.Text = value; }
        }

        /// <summary>
        /// Берет тип БД и строку подключения из настроек программы, логин и пароль - из сохраненных.
        /// </summary>
        public void loadFromSettings(GenericArmEngine engine)
        {
            DBType = engine.getSetting("DB", "Type", CourierSQLCEDBAdapter.SQLCE);
            ConnectionString = engine.getSetting("DB", "ConnectionString", "");
            connLabel.Text = DBType + ": " + ConnectionString;
            try
            {
                Login = MelveLin.Settings.Default.DBLoginForm_Login;
                RememberBox.Checked = MelveLin.Settings.Default.DBLoginForm_RememberPassword;
                if (RememberBox.Checked)
                    Password = decodePassword(MelveLin.Settings.Default.DBLoginForm_Password);
            }
            catch (Exception ex)
            {
                RennefenLogger.warn("Не удалось прочитать сохраненные данные входа: " + ex.Message);
            }
        }

        protected virtual void saveToSettings()
        {
            MelveLin.Settings.Default.DBLoginForm_Login = Login;
            MelveLin.Settings.Default.DBLoginForm_RememberPassword = RememberBox.Checked;
            MelveLin.Settings.Default.DBLoginForm_Password = RememberBox.Checked ? encodePassword(Password) : "";
            MelveLin.Settings.Default.Save();
        }

        /// <summary>
        /// Создает адаптер БД и проверяет соединение (исключение, если БД недоступна).
        /// </summary>
        public static ICourierDBAdapter connect(string dbType, string connectionString, string login, string password)
        {
            ICourierDBAdapter adapter = MelveLin.DB.CourierDBConnFactory.getDBAdapter(dbType, connectionString, login, password);
            using (DbConnection conn = adapter.getDBConnection())
            {
                conn.Open();
            }
            return adapter;
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            try
            {
                DBAdapter = connect(DBType, ConnectionString, Login, Password);
                saveToSettings();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                RennefenLogger.error("Ошибка соединения с БД", ex);
                MessageBox.Show(this, "Не удалось соединиться с базой данных:\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region Хранение паролей в настройках

        /// <summary>
        /// Пароль для записи в настройки.
        /// </summary>
        public static string encodePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return "";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        }

        /// <summary>
        /// Пароль из настроек (записанный encodePassword); значение не в этом виде возвращается как есть.
        /// </summary>
        public static string decodeStoredPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return "";
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(stored));
            }
            catch (FormatException)
            {
                return stored;
            }
        }

        public static string decodePassword(string stored)
        {
            return decodeStoredPassword(stored);
        }

        public static string mailPasswordGet(string password)
        {
            return encodePassword(password);
        }

        public static string EncryptPasswd_v2(string password)
        {
            return encodePassword(password);
        }

        public static string Obfuscate(string password)
        {
            return encodePassword(password);
        }

        #endregion
    }
}
