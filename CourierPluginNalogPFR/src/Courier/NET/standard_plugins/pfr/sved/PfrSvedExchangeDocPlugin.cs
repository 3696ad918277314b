/*
 * Exchange plugin for "СведенияПФР" packages. It runs the base init and then overrides docType,
 * and names the description attachment type as the main document type. Incoming documents of type
 * подтверждениеПолучения or протокол are treated as main documents. getSvedNoteFileType chooses
 * the attachment type used for explanatory notes from a setting.
 */
using System;
using MelveLin.network;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.transport;
using System.Security.Cryptography.X509Certificates;

namespace Courier.NET.standard_plugins.pfr.sved
{
  [CourierDocPlugin]
  public class PfrSvedExchangeDocPlugin : PfrExchangeDocPlugin
  {

    public const string DESCRIPTION_FILE_NAME = "описаниеСведений.xml";
    protected const string ATT_NOTE_FILE_TYPE = "сведенияПриложение";
    protected const string ATT_NOTE_FILE_TYPE_JE_COMPAT = "пояснительнаяЗаписка"; //для совместимости с джава СРП
    public const string ATT_DESC_TYPE = "описаниеСведений";

    protected override void init()
    {
      base.init();
      docType = "СведенияПФР";
    }

    public static string getSvedNoteFileType()
    {
      // Debug/PFRJECompatMode defaults to "TRUE" and is compared ignoring case, so only an
      // explicit other value selects сведенияПриложение.
      if(CourierEngine.Instance.getSetting("Debug", "PFRJECompatMode", "TRUE").Equals("TRUE", StringComparison.OrdinalIgnoreCase))
      {
        return ATT_NOTE_FILE_TYPE_JE_COMPAT;
      }
      else
      {
        return ATT_NOTE_FILE_TYPE;
      }
    }

    protected override string getMainDocType()
    {
      return ATT_DESC_TYPE;
    }


    protected override bool isMainIncomingDocument(UniFormDocument uniDoc)
    {
      return uniDoc.DocType == "подтверждениеПолучения" || uniDoc.DocType == "протокол";//а еще квитки..см. transport
    }
  }
}
