using CourierPluginNalogPFR.FSSOkved;

namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED.util
{
    /// <summary>
    /// Ответ сервиса ОВЭД на запрос результата обработки заявления (getResultById)
    /// </summary>
    public class OKVEDProcessResultResponse : FSSOKVEDBase
    {
        public requestHistoryResponse respData { get; private set; }

        /// <summary>
        /// Сообщение сервиса (текст ошибки ответа)
        /// </summary>
        public string Message { get; private set; }

        public OKVEDProcessResultResponse(string soap) : base(soap)
        {
        }

        protected override void parseData()
        {
            respData = OkvedConfirmOpenServiceClient.readHistoryResponse(FSSOKVEDResponse.getPayload(xmlDoc));
            Message = respData.errorMessage ?? "";
        }
    }
}
