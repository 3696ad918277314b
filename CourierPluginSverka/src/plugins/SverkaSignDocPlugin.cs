using Courier.NET.engine;

namespace CourierPluginSverka.plugins
{
    /// <summary>
    /// Подпись документов сверки (приглашений, выписок, согласий и отказов) сертификатом участника с правом
    /// подписи 1, как их допускает SverkaDocPlugin (permittedSignFlags); подписи идут в контейнер с ролью УчастникСверки.
    /// </summary>
    [CourierDocPlugin]
    public class SverkaSignDocPlugin : DefaultSignDocPlugin
    {
        protected override void init()
        {
            docType = SverkaDocPlugin.SVERKA_DOC_TYPE;
            permittedSignFlags = 1;
        }
    }
}
