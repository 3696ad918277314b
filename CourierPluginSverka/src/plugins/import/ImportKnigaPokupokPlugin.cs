/*
 * Configures the shared book-import base for purchase books. It sets the reconciliation type and
 * the purchase-book code, supplies the parsing filter type, the file-dialog pattern and the SAX
 * parser, and adds three header attributes taken from the parsed digest.
 */
using System;
using System.Windows.Forms;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.GUI;
using Courier.NET.engine;
using Courier.NET.DB;
using System.Xml;
using CourierPluginSverka.util;

namespace CourierPluginSverka.plugins.import
{
    public class ImportKnigaPokupokPlugin : ImportSverkaDocPlugin
    {
        protected override void init()
        {
            base.docType = "Сверка";
            base.code = "КнигаПокупок";
        }

        public override Type getFileParsingFilterType()
        {
            KnigaPokupokParsingFilter ff = new KnigaPokupokParsingFilter();
            return ff.GetType();
        }

        public override string getFileDialogFilter()
        {
            // The pattern accepts only files whose name has two wildcard parts after NO_NDS.8,
            // followed by the local organization code; for example, code 7701 gives
            // NO_NDS.8_*_*_7701*.xml.
            return "Книги Покупок|NO_NDS.8_*_*_" + CourierEngine.Instance.LocalOrganization.code + "*.xml";
        }

        /// <summary>
        /// Factory method to be redefined in descendants to implement different parsers for different kinds of files
        /// </summary>
        /// <returns></returns>
        protected override KnigaSaxParser getParser()
        {
            return new KnigaPokupokSaxParser();
        }

        protected override void addExtraHeaders(XmlNode docnode)
        {
            // В Книге Покупок есть приоритетные суммы
            XmlUtil.setAttrValue(docnode, "СтПродБезНДС0", TextUtils.getValue(digest, "СтПродБезНДС0", ""));
            // Each attribute is filled from the digest entry of the same name, with an empty
            // string passed as the default for a missing entry.
            XmlUtil.setAttrValue(docnode, "СтПродБезНДС10", TextUtils.getValue(digest, "СтПродБезНДС10", ""));
            XmlUtil.setAttrValue(docnode, "СтПродБезНДС18", TextUtils.getValue(digest, "СтПродБезНДС18", ""));
        }

        protected override string generateDescription()
        {
            return "КНИГА ПОКУПОК";
        }
    }
}
