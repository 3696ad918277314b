using System.Xml;
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Benefits.BenefitCheck
{
    /// <summary>
    /// Запрос СФР на проверку сведений о пособии (сообщение 100) и ответ на него: общие реквизиты
    /// </summary>
    public static class FSSEDOBenefitApproveRequestDocPlugin
    {
        /// <summary>
        /// Реквизиты застрахованного из сообщения: СНИЛС, ФИО, номер ЭЛН (если есть)
        /// </summary>
        public static void addBenefitInfoHeaders(XmlDocument xmlBody, CourierDocument document, XmlNode docRoot)
        {
            FSSEDOUtil.addXmlDocHeaderFromIncomingTag(document, xmlBody, docRoot, "snils", "*", "", "СНИЛС", null, true, false);
            FSSEDOUtil.addXmlDocHeaderFromIncomingTag(document, xmlBody, docRoot, "lnCode", "*", "", "LN_CODE", null, true, false);
            XmlNodeList fio = xmlBody.GetElementsByTagName("lastName", "*");
            if (fio.Count > 0)
            {
                string name = FSSEDOUtil.getFIO(fio[0].ParentNode);
                if (!string.IsNullOrEmpty(name))
                    document.addXmlDocHeader(docRoot, "ФИО", name, true);
            }
        }
    }
}
