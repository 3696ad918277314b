/*
 * Imports alcohol declaration text files. Each file is checked by the MNS parser and read with the
 * old alcohol header class, which supplies the identifiers and the receiving agency. The sender
 * INN/KPP is cut from the filename, which is kept unchanged as the internal name and may be
 * edited.
 */
using Courier.NET.standard_plugins.nalog;
using MelveLin.engine;
using System.Windows.Forms;
using MelveLin.mns;
using Courier.NET.DB;
using System.Threading;
using MelveLin.util;
using MelveLin.GUI;
using Courier.NET.GUI;
using Courier.NET.engine;
using Courier.NET.standard_plugins.plaintext;


namespace CourierPluginNalogPFR.standard_plugins.nalog
{
[CourierDocPlugin]
public class ImportNalogAlcoDocPlugin : ImportNalog23DocPlugin
{
    protected override void init()
    {
        base.init();
        base.docType = "NALOGALCO";
        isEditingGeneratedFileNameAllowed = true;
        // The name is A, one digit from 1 to 7, 23 digits, a dot and three digits. Example: A3
        // followed by 23 digits, then .001.
        this.filemask = @"^A[1-7]{1}\d{23}\.\d{3}$";
    }

    protected override bool parseFile(string filename, byte[] content)
    {
        // check source file by mns.check
        GenericArmGUI.showProgressForm("Чтение и проверка файла");
        var mnsP = engine.getMNSFileParser();
        mnsP.checkMNSFile(content);
        // The check result is polled every 50 ms while UI messages are pumped.
        while (!mnsP.CheckCompleted)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        errors = mnsP.Errors;
        GenericArmGUI.hideProgressForm();
        //check errors
        if (errors != null && errors.Count > 0)
            if (!askToIgnoreErrors(errors, content)) return false;
        // The header is read only when there were no errors or the user chose to ignore them.
        header = new MNSAlcoSimpleDocumentOld(content);

        IdFile = header.IdFile;
        IdDoc = header.IdDoc;
        IdPol = header.TargetAgencyTaxcode;
        innNP = header.INN;
        kppNP = header.KPP;

        return true;
    }

    protected override void parseFileName()
    {
        /*"^A[1-7]{1}\d{23}\.\d{3}$"
         * Символы 1-2: код вида документа 
         * Символы 3-12: код предприятия;
         * Символы 13-14: код производства;
         * Символы 15-17: номер разрешения на производство алкогольной продукции;
         * Символы 18-21: учетный номер;
         * Символы 22-23: период;
         * Символы 25-27: номер имени ЭД.
        */
        senderINNKPP = internalName.Substring(2, 19);
        // senderINNKPP above takes 19 characters from index 2, that is characters 3 to 21 of the
        // name. Both tax codes are set to IdPol, which parseFile fills from the file header.
        TaxCode1 = IdPol;
        TaxCode2 = IdPol;
    }

    protected override string generateInternalFileName(string filename)
    {
        // The internal name equals the selected filename, so parseFileName slices the original
        // name.
        return filename;
    }
}
}
