/*
 * Reference plugin that adds a ФИАС toolbar button for picking an OKTMO code from the FIAS form
 * and saving it into the reference list.
 */
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;
using Courier.NET.Interface;
using CourierNETLib;
using CourierPluginNalogPFR.FSSELN;
using System;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins
{
    [Plugin]
    public class OKTMOReferencePlugin : ReferencePluginBase {
        public OKTMOReferencePlugin() {
            CustomButtons.Add(new ReferenceToolbarButton() { Title = "ФИАС", iconName = "browser.png", ButtonAction = onFIASBtnPressed });
        }       
        
        private void onFIASBtnPressed() {
           
           
            using (FIASOnlineForm frm = new FIASOnlineForm()) {
                CourierRefEntry newOKTMO = frm.getOKTMO();
                // A cancelled pick or an empty key returns without saving. Otherwise the entry is
                // stored under category OKTMO, added to the list and selected, and the reference
                // form is closed with OK.
                if (newOKTMO == null || String.IsNullOrEmpty(newOKTMO.Key)) return;
                newOKTMO.category = "OKTMO";
                newOKTMO.insertOrUpdate();
                ListViewItem lvi = form.addEntryItem(newOKTMO);
                lvi.Selected = true;
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
           
        }        
    }

 
}
