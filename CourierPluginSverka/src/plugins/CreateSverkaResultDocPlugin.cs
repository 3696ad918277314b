/*
 * Builds a sverka result document from sverkaResult, inserted with originalDocument as the parent
 * document. Callers set both fields before createDoc.
 */
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.transport;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.plugins
{
    /// <summary>
    /// Создание результата сверки (sverkaResult) по приглашению originalDocument: результат
    /// отправляется контрагенту (Recipient) в цепочке документооборота приглашения.
    /// </summary>
    [CourierDocPlugin]
    public class CreateSverkaResultDocPlugin : CreateSverkaDocPlugin
    {
        /// <summary>
        /// "new" hides the inherited member of the same name; createDoc passes this field
        /// explicitly as the parent.
        /// </summary>
        public new CourierDocument originalDocument;
        public SverkaResultXmlDocument sverkaResult;

        protected override void init()
        {
            base.init();
            code = SverkaDocPlugin.SVERKA_RESULT_DOC_CODE;
        }

        public override int? createDoc(string doctype, string code, string version, CourierDocument docToClone)
        {
            return insertSverkaDoc(doctype, code, version, sverkaResult,
                SverkaReference.getDescription(SverkaConsts.EXCH_SVERKA_CODE, SverkaConsts.TRANS_SVERKA_RESULT_CODE, SverkaConsts.DOCTYPE_SVERKA_RESULT_CODE), originalDocument);
        }
    }
}
