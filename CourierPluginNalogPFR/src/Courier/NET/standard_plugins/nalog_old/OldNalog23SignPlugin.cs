/*
 * Sign plugin for "NALOG" documents whose required sign rights are the flag mask 3. Documents with
 * a code starting with "07" keep the base completeness check; all others count as fully signed
 * only when both mask bits are set.
 */
using System;
using MelveLin.util;
using Courier.NET.engine;
using Courier.NET.DB;

namespace Courier.NET.standard_plugins.nalog_old
{
  [CourierDocPlugin]
  public class OldNalog23SignPlugin : OldSignPlugin
  {
    public const int DEFAULT_NALOG_SIGN_FLAGS = 3;

    protected override int getRequiredSignRights()
    {
      return DEFAULT_NALOG_SIGN_FLAGS;
    }

    public override bool checkSignaturesSet()
    {
      if (document.Code.StartsWith("07"))
        return base.checkSignaturesSet();

      var requiredFlags = DEFAULT_NALOG_SIGN_FLAGS;
      // Example: flags 1 give 1 & 3 = 1, not 3, so false; flags 7 give 3, so true.
      return (getSignatureFlags() & requiredFlags) == requiredFlags;
    }

    protected override void init()
    {
      docType = "NALOG";
    }
  }
}
