/*
 * Applies the PfrSignDocPlugin behaviour to DOCTYPE_LETTER_PFR documents and sets
 * permittedSignFlags to 1 in init.
 */
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;

namespace Courier.NET.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class PfrMessageSignDocPlugin : PfrSignDocPlugin
    {
        protected override void init()
        {
            docType = PfrDocPlugin.DOCTYPE_LETTER_PFR;
            permittedSignFlags = 1;
        }
    }
}
