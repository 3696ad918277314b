/*
 * Exchange plugin marked CourierDocPlugin that inherits all behaviour and sets only docType to
 * "NALOG".
 */
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.network;

namespace Courier.NET.standard_plugins.nalog_old
{
  [CourierDocPlugin]
  public class OldNalog23ExchangePlugin : OldNalogExchangePlugin
  {
    protected override void init()
    {
      docType = "NALOG";
    }
  }
}
