using System.Windows.Forms;
using Courier.NET.engine.model;
using Courier.NET.GUI;
using Courier.NET.GUI.IncomeDoc;
using Courier.NET.GUI.Interfaces;
using Courier.NET.Internal;
using Courier.NET.Logic;
using Courier.NET.Properties;
using Courier.NET.KeyStorage;
using MelveLin.Logic;
using MelveLin.Logic.Connection;
using MelveLin.Logic.Storage;
using MelveLin.GUI;
using MelveLin.GUI.CourierWF;
using Courier.NET.plugins.documents;


namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
  /// <summary>
  /// The attribute registers this class as a document plugin for the host.
  /// </summary>
  [Courier.NET.engine.CourierDocPlugin]
  public class FSSOKVEDSignPlugin : Courier.NET.engine.DefaultSignDocPlugin
  {
    protected override void init()
    {
      // The base setup runs first so that docType and code set below are not overwritten by it.
      base.init();

      docType = "ФСС";
      code = "ОКВЭД_Заяв";

    }

    /// <summary>
    /// Signature checking is refused for this document type because its cryptographic operations
    /// are applied on the fly, so the user is only shown a message and no signatures are examined.
    /// </summary>
    public override void checkAndShowDocSignatures()
    {
      ((GenericArmGUI)CourierGUI.Instance).showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");

    }
  }
}
