/*
 * Imports information-service request files prepared outside the program. parseFile can run the
 * format check, then fills hr with the ION5 parser. The identifiers, the availability checks, the
 * extra header attributes and the description all come from that parser. The document is created
 * as NALOGION534. Warrants are built with the shared helper and then converted to the current
 * warrant version.
 */
using System;
using System.IO;
using Courier.NET.engine;
using MelveLin.engine;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.mns;
using Courier.NET.DB;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using CourierPluginNalogPFR.standard_plugins.nalog534.ION;
using System.Xml;
using MelveLin.mns.Helpers;


namespace CourierPluginNalogPFR.standard_plugins.nalog
{
public class ImportIONPlugin : ImportNalogXmlPlugin534
{
    protected override XmlDocument generateXmlContent()
    {
        XmlDocument xml = base.generateXmlContent();
        return xml;
    }

    protected override void initDocument(string fname, bool docChecked)
    {
        // The state is CHECKED only when the file passed the check, otherwise DRAFT. The subject
        // box text is also stored, trimmed, as the description.
        document.init("NALOGION534", hr.KND, hr.Version, fname,
            "Файл НО " + cdf.SubjectBox.Text,
            engine.LocalOrganization.Id,
            recipient.Id,
            (docChecked ? "CHECKED" : "DRAFT"));
        document.description = cdf.SubjectBox.Text.Trim();
    }

    protected override void init()
    {
        base.init();
        docType = "ION-REQUEST";
        // A name matches when it has two four-digit codes, then either a 12-digit id or 14 digits
        // plus two characters plus three digits, then eight digits, then 1 to 36 uppercase hex
        // digits, underscores or hyphens. Example:
        // IU_ZAPR_1111_2222_123456789012_12345678_AB-01.xml.
        this.filemask = @"^IU_ZAPR_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-F]{1,36}\.xml$";
        this.isPreviewDocEnabled = true;
    }

    public override string getFileDialogFilter()
    {
        // Only files carrying this organisation's code in the identifier position are offered in
        // the dialog.
        return "XML-файлы запросов на ИОН 5.0x|IU_ZAPR_????_????_" + engine.LocalOrganization.code + "*.xml";
    }

    protected override string getFormTitle()
    {
        return "Импорт файла запроса на ИОН";
    }

    protected override void checkImportAvailability()
    {
        this.checkImportAvailabilityBase();

        var host = this.hr as MNSION5FileParser;
        // When both dates are present, they must fall in the same year and the start must not be
        // after the end. If either date is missing, both checks are skipped.
        if (host.DateFrom != null && host.DateTo != null)
        {
            var from = (DateTime)host.DateFrom;
            var to = (DateTime)host.DateTo;
            if (!(from.Year == to.Year))
                throw new RegularExceptionWithMessage("Год даты начала не совпадает с годом даты конца периода!", "WARN");
            if (from > to)
                throw new RegularExceptionWithMessage("Дата начала больше даты конца периода!", "WARN");
        }

        // Tax code 0000 allows no KPP. A KPP that is only whitespace counts as absent.
        if (host.TaxCode == "0000")
        {
            if (!(host.KPP == null || string.IsNullOrWhiteSpace(host.KPP)))
                throw new RegularExceptionWithMessage("При Коде ИФНС \"0000\", КПП не может присутствовать в тэге НПЮЛ!", "WARN");
        }
    }

    protected override bool parseFile(string filename, byte[] content)
    {
        // In noFLKMode the check is skipped. Otherwise any errors must be accepted by the user, or
        // the import stops.
        if (!noFLKMode)
        {
            runChecker(filename, content);
            if (errors != null && errors.Count > 0)
                if (!askToIgnoreErrors(errors, content)) return false;
        }

        // hr is replaced with a fresh ION5 parser whatever it held before. IdDoc is left empty.
        hr = new MNSION5FileParser("XDesc");
        hr.parse(filename, content);

        IdFile = hr.IdFile;
        IdDoc = "";

        IdPol = hr.TaxCode;
        innNP = hr.INN;
        kppNP = hr.KPP;

        return true;
    }

    /// <summary>
    /// Вставка "лишних" заголовков в cdf-header (файл .dat)
    /// </summary>
    protected override XmlDocument addExtraHeaders(XmlDocument xml)
    {
        var HR = this.hr as MNSION5FileParser;
        string ServiceCode = "";

        var headNode = document.getDocumentXmlNode(xml);

        // The MNSIONFileParser branch is tested first. A parser matching it only contributes
        // ServiceCode; the dates, year and signer are written only by the ION5 branch.
        if (this.hr is MNSIONFileParser)
        {
            ServiceCode = (this.hr as MNSIONFileParser).ServiceCode;
        }
        else if (HR != null)
        {
            ServiceCode = HR.ServiceCode;
            if (HR.DateFrom != null) headNode.setAttrValue("ДатаНач", ((DateTime)HR.DateFrom).ToString("dd.MM.yyyy"));
            if (HR.DateTo != null) headNode.setAttrValue("ДатаКон", ((DateTime)HR.DateTo).ToString("dd.MM.yyyy"));
            headNode.setAttrValue("ГодОтч", HR.PeriodYear);
            headNode.setAttrValue("Подписант", HR.SignerFIO);
        }

        // ВидУсл is always written, even as an empty string when neither branch set a code.
        headNode.setAttrValue("ВидУсл", ServiceCode);

        return xml;
    }

    public override Type getFileParsingFilterType()
    {
        // Only the filter's type is returned. The instance exists solely to obtain it.
        IONParsingFilterPlugin filter = new ION504ParsingFilterPlugin();

        return filter.GetType();
    }

    protected override string generateDescription()
    {
        var HR = this.hr as MNSION5FileParser;

        return GetServiceName(HR);
    }

    private string GetServiceName(MNSION5FileParser hrION)
    {
        // This also sets the inherited code field. Codes 1 to 5 map to fixed names; any other, for
        // example 7, gives "7 (Неизвестный код)".
        code = hrION.ServiceCode.Trim();
        string descr = code + " (Неизвестный код)";

        if (code.Equals("1")) descr = "Запрос по справке о состоянии расчетов";
        else if (code.Equals("2")) descr = "Запрос по выписке операций по расчетам с бюджетом";
        else if (code.Equals("3")) descr = "Запрос по перечню налоговых деклараций";
        else if (code.Equals("4")) descr = "Запрос по акту совместной сверки";
        else if (code.Equals("5")) descr = "Запрос по справке об исполнении обязанности";

        try
        {
            // Both dates give a "с … по …" range, while a single date gives "на …". A year then
            // adds "за 2023г". Any formatting exception is swallowed, keeping the text built so
            // far.
            if (hrION.DateFrom != null && hrION.DateTo != null)
            {
                descr += " с " + ((DateTime)hrION.DateFrom).ToShortDateString()
                    + " по " + ((DateTime)hrION.DateTo).ToShortDateString();
            }
            else
            {
                if (hrION.DateFrom != null)
                    descr += " на " + ((DateTime)hrION.DateFrom).ToShortDateString();
                if (hrION.DateTo != null)
                    descr += " на " + ((DateTime)hrION.DateTo).ToShortDateString();
            }
            if (hrION.PeriodYear != null) descr += " за " + hrION.PeriodYear + "г";
        }
        catch { }

        return descr;
    }

    protected override string getWarrantXsdName()
    {
        return WarrantUtils.ON_DOV_SCHEMA_NAME;
    }

    protected override MemoryFile generateWarrantInternal(CourierAbonent predstLico, string taxcode1, string taxcode2)
    {
        // The helper builds the warrant in the older layout. It is reloaded as XML, converted to
        // the current warrant version, and saved in Windows-1251, named after its ИдФайл
        // attribute.
        var doverFile534 = WarrantUtils.generateWarranInternal(this.document, predstLico, taxcode1, taxcode2, doverFilenamePrefix);

        // convert Dover to new version
        var doverDoc534 = new XmlDocument();
        doverDoc534.Load(new MemoryStream(doverFile534.Content));
        doverDoc534 = DoverConverter.ConvertToNewDover(doverDoc534, ImportNalogXmlPlugin534.getCurrentDoverVersion());

        return new MemoryFile(doverDoc534.DocumentElement.getAttrValue("ИдФайл") + ".xml", doverDoc534.saveIn1251());
    }
}


}
