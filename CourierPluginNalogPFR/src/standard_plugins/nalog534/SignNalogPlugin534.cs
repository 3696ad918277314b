/*
 * Signs NALOG534 documents and the alias types listed below. Besides the main document, it signs
 * each attachment stored with type приложение and, if one exists, the attachment stored as
 * доверенность. Before a certificate is used for the document's first signature, the owner's name
 * is compared with the Подписант and УПФИО headers. A warning also appears when neither header is
 * filled and the certificate lacks director rights. Declining any of these warnings rejects the
 * certificate.
 */
using System;
using System.Collections.Generic;
using Courier.NET.engine;
using Courier.NET.DB;
using MelveLin.util;
using System.Windows.Forms;
using MelveLin.GUI.visual;
using MelveLin.engine;
using MelveLin.GUI;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.standard_plugins.nalog;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class SignNalogPlugin534 : DefaultSignDocPlugin
    {
        public static string OID_INN = "OID.1.2.643.3.131.1.1";

        protected override void init()
        {
            docType = "NALOG534";
        }

        protected override void signAdditionalFiles(CourierCert courierCert, X509Certificate2 cert)
        {
            // Подписываем только приложения основного документа.
            List<CourierAttachment> attachments = AGenericDBRecord.getAll<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE in ('приложение')", "", document.Id);
            signAttachments(courierCert, cert, attachments);

            // Подписываем так же доверенность, если она есть.
            CourierAttachment dover = AGenericDBRecord.get<CourierAttachment>("ATT_DOC_ID=@param1 and ATT_DOC_TYPE=@param2", document.Id, "доверенность");
            if (dover != null)
            {
                signFile(courierCert, cert, dover.getFile(), dover.Id);
                RennefenLogger.infoDevMode("Подписали доверенность " + dover.FileName + " " + courierCert.OwnerFIO);
            }
        }

        public override List<string> getPluginAliasTypes()
        {
            // Documents of these types are also signed by this plugin.
            return new List<string>() { "NALOGXML534", "NALOGALCO534", "NALOGION534", "NALOG534ZIV", "NALOG534NDFL" };
        }

        protected override bool isCertSuitable(CourierCert courierCert)
        {
            if (!base.isCertSuitable(courierCert))
                return false;

            // The name checks run only for the first signature (docSignFlags is 0: the document has
            // no signatures yet). Later signatures skip them.
            if (docSignFlags == 0)
            {
                string signer = document.getHeader("Подписант").Trim();
                string upFIO = document.getHeader("УПФИО").Trim();
                // The owner's name has underscores and commas turned into spaces, so "A_B,C"
                // becomes "A B C". Comparisons below ignore case.
                string signerFIO = courierCert.OwnerFIO.Replace('_', ' ').Replace(',', ' ').Trim();
                // The director-rights warning applies only when both the representative and signer
                // headers are empty.
                if (String.IsNullOrEmpty(upFIO))
                {
                    if (String.IsNullOrEmpty(signer) && (courierCert.SignRights & (int)DBEnums.epSignRightEnum.DirectorRight) == 0)
                    {
                        if (!this.engine.getGUI().showWarningDlg("Формализованную отчетность (в отсутствие явно указанного Подписанта) по приказу №534 обязан подписывать Руководитель организации, текущий сертификат [" + courierCert.OwnerFIO + "] не имеет такого полномочия.\r\nДокумент с большой вероятностью будет отвергнут ЭОД в случае отсутствия доверенности.\r\nЕсли Вы добавите нужную подпись позднее, то АРМ автоматически изменит их порядок на правильный.\r\nПодписать выбранной ЭП?"))
                            return false;
                    }
                }

                if (!String.IsNullOrEmpty(signer) && !signer.Equals(signerFIO, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!this.engine.getGUI().showWarningDlg("По приказу №534, значение тэга Подписант [" + signer + "] в файле НБО/ИОН обязано совпадать с Вашим ФИО [" + signerFIO + "] владельца сертификата первой подписи под документом. Документ с расхождением в этих полях с большой вероятностью будет отвергнут сервером НО.\r\nЕсли Вы добавите нужную подпись позднее, то АРМ автоматически изменит их порядок на правильный.\r\nПодписать выбранной ЭП?"))
                        return false;
                }

                // A filled representative name must also match the certificate owner. Both this
                // check and the signer check can prompt for the same certificate.
                if (!String.IsNullOrEmpty(upFIO))
                {
                    if (!upFIO.Equals(signerFIO, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!engine.getGUI().showWarningDlg("По приказу №534, при отправке НБО/ИОН/ТС по доверенности ФИО УП [" + upFIO + "] в доверенности обязано совпадать с Вашим ФИО [" + signerFIO + "] владельца сертификата первой подписи под документом. Если Вы добавите нужную подпись позднее, то АРМ автоматически изменит их порядок на правильный.\r\nПодписать выбранной ЭП?"))
                            return false;
                    }
                }
            }

            // Reaching here means every prompt was accepted or none applied.
            return true;
        }
    }
}
