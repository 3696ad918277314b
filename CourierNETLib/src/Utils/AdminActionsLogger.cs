using MelveLin.util;
using Courier.NET.DB;
using System.Linq;

namespace CourierNETLib.Utils
{
    /// <summary>
    /// Вспомогательный класс для журналирования изменений в платформе администратором.
    /// </summary>
    public static class AdminActionsLogger
    {
        /// <summary>
        /// Every field of a log record starts on its own line, indented with a tab, so one change
        /// reads as a block in the log.
        /// </summary>
        private static string LOG_SEPARATOR = "\r\n\t";

        /// <summary>
        /// Журналировать обращения к адмминке. Влияет только на первый вызов метода (!). Не работает для сервера печати, т.к. тот не содержит точку входа программы. Можно вызвать метод явно 
        /// эмулируя точку входа приложения CourierNET.cs
        /// </summary>
        public static bool IsAdminAccessLogged { get; set; } = false;

        /// <summary>
        /// Записать в журнал изменение состояния учетной записи
        /// </summary>
        /// <param name="user">Состояние учетки после изменений</param>
        /// <param name="action">Редактирование или создание</param>
        /// <param name="details">Подробности а так же изменение пароля учетной записи</param>
        public static void logUserChange(CourierUser user, string action, string details)
        {
            // The flag is checked on every call, so while it is false nothing at all is written,
            // including password change details passed in details.
            if (!IsAdminAccessLogged) return;
            // The record carries the account state after the change, not the difference; the role,
            // DB role and groups are read from the user at the moment of logging.
            string log = $"[ADMIN_USER][{action}]UserId: {user.Id}{LOG_SEPARATOR}AbnId: {user.abnId}{LOG_SEPARATOR}Login: {user.login}" + 
                LOG_SEPARATOR + "FIO: " + user.name + LOG_SEPARATOR + "Position: " + user.position + LOG_SEPARATOR + "Email: " + user.email + LOG_SEPARATOR + "Phone: " + user.phone +
                $"{LOG_SEPARATOR}Role: {user.getUserRole().Name}{LOG_SEPARATOR}DBRole: {user.getUserDBRole()}{LOG_SEPARATOR}IsDeleted: {user.isDeleted}" +
                LOG_SEPARATOR + "Groups: " + TextUtils.getCommaSeparatedList(user.getUserGroups().Select(p => p.Name).ToList()) + LOG_SEPARATOR + details;
            RennefenLogger.info(log);
        }

        /// <summary>
        /// Записать в журнал изменение состояния учетной записи
        /// </summary>
        /// <param name="login">Логин пользователя</param>
        /// <param name="action">Редактирование или создание</param>
        /// <param name="details">Подробности а так же изменение пароля учетной записи</param>
        public static void logUserAuthChange(string login, string action, string details)
        {
            if (!IsAdminAccessLogged) return;
            // Only the login is logged here; what changed is expected in details.
            string log = $"[ADMIN_USER_AUTH][{action}]Login: {login}" + LOG_SEPARATOR + details;
            RennefenLogger.info(log);
        }

        /// <summary>
        /// Записать в журнал изменение состояния роли
        /// </summary>
        /// <param name="role">Роль</param>
        /// <param name="action">Редактирование или создание</param>
        /// <param name="details">Подробности</param>
        public static void logRoleRightsChange(CourierUserRole role, string action, string details)
        {
            if (!IsAdminAccessLogged) return;
            // Granted actions are listed inside square brackets so an empty list still shows as
            // "[]".
            string log = $"[ADMIN_ROLE][{action}]RoleId: {role.Id}" + LOG_SEPARATOR + "Name: " + role.Name + LOG_SEPARATOR + 
                $"Actions: [" + TextUtils.getCommaSeparatedList(role.grantedActions, false) + "]" + LOG_SEPARATOR + details;
            RennefenLogger.info(log);
        }

        /// <summary>
        /// Записать в журнал изменение состояния группы доступа
        /// </summary>
        /// <param name="group">Группа доступа</param>
        /// <param name="action">Редактирование или создание</param>
        /// <param name="details">Подробности</param>
        public static void logAccessGroupChange(CourierUserGroup group, string action, string details)
        {
            if (!IsAdminAccessLogged) return;
            // Allowed document types are bracketed in the same way as role actions, so an empty
            // list shows as "[]".
            string log = $"[ADMIN_GROUP][{action}]GroupId: {group.Id}" + LOG_SEPARATOR + "Name: " + group.Name + LOG_SEPARATOR + "AbnType: " + group.AbnType + LOG_SEPARATOR +
                $"DocTypes: [" + TextUtils.getCommaSeparatedList(group.AllowedGroupDocTypes, false) + "]" + LOG_SEPARATOR + details;
            RennefenLogger.info(log);
        }
    }
}
