/*
 * Starts a pension application message from the макет-based creation plugin with code
 * "ЗаявлениеНП"; createEditForm builds an EditPfrZayavPensForm directly, without calling the base
 * form factory, and gives it the creation title.
 */
using System.Windows.Forms;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using MelveLin.GUI;
using Courier.NET.DB;
using System.Runtime.CompilerServices;
using System.Resources;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.pfr.msg
{
    public class CreatePfrMsgZayavPensPlugin : CreatePfrMsgMaketPlugin
    {

        protected override void init()
        {
            base.init();
            code = "ЗаявлениеНП";
        }

        protected override EditPfrMsgForm createEditForm()
        {
            EditPfrZayavPensForm frm = new EditPfrZayavPensForm();
            frm.Text = "Создание заявления о назначении пенсии";
            return frm;
        }

    }
}
