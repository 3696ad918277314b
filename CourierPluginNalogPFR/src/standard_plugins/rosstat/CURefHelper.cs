using System.Collections.Generic;
using Courier.NET.DB;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.rosstat
{
    public static class CURefHelper
    {
        /// <summary>
        /// Entries of the forms reference with this information kind code, in reference order.
        /// </summary>
        public static List<CURSItem> getRSItemsByCode(string code)
        {
            return RosstatHelper.getCURSItems().FindAll(p => p.code == code);
        }
    }
}
