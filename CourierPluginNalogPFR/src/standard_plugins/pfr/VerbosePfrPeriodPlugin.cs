/*
 * Shows a document's reporting period as the year alone, or as year-period, read from its ГОДОТЧ
 * and ПЕРИОДОТЧ database fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelveLin.GUI;
using MelveLin.engine;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [ColumnPlugin]
    public class VerbosePfrPeriodPlugin : AbstractColumnPlugin
    {
        public override string formatLine(object val, IGenericArmDocument doc)
        {
            object god = null;
            object per = null;
            doc.dbFields.TryGetValue("ГОДОТЧ", out god);
            doc.dbFields.TryGetValue("ПЕРИОДОТЧ", out per);
            // With year Y and period P the cell reads "Y-P"; a DBNull year blanks the cell, and a
            // DBNull period leaves only Y.
            if (god == DBNull.Value)
                return "";
            if (per == DBNull.Value)
                return (string)god;
            return (string)god + "-" + (string)per;
        }
    }
}
