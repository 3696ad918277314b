/*
 * Checks Form 4a documents through CheckFSSDocPlugin's schema path, with the preset schema
 * f4a-form-v1.1.xsd and lifespan key F4AREPORT.
 */
using MelveLin.mns;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;
using Courier.NET.GUI;
using MelveLin.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]    
    public class CheckFSSF4aDocPlugin : CheckFSSDocPlugin
    {
        override protected void init()
        {
            docType = "ФСС";
            code = "Форма4а";
            xsdName = "f4a-form-v1.1.xsd";
            LifeSpanCode = "F4AREPORT";
        }
    }
}
