using MelveLin.engine;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using System;
using System.Windows.Forms;

namespace CourierPluginSverka.actions
{
    /// <summary>
    /// Действие, создающие на узле учетные записи для обмена документми  N
    /// </summary>
    [Plugin]
    public class CreateSverkaAccountAction : IActionPlugin
    {
        public bool execute(GenericArmEngine engine, string parameter)
        {
            return execute((CourierEngine)engine, parameter);
        }

    /// <summary>
        /// Создает учетную запись для обмена документами
        /// </summary>
        /// <param name="parameter">null - для учетной записи абонента-отправителя выбранного документа, CURRENT -для учетной записи
        /// текущего абонента, <id абонента> - для абонента id</id></param>
        public bool execute(CourierEngine engine, string parameter)
        {
            int parId;
            CourierAbonent refAbn = null, authorAbn = null;
            
            // The placeholder fields are overwritten from refAbn below; only type,
            // subjectIdentifier prefix and the ext properties set here survive.
            CourierAbonent account = new CourierAbonent
            {
                code = "",
                Name = "",
                email = "",
                subjectIdentifier = "SV",
                type = "СверкаКлиент",
                local = true,
                extendedInfo = ""
            };

            string realOrgKpp = ""; //"подставная" учетная запись для представительств с текущей учетной записью


            // A null parameter stands for the id of the sender of the document chosen in the list.
            // With a non-numeric parameter neither branch runs, refAbn stays null and the
            // dereference at the code assignment throws.
            if (String.IsNullOrEmpty(parameter))
                parameter = ((CourierDocument)engine.getGUI().getSelectedDocument()).senderAbnId.ToString();
            if (parameter == "CURRENT")
            {
                refAbn = authorAbn = engine.LocalOrganization;
            }
            else if (!String.IsNullOrEmpty(parameter) && Int32.TryParse(parameter, out parId))
            {
                //Учетная запись для организации, идентификатор которой указан как параметр
                refAbn = CourierAbonent.get<CourierAbonent>("ABN_ID=@param1", parId);
                if (refAbn == null)
                    throw new Exception("Абонент с ID " + parId + " не найден в базе");

                // Only a representative-type abonent other than the local organisation gets the
                // substitute account, keyed to the local organisation's code.
                if (refAbn.Id != engine.LocalOrganization.Id && refAbn.type == "ПредстЛицо")
                {
                    //для представительств создаем "подставную" учетную запись, чтобы получать сертификаты представительства
                    account.setExtInfoProperty("ИННУП", engine.LocalOrganization.code, true);
                    account.setExtInfoProperty("РежимУП", "true", true); //по умолчанию "подставная" учет. запись используется при подписи
                    realOrgKpp = engine.LocalOrganization.code;
                }
                authorAbn = engine.LocalOrganization;
            }

            account.code = account.CardId = refAbn.code;
            account.Name = refAbn.Name;
            account.setExtInfoProperty("КПП", refAbn.getExtProperty("КПП"), true);
            // A 10-character code is padded with nine zeros, e.g. code 1234567890 gives
            // SV1234567890000000000; other lengths are used as is.
            account.subjectIdentifier = "SV" + account.code + (account.code.Length == 10 ? "000000000" : "");
            // The suffix keeps a substitute account's identifier distinct from a normal account
            // for the same code.
            if (!String.IsNullOrEmpty(realOrgKpp))
                account.subjectIdentifier += "-" + realOrgKpp;

            string password = MelveLin.util.TextUtils.generatePassword(8);
            account.setExtInfoProperty("Пароль", password, true);

            //соответствующий указанной организации сертификат(ы) будут предоставлять права подписи по умолчанию
            account.insert();

            // Users are moved only when authorAbn was set, that is for CURRENT or a numeric id.
            if (authorAbn != null)
            {

                var users = CourierUser.getAll<CourierUser>("USER_ABN_ID=@param1 AND USER_DELETED=0", "USER_ID", authorAbn.Id);
                foreach (var user in users)
                {
                    user.abnId = account.Id;
                    // Certificates are read before user.insert so the query still uses the user's
                    // existing id; only unexpired ones are taken.
                    var certs = CourierCert.getAll<CourierCert>("CERT_USER_ID=@param1 AND CERT_END_DATE>getDate()", "CERT_ID", user.Id);
                    user.insert();
                    foreach (var cert in certs)
                    {
                        // Certificates with neither of the two low sign-right bits are skipped;
                        // the rest get only bit 1 under the saved user.
                        if ((cert.SignRights & 3) == 0)
                            continue;
                        cert.UserId = user.Id;
                        cert.SignRights = 1;
                        cert.insert();
                    }
                }

            }

            // The outcome of the edit form decides the return value; the account is already
            // inserted even if editing is cancelled.
            ICourierAbnBaseForm editForm = CourierEngine.Instance.PluginsManager.getAbonentEditFormPlugin(account) ?? new Courier.NET.EditAbonentForm { AbnType = account.type };
            editForm.init(CourierEngine.Instance);
            return editForm.edit(account);

        }
    }
}
