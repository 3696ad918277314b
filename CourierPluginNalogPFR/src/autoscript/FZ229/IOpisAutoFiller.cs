/*
 * Contract for an object configured through settable properties (source CourierDocument,
 * attachment path, output directory, form, KPP, signer GUID, abonent, log callback) whose work
 * runs through autoFill or createOpis.
 */
using Courier.NET.DB;
using Courier.NET.VisualComponents;
using System;

namespace CourierPluginNalogPFR.autoscript.FZ229
{
    public interface IOpisAutoFiller
    {
        CourierDocument TrebDoc { get; set; }
        string TrebAttFile { get; set; }
        string OpisDir { get; set; }
        CourierExtDocForm DocForm{ get; set; }
        string PayerKPP { get; set; }
        string SignerRefEntryGuid { get; set; }
        CourierAbonent Doveritel { get; set; }
        Action<string, Int32> LogCallback { get; set; }
        void autoFill();
        CourierDocument createOpis();
    }
}
