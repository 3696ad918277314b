/*
 * Plain dialog form whose constructor only builds its designer layout.
 */
using System.Windows.Forms;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    public partial class XmlFilterSF504Form : Form
    {
        public XmlFilterSF504Form()
        {
            InitializeComponent();
        }
    }
}
