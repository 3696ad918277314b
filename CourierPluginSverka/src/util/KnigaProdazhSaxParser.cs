using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.util
{
/// <summary>
/// Разбор книги продаж (раздел 9 декларации по НДС, файл NO_NDS.9): строки КнПродСтр, покупатель
/// в СвПокуп, стоимость продажи с НДС - СтоимПродСФ. НДС строки - сумма СумНДССФ20, СумНДССФ18 и
/// СумНДССФ10; стоимости без НДС по ставкам - в Sum18 (20 и 18%), Sum10 и Sum0. Своя организация
/// в выписке - продавец, контрагент - покупатель.
/// </summary>
public class KnigaProdazhSaxParser : KnigaSaxParser
{
    public KnigaProdazhSaxParser()
    {
        DigestHeaderTagName = "КнигаПрод";
        KnigaStrTagName = "КнПродСтр";
        SumTagName = "СтоимПродСФ";
        NdsTagName = "СумНДССФ18";
        InnerSvedTagName = "СвПокуп";
    }

    protected override void extractMoreData(XmlReader reader, ref KnigaDigestEntry entry)
    {
        entry.NDS += parseDecimalValueSafe(reader.GetAttribute("СумНДССФ20"));
        entry.NDS += parseDecimalValueSafe(reader.GetAttribute("СумНДССФ10"));
        entry.Sum18 = parseDecimalValueSafe(reader.GetAttribute("СтоимПродСФ18"))
                    + parseDecimalValueSafe(reader.GetAttribute("СтоимПродСФ20"));
        entry.Sum10 = parseDecimalValueSafe(reader.GetAttribute("СтоимПродСФ10"));
        entry.Sum0 = parseDecimalValueSafe(reader.GetAttribute("СтоимПродСФ0"));
    }

    protected override void setBuyerAndVendor(VypiskaXmlDocument doc, AbonentInfo contragent)
    {
        doc.Buyer = contragent;
        doc.Vendor = doc.Sender;
        doc.Role = "Продавец";
    }
}
}
