/*
 * Column formatter that shows two internal attachment names, matched case-insensitively, as fixed
 * display file names; null gives an empty string and other values pass through unchanged.
 */
using Courier.NET.DB;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
	[ColumnPlugin]
    public class VerbosePfrIncomeAttNamePlugin : AbstractColumnPlugin
	{
        public override string formatLine(object val, IGenericArmDocument doc)
		{
			if (val == null)
				return "";

			string s = (string)val;

            // Lowercasing first makes, e.g., "ОписаниеПисьма" and "описаниеписьма" both show as
            // "Письмо.txt".
            if (s.ToLower().Equals("описаниеписьма"))
                return "Письмо.txt";
            else if (s.ToLower().Equals("транспортнаяинформация"))
                return "transrotpismo.xml";
            else
                return s;
		}
	}
}
