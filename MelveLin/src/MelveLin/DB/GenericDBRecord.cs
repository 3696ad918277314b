using System.Collections.Generic;
using System.Data.Common;

using MelveLin.util;
using Courier.NET.DB;

namespace MelveLin.DB
{
    /// <summary>
    /// Обертка стандартной записи из БД для доступа без полного определения полей
    /// </summary>
    public class GenericDBRecord : AGenericDBRecord
    {
        public override void read(DbDataReader reader)
        {
            // Each read gets a new dictionary, so one record's fields do not leak into the next.
            dbFields = new Dictionary<string, object>();
            recordToHashMap(reader, dbFields);
        }
    }
}
