/*
 * XML filter plugin for the NALOGXML534 type with code 115. Only elements named Документ are
 * offered for filtering. showFilterForm reports whether the user closed the dialog with OK, and
 * isTagNeeded keeps every node.
 */
using Courier.NET.engine;
using System.Xml;
using Courier.NET.DB;
using MelveLin.util;
using Courier.NET;
using MelveLin.mns;


namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
    [CourierDocPlugin]
    public class XmlFilterSF504Plugin : GenericDocPlugin, IXMLFilterPlugin
    {


        #region Класс CourierDocPlugin - реализация методов базового класса

        //-----------------------------------------------------------
        //  void init()
        //-----------------------------------------------------------
        /// <summary>
        ///Инициализация переменных класса:
        ///docType, code
        /// </summary>
        protected override void init()
        {
            // base.init runs first so the type and code below override its values.
            base.init();
            docType = "NALOGXML534";
            code = "115";
        }

        #endregion

        #region Реализация интерфейса IXmlFilterPlugin
        public virtual bool isTagFilterable(XmlNode node)
        {
            return (node.Name == "Документ");
        }
        public bool showFilterForm()
        {
            using (XmlFilterSF504Form f = new XmlFilterSF504Form())
            {
                System.Windows.Forms.DialogResult dr = f.ShowDialog();
                // Any result other than OK, such as Cancel or closing the window, returns false,
                // and the form is disposed when the using block exits.
                if (dr != System.Windows.Forms.DialogResult.OK)
                    return false;
            }
            return true;
        }
        public bool isTagNeeded(XmlNode node)
        {
            return true;
        }
        #endregion
    }
}
