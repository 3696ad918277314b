/*
 * Registers the ФССЭДО type under the code ПодпЗастрМО for checking and accepts every document,
 * since both check overloads return true without reading anything.
 */
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.VisualComponents;
namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.Subscription.employeeMO
{
    [CourierDocPlugin]
    public class FSSEDOCheckSubEmplMOPlugin : CheckFSSDocPlugin
    {
        /************************************************************************
        * Функции инициализации 
        * *********************************************************************/

        protected override void init()
        {
            docType = "ФССЭДО";
            code = "ПодпЗастрМО";
        }


        public override bool check()
        {
            return true;
        }

        /// <summary>
        /// The content bytes are never inspected, so null or empty input is also accepted.
        /// </summary>
        public override bool check(byte[] content)
        {
            return true;
        }
    }
}
