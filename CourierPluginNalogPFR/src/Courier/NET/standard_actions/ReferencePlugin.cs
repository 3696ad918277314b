/*
 * Opens the reference book for a category. An empty parameter falls back to the engine's default
 * reference category, and if that is empty too, the references page plugin runs instead of the
 * dialog. The form is created before this choice and disposed when execute returns, even on the
 * page branch.
 */
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR;
using MelveLin.engine;

namespace Courier.NET.standard_actions
{
    [Plugin]
    public class ReferencePlugin : IActionPlugin
    {
        CourierEngine engine;

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            this.engine = engine;
            using (var frm = new ReferenceForm())
            {
                frm.Engine = engine;
                if (string.IsNullOrEmpty(parameter))
                {
                    parameter = engine.ReferenceCategories.DefaultRefCategory;
                }
                if (string.IsNullOrEmpty(parameter))
                {
                    var page = new ReferencesPagePlugin();
                    page.execute(engine, parameter);
                }
                else
                {
                    // The category is set before showViewDialog opens the form.
                    frm.CategoryName = parameter;
                    frm.showViewDialog();
                }
                return true;
            }
        }
    }
}
