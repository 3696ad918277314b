/*
 * Adds version checks for KND 1120411 documents. For a primary document (correction number empty
 * or zero), the version attribute must be 5.01 before a configurable cutoff date and 5.02 from
 * that date on. For a correction, it finds the organisation's newest UT229 1120411 document that
 * was sent and accepted within the last 90 days with ИдПол equal to the file's tax code. If that
 * document's version differs, the user is asked to confirm, and declining throws.
 */
using System;
using System.Collections.Generic;

using MelveLin.util;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.GUI;

using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.DB;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229.specialKND
{
    public class ExtraChecker1120411
    {
        public static void check(MNSXmlFileHeaderInfo hr)
        {
            RennefenLogger.infoDevMode("Номер корректировки: " + hr.CorrNum);
            if (string.IsNullOrEmpty(hr.CorrNum) || int.Parse(hr.CorrNum) == 0) // первичный док
            {
                DateTime cutoffDate502 = CourierEngine.Instance.getDateSetting("FZ229", "Date_1120411_502", new DateTime(2019, 8, 12));
                // If the cutoff is after today, a 5.02 primary throws. On the cutoff day CompareTo
                // returns 0, so a 5.01 primary throws. Any other version passes both tests.
                if (hr.VersionAttr == "5.02" && cutoffDate502.CompareTo(DateTime.Now.Date) > 0)
                    throw new Exception("Первичные документы КНД 1120411 до " + cutoffDate502.ToString("dd.MM.yyyy") + " отправляются в версии 5.01");

                if (hr.VersionAttr == "5.01" && !(cutoffDate502.CompareTo(DateTime.Now.Date) > 0))
                    throw new Exception("Первичные документы КНД 1120411, начиная с " + cutoffDate502.ToString("dd.MM.yyyy") + " отправляются в версии 5.02");
            }
            else
            {
                CourierEngine eng = CourierEngine.Instance;
                string sql = "SELECT * FROM ${V_OUT_DOCS} WHERE DOC_SENDER_ABN_ID=@param1 AND DT_TYPE='UT229' AND DT_CODE='1120411' AND DOC_STATE='SENT' AND DOC_EXT_STATE='ACCEPTED' AND DOC_CREATE_DATE>(getDate()-90)";
                sql = GenericArmFolders.resolveVariables(sql);
                string hdrs = "ИдПол";
                sql = CourierEngine.Instance.dbAdapter.joinDocHeadersToQuery(sql, hdrs.Split(','));
                // The joined query is wrapped so the ИдПол header column can be filtered by name.
                // Sorting newest first makes docs[0] the latest match.
                sql = "SELECT * FROM (" + sql + ") TT WHERE [ИдПол]=@param2 ORDER BY DOC_CREATE_DATE DESC";
                RennefenLogger.infoDevMode(sql);

                List<CourierDocument> docs = CourierDocument.select<CourierDocument>(sql, CourierEngine.Instance.LocalOrganization.Id, hr.TaxCode);
                if (docs.Count > 0)
                {
                    CourierDocument doc = docs[0];
                    RennefenLogger.infoDevMode($"Нашли документ {doc.filename} от {doc.createDate.Value.ToString("dd.MM.yyyy")}, всего обнаружено за квартал: {docs.Count}");
                    // No matching document means there is nothing to compare, so the correction
                    // passes without a prompt.
                    if (hr.VersionAttr != doc.version)
                    {
                        if (!CourierGUI.getInstance().showWarningDlg("Корректировки по КНД 1120411 рекомендуется отправлять в той же версии, что и первичный документ (" +doc.version + ").\r\nВы уверены, что хотите отправить документ с версией формата " + hr.VersionAttr + "?"))
                            throw new Exception("Несовпадение версий формата первичного и корректирующего документа");
                    }
                }
            }

        }
    }
}
