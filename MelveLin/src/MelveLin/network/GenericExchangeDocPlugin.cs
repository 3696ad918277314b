using System;
using System.Collections.Generic;
using Courier.NET.DB;
using Courier.NET.engine;

namespace MelveLin.network
{
    /// <summary>
    /// Плагин обмена документами через сервер обмена (почта, HTTP-портал): идентификатор обмена
    /// X-Message-ID, по которому входящий ответ связывается с исходным документом
    /// </summary>
    public class GenericExchangeDocPlugin : DefaultExchangeDocPlugin
    {
        protected string xMessageId = "";

        /// <summary>
        /// Идентификатор обмена для отправки: GUID документа, а без него - новый
        /// </summary>
        public override string setXMessageId(string messageId)
        {
            xMessageId = string.IsNullOrEmpty(messageId) ? Guid.NewGuid().ToString() : messageId;
            return xMessageId;
        }

        public override List<string> generateHeaders()
        {
            List<string> res = new List<string>();
            res.Add("X-Message-ID: " + setXMessageId(((CourierDocument)document).GUID));
            return res;
        }
    }
}
