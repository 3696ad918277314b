/*
 * Marks as archived every document older than the given number of days once the user confirms,
 * then reports the count and refreshes the document list.
 */
using System;
using System.Windows.Forms;

using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.engine;

using CourierPluginNalogPFR;
using MelveLin.engine;
using Courier.NET.standard_actions;

namespace CourierPluginNalogPFR.standard_actions
{
    [Plugin]
    public class AutoArchiveAction : IActionPlugin
    {

        public bool execute(GenericArmEngine engine, string parameter)
        {
            return this.execute(engine as CourierEngine, parameter);
        }

        public bool execute(CourierEngine engine, string parameter)
        {
            // The parameter must be a whole number of days; empty or non-numeric text makes
            // int.Parse throw.
            int days = int.Parse(parameter.Trim());

            if (!(engine.getGUI() as GenericArmGUI).showWarningDlg("Пометить как архивные все документы старше " + days + " дней?\r\nДокумент, помеченный как архивный, не будет виден в основных папках и отчетах!"))
                return false;

            // For parameter "30" the condition is DOC_CREATE_DATE<(current date-30). The true
            // literal and the current-date expression come from the database adapter, and cnt is
            // the number of rows changed.
            int cnt = DBHelper.execute("UPDATE DOCS SET DOC_ARCHIVED=" + engine.dbAdapter.SQLTRUE + " WHERE DOC_CREATE_DATE<(" + engine.dbAdapter.SQLDATE + "-" + days + ")");

            GenericArmGUI.getInstance().showMessage("Перенесено в архив " + TextUtils.verboseDocNum(cnt));
            GenericArmGUI.getInstance().refreshDocList();

            return true;
        }
    
    }
}
