using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Declaration
{
    /// <summary>
    /// Просмотр документов сверки с контрагентами (книги покупок и продаж, приглашения, выписки,
    /// результаты): документы формируются программой или импортируются, правка не предусмотрена.
    /// Наследники задают код документа и свой просмотр книги.
    /// </summary>
    [CourierDocPlugin]
    public class SverkaEditDocPlugin : DefaultEditDocPlugin
    {
        protected override void init()
        {
            docType = "Сверка";
            code = "";
        }
    }
}
