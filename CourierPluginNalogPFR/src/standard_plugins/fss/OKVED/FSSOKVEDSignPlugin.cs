/*
 * Registers a signing plugin for one document type, marks it with the ФСС type and ОКВЭД_Заяв
 * code, and replaces signature checking with a notice.
 */
using System.Windows.Forms;
using Courier.NET.GUI;
using MelveLin.GUI;


namespace CourierPluginNalogPFR.standard_plugins.fss.OKVED
{
  [Courier.NET.engine.CourierDocPlugin]
  public class FSSOKVEDSignPlugin : Courier.NET.engine.DefaultSignDocPlugin
  {
    protected override void init()
    {
      base.init();

      docType = "ФСС";
      code = "ОКВЭД_Заяв";

    }

    /// <summary>
    /// Performs no signature check; it only shows a GUI message that the action does not apply to
    /// this format.
    /// </summary>
    public override void checkAndShowDocSignatures()
    {
      ((GenericArmGUI)CourierGUI.Instance).showMessage("В силу особенностей формата (криптографические операции осуществляются на лету) это действие для данного типа документов неприменимо!");

    }
  }
}
