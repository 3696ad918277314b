/*
 * Date column cell that shows its text in red when the date is more than five days before today.
 */
using System;
using System.Drawing;
using MelveLin.engine;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins {
    public class Highlight5DaysColumnPlugin : DateColumnPlugin {
        public override CourierDocListColumn.CourierDocListCell getCellData(object val, IGenericArmDocument doc) {
            string formatedVal = this.formatLine(val, doc);
            CourierDocListColumn.CourierDocListCell cellData = new CourierDocListColumn.CourierDocListCell(formatedVal) {
                dbValue = val,
                sortTag = this.getSortTagValue(val, doc)
            };
            // The sort tag must be a DateTime. The threshold is midnight five days back, so a
            // value five days ago but later than midnight stays uncoloured, while one six days ago
            // turns red.
            if(!string.IsNullOrEmpty(formatedVal) && DateTime.Today.AddDays(-5).CompareTo((DateTime)this.getSortTagValue(val, doc)) > 0) {
                cellData.ForeColor = Color.Red;
            }
            return cellData;
        }
    }
}
