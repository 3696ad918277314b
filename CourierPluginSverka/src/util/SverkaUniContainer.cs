/*
 * UniFormatContainer that sets its format version to the sverka 1.0 string when constructed.
 */
using MelveLin.transport;

namespace CourierPluginSverka.util
{
	public class SverkaUniContainer : UniFormatContainer
	{
        public const string FORMAT_VERSION_SVERKA_1_0 = "СВЕРКА:1.0";

        public SverkaUniContainer() : base()
		{
            formatVersion = FORMAT_VERSION_SVERKA_1_0;
		}
	}
}
