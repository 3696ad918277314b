using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
using CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.OKVED
{
    /// <summary>
    /// Create plugin for requests to confirm the main activity code. It fills the form from the
    /// local organization's card.
    /// </summary>
    public class FSSEDOCreateOKVEDReqPlugin : FSSEDOCreateDocPluginBase
    {

        protected override void init()
        {
            base.init();
            code = "ОКВЭД_Заяв";
        }

        protected override void fillEditForm(CourierDocumentBaseForm frm)
        {
            // The form must be an FSSEDOOKVEDConfirmForm. Otherwise confirmForm is null and the
            // first setValue throws.
            FSSEDOOKVEDConfirmForm confirmForm = frm as FSSEDOOKVEDConfirmForm;

            form.init(engine);
      
            CourierAbonent localOrg = engine.LocalOrganization;
            confirmForm.RegNumLabel.setValue(localOrg.code);
            confirmForm.INNLabel.setValue(localOrg.CardId);
            // ИЗМЕНЕНИЕ - есть ограничение текстовых полей формы равное 90 символов, 
            // но кроме ограничения при добавлении атрибутов идет ещё проверка длин значений
            // для каждого атрибута (которые привязаны к полям формы) и соответстветственно идет 
            // возникновение ошибки - обрезание до 90 символов (тоже можно было увеличить 
            // размерность поля, но из-за сложного расположения, было решено сделать урезание)
            confirmForm.KPPLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("КПП"), 90));
            confirmForm.OGRNLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ОГРН"), 90));
            confirmForm.KodPodchLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("КодПодч"), 90));
            confirmForm.FIORukLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ФИОРук"), 90));
            confirmForm.FIOBuhLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ФИОБух"), 90));

            // The addresses are cut to the same 90-character field limit as the values above.
            confirmForm.RegAddrLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("АдресРег"), 90));
            confirmForm.UrAddrLabel.setValue(TextUtils.truncate(localOrg.getExtProperty("ЮрАдрес"), 90));
        }


        protected override string generateFileName(CourierDocument document)
        {

            // A fresh GUID is stored on the document, and the file name carries it.
            document.GUID = TextUtils.getGUIDNoDashes();

            return "OKVED_REQUEST_" + document.GUID + ".xml";

        }

    }
}
