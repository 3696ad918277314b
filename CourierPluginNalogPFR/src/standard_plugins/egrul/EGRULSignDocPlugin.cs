using System;
using System.Collections.Generic;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;

using CourierPluginNalogPFR.standard_plugins.nalog534;

namespace CourierPluginNalogPFR.standard_plugins.egrul {

    /// <summary>
    /// Плагин подписания для документов услуги ЕГРЮЛ.
    ///
    /// v6.0.0: align with Nalog534: isCertSuitable implemented and checkINN()
    /// </summary>
    [CourierDocPlugin]
    public class EGRULSignDocPlugin : DefaultSignDocPlugin {

        /// <summary>
        /// Documents of type EGRIP are also handled by this plugin, in addition to the EGRUL type
        /// set in init().
        /// </summary>
        public override List<string> getPluginAliasTypes() {
            return new List<string>{ "EGRIP" };
        }

        ///<summary>
        /// если не установлены требуемые подписи, то высветить предупреждение один раз
        ///</summary>
        public override bool checkSignaturesSet() {
            // Any non-zero signature flag counts as set; only zero reports that the required
            // signatures are missing.
            return (getSignatureFlags() != 0);
        }

        /// <summary>
        /// (checkINN from Nalog534 plugin and some mods)
        /// </summary>
        /// <param name="courierCert">сертификат</param>
        /// <returns><see cref="Boolean"/> верно - сертификат является подходящим, иначе - исключение.</returns>
        protected override bool isCertSuitable(CourierCert courierCert) {
            // return true => выбранный сертификат является подходящим для отправки на сервер ФНС
            // проверим, что он удовлетворяет требованиям ФНС
            if (!base.isCertSuitable(courierCert))
                return false;
            // The organisation code is compared verbatim with the certificate value, so it must be
            // stored as a bare 10- or 12-digit taxpayer number.
            string corrInn = engine.LocalOrganization.code;  // код абонента должен обязательно являться ИНН!
            System.Security.Cryptography.X509Certificates.X509Certificate2 certObj = CryptUtils.getCertFromBytes(courierCert.CertFile);
            Dictionary<string, string> certDN = ASN1Parser.parse(certObj.Subject); // разбираем LDAP-строку Subject сертификата
            // A 12-digit value with a leading "00" is cut to its last 10 digits, e.g.
            // "001234567890" becomes "1234567890".
            string certINN = ASN1Parser.getINN(certDN); // ИНН из сертификата (нуль - отсутствие, "" - некорректное заполнение)
            // 12-значный ИНН с ведущими "00" приводим к 10-значному и сравниваем с ИНН выбранного Абонента
            if (certINN != null && certINN.Length == 12 && certINN.StartsWith("00"))
                certINN = certINN.Substring(2);

            // A missing or empty number is rejected like a mismatch. The method throws rather than
            // returning false, so the message with both numbers reaches the user.
            if (string.IsNullOrEmpty(certINN) || corrInn != certINN)
                throw new Exception("Выбранный Вами сертификат подписи не удовлетворяет требованиям (значение "
                + SignNalogPlugin534.OID_INN + " равно [" + certINN + "], а обязано равняться Вашему ИНН [" + corrInn + "]).\r\n"
                + "Откройте Руководство по эксплуатации (кнопка \"Помощь\") и прочитайте описание услуги ЕГРЮЛ/ЕГРИП, или обратитесь в Центр поддержки клиентов!");
            return true;
        }

        protected override void init() {
            docType = "EGRUL";
            // Flags 1, 2 and 4 are permitted, giving a combined mask of 7.
            permittedSignFlags = 0x1 + 0x2 + 0x4;
        }

    }
}
