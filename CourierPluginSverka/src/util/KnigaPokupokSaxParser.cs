using System.Xml;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents;
using CourierPluginSverka.documents;

namespace CourierPluginSverka.util
{
/// <summary>
/// Разбор книги покупок (раздел 8 декларации по НДС, файл NO_NDS.8): строки КнПокСтр, продавец
/// в СвПрод, стоимость покупки - СтоимПокупВ, НДС к вычету - СумНДСВыч. Своя организация в
/// выписке - покупатель, контрагент - продавец.
/// </summary>
public class KnigaPokupokSaxParser : KnigaSaxParser
{
    public KnigaPokupokSaxParser()
    {
        DigestHeaderTagName = "КнигаПокуп";
        KnigaStrTagName = "КнПокСтр";
        SumTagName = "СтоимПокупВ";
        NdsTagName = "СумНДСВыч";
        InnerSvedTagName = "СвПрод";
    }

    protected override void setBuyerAndVendor(VypiskaXmlDocument doc, AbonentInfo contragent)
    {
        doc.Buyer = doc.Sender;
        doc.Vendor = contragent;
        doc.Role = "Покупатель";
    }
}
}
