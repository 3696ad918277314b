/*
 * Shared constants: the two abonent type names, which become element names, and prefix and
 * namespace pairs for the schemas.
 */
using MelveLin.util;

namespace MelveLin.transport.pfredo
{
    public class PFREDOConsts
    {
        public const string ABN_TYPE_STRAHOVATEL = "Страхователь";
        public const string ABN_TYPE_OPERATOR = "Оператор";

        /// <summary>
        /// UT2_NS is the namespace for every child tag the abonent classes write.
        /// </summary>
        public const string UT2_PREFIX = "УТ2";
        public const string UT2_NS = "http://пф.рф/УТ/2017-08-21";

        public const string AF4_PREFIX = "АФ4";
        public const string AF4_NS = "http://пф.рф/АФ/2017-08-21";

        public const string AF5_PREFIX = "АФ5";
        public const string AF5_NS = "http://пф.рф/АФ/2018-12-07";

        public const string PFR_DEFAULT_NS = "http://пф.рф/ОСП/2019-11-14";
    }
}
