/*
 * Handles reconciliation agreement documents. The only change to the base behaviour is deletion,
 * which asks for confirmation and passes the accepted invitation to deleteImportantDocument.
 */
using CourierPluginSverka.util;
using Courier.NET.engine;
using Courier.NET.GUI;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.DB;
using CourierPluginSverka.documents;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.Declaration;

namespace CourierPluginSverka.plugins
{
    // все согласия сверки
    public class SverkaAgreementDocPlugin : SverkaDocPlugin
    {
        protected override void init()
        {
            base.init();
            docType = SVERKA_DOC_TYPE;
            code = SVERKA_AGREEMENT_DOC_CODE;
        }

        /// <summary>
        /// The invitation is found only while its extended state is ACCEPTED, and the lambda
        /// ignores its argument and always yields an empty string.
        /// </summary>
        protected override bool performDelete(string parameter)
        {
            return deleteImportantDocument(
                "Удаляйте сформированное согласие только в крайнем случае.\r\n" +
                "Для сохранения логики документооборота, исходному приглашению будет возвращен предыдущий статус, а данный документ будет удален БЕЗВОЗВРАТНО.\r\n" +
                "Продолжить?",
                getAcceptedInvitation,
                p=>"");
        }

        private CourierDocument getAcceptedInvitation()
        {
            return AGenericDBRecord.get<CourierDocument>("DOC_ID=@param1 AND DOC_EXT_STATE=@param2", document.relatedDocId, "ACCEPTED");
        }
    }
}
