/*
 * Configures the shared book-import base for sales books. It sets the reconciliation type and the
 * sales-book code, supplies the parsing filter type, the file-dialog pattern and the SAX parser,
 * and adds one header attribute from the parsed digest.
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
    public class ImportKnigaProdazhPlugin : ImportSverkaDocPlugin
    {
        protected override void init()
        {
            base.docType = "Сверка";
            base.code = "КнигаПродаж";
        }

        public override Type getFileParsingFilterType()
        {
            KnigaProdazhParsingFilter ff = new KnigaProdazhParsingFilter();
            return ff.GetType();
        }

        public override string getFileDialogFilter()
        {
            // Same pattern shape as for purchase books but with NO_NDS.9; for example, code 7701
            // gives NO_NDS.9_*_*_7701*.xml.
            return "Книги Продаж|NO_NDS.9_*_*_" + CourierEngine.Instance.LocalOrganization.code + "*.xml";
        }

        /// <summary>
        /// Factory method to be redefined in descendants to implement different parsers for different kinds of files
        /// </summary>
        /// <returns></returns>
        protected override KnigaSaxParser getParser()
        {
            return new KnigaProdazhSaxParser();
        }

        /// <summary>
        /// The Сумма attribute is read from the digest under a different key, СумНДСВсКПк, with an
        /// empty string as the default when that key is absent.
        /// </summary>
        protected override void addExtraHeaders(XmlNode docnode)
        {
            // В Книге Продаж есть обобщённая сумма
            XmlUtil.setAttrValue(docnode, "Сумма", TextUtils.getValue(digest, "СумНДСВсКПк", ""));
        }

        protected override string generateDescription()
        {
            return "КНИГА ПРОДАЖ";
        }
    }
}
