/*
 * Settings dialog for the PFR plugin; the constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace CourierPluginNalogPFR.autoscript
{
    public partial class AutoScriptPFRSettingsForm : AutoScriptAllExchangeSettingsForm
    {                     

        public AutoScriptPFRSettingsForm()
        {
            InitializeComponent();            
        }        
        
        
    }
}
