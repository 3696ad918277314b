/*
 * Settings dialog for the Росстат plugin; the constructor only builds the designer layout.
 */
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.autoscript
{
    public partial class AutoScriptRSSettingsForm : AutoScriptAllExchangeSettingsForm
    {

        public AutoScriptRSSettingsForm()
        {
            InitializeComponent();
        }

        
    }
}
