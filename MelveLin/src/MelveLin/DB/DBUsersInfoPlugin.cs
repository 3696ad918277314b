/*
 * Builds an HTML diagnostics page that lists database logins. generateDiagInfo reads the template
 * html/dbusers_info.htm from the application folder and replaces the ###dbusers_info### marker
 * with the block that GetDBUsersInfo builds. GetDBUsersInfo runs the SQL Server procedure
 * sp_helplogins and reads its two result sets: one row per login, and one row per login, database
 * and user-or-role. It then joins them by login name. For each login it prints the default
 * database and language and, for each database, the user name and roles.
 */
using System;
using System.Collections.Generic;
using System.Text;

using MelveLin.util;
using MelveLin.engine;
using System.Data.SqlClient;
using MelveLin.GUI;
using System.IO;
using System.Windows.Forms;

namespace MelveLin.DB
{
    [MelveLin.engine.Plugin]
    public class DBUsersInfoPlugin : CourierPluginMaintaince.SystemInfoPlugin
    {       
        /// <summary>
        /// Формирует диагностическую информацию
        /// </summary>
        /// <returns></returns>
        public override String generateDiagInfo()
        {
            // The path is relative to the executable's folder and the text is decoded as code page
            // 1251, so the template file must be stored in that encoding for its Cyrillic text to
            // come through intact.
            StreamReader sr = new StreamReader(Application.StartupPath + "/html/dbusers_info.htm", Encoding.GetEncoding(1251));
            StringBuilder sb = new StringBuilder( sr.ReadToEnd() );
            sbPlainText.Length = 0;

            //Заполнение тегов данных

            sb.Replace("###dbusers_info###", GetDBUsersInfo().ToString());

            String rez = sb.ToString();
            sr.Close();
            return rez;
        }

        /// <summary>
        /// Gives callers a string in every case where the key is missing, namely "", so they can
        /// test Length or call string methods on absent columns without a null check.
        /// </summary>
        protected String getSafeValue(Dictionary<String, Object> map, String key)
        {
            Object val = null;

            if (map.TryGetValue(key, out val))
            {
                return val.ToString();
            }

            return "";
        }

        //Получить информацию о пользователях БД
        protected StringBuilder GetDBUsersInfo()
        {
            StringBuilder sb = new StringBuilder();
            GenericArmGUI.showProgressForm("Получение списка логинов...", -1);

            try
            {
                using (var comm = DBHelper.createCommand("sp_helplogins", DBHelper.DBEngine.getDBConnection()))
                {
                    using (var reader = comm.ExecuteReader())
                    {
                        // The first result set of sp_helplogins goes into hashLogins; NextResult
                        // then advances the same reader to the second set, whose rows go into
                        // hashUsers.
                        var hashLogins = DBHelper.readResultToVector(reader);
                        reader.NextResult();
                        var hashUsers = DBHelper.readResultToVector(reader);

                        foreach (var hashLogin in hashLogins)
                        {
                            String disabled = getSafeValue(hashLogin, "AUSER");
                            // AUSER text containing "yes" in any letter case sets isdisabled.
                            // Below, isdisabled only chooses the CSS class for the login name:
                            // text12blue when set, text12gray otherwise.
                            bool isdisabled = disabled.ToLower().Contains("yes");
                            
                            String loginName = getSafeValue(hashLogin, "LOGINNAME");
                            // A row with no LOGINNAME column is skipped here too, since
                            // getSafeValue returns "" for it.
                            if (loginName.Length == 0 || loginName.StartsWith("##"))
                            {
                                continue;   //Нерелевантные логины
                            }

                            if (isdisabled)
                            {
                                appendHTMLLine(sb, "<font class=text12blue><b>" + loginName + "</b></font>");
                            }
                            else
                            {
                                appendHTMLLine(sb, "<font class=text12gray><b>" + loginName + "</b></font>");
                            }
                            appendHTMLLine(sb, "БД по умолчанию: " + getSafeValue(hashLogin, "DEFDBNAME") + ", язык: " + getSafeValue(hashLogin, "DEFLANGNAME"));

                            //Собираем имена БД в один массив
                            List<String> dbnames = new List<string>();
                            // The second set has one row per user or role that a login holds in a
                            // database, so a database name repeats; the Contains check keeps each
                            // name once. Example: rows (Sales, dbo) and (Sales, db_owner) give
                            // dbnames = [Sales].
                            foreach (var hashUser in hashUsers)
                            {
                                String loginnameuser = getSafeValue(hashUser, "LOGINNAME");
                                // Login names are matched ignoring case, while the DBNAME match
                                // further down uses case-sensitive Equals.
                                if (loginName.Equals(loginnameuser, StringComparison.OrdinalIgnoreCase))
                                {
                                    String dbname = getSafeValue(hashUser, "DBNAME");
                                    if (!dbnames.Contains(dbname))
                                    {
                                        dbnames.Add(dbname);
                                    }
                                }
                            };

                            // Sorting lists the databases of each login alphabetically, using the
                            // default culture-aware string comparison.
                            dbnames.Sort();

                            foreach (String dbname in dbnames)
                            {
                                String username = "";
                                String roles = "";

                                //Пробегаем список всех ролей на эту БД
                                foreach (var hashUser in hashUsers)
                                {
                                    String loginnameuser = getSafeValue(hashUser, "LOGINNAME");
                                    if (loginName.Equals(loginnameuser, StringComparison.OrdinalIgnoreCase))
                                    {
                                        String dbnameuser = getSafeValue(hashUser, "DBNAME");
                                        if (dbname.Equals(dbnameuser))
                                        {
                                            String name = getSafeValue(hashUser, "USERNAME");

                                            // A row whose USERORALIAS contains "user" supplies the
                                            // database user name, and if several do, the last one
                                            // wins. Every other row's USERNAME is appended to
                                            // roles with a trailing space. Example: (Sales, dbo,
                                            // User) and (Sales, db_owner, other) print Имя: dbo,
                                            // Роли: db_owner.
                                            bool isUser = getSafeValue(hashUser, "USERORALIAS").ToLower().Contains("user");
                                            if (isUser)
                                            {
                                                username = name;
                                            }
                                            else
                                            {
                                                roles += name + " ";
                                            }
                                        }
                                    }
                                }

                                appendHTMLLine(sb, "<b>БД:</b> " + dbname + ",  <b>Имя:</b> " + username + ", <b>Роли</b>: " + roles);
                            }

                            // The blank line separates one login's block from the next.
                            appendHTMLLine(sb, " ");
                        };                            
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a failed connection or procedure call, appends a red error
                // line after whatever was already written, so a partial listing is returned
                // instead of an exception.
                appendHTMLLine(sb, "<font color=red>Ошибка: " + e.Message + "</font><br/>");
            }

            return sb;
        }
    }
}
