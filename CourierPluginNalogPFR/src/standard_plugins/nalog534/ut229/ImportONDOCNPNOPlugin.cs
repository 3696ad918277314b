/*
 * Imports ON_DOCNPNO inventory files. It sets the document code and the file-name mask, builds the
 * file dialog filter from the local organization code, gives the parsing filter type, and creates
 * ONDOCNPNOParser as the header reader. The 5.02 subclass replaces that reader.
 */
using System;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.util;
using MelveLin.engine;
using MelveLin.mns;
using Courier.NET.Utils;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.ut229
{
   public class ImportONDOCNPNOPlugin : ImportUT229OpisDocPlugin
    {

       protected override void init()
       {
           base.init();
           code = "1184002";
           // The mask has the same layout as the other imports here, starting with ON_DOCNPNO_.
           filemask = @"^ON_DOCNPNO_\d{4}_\d{4}_(\d{12}|\d{14}[0-9A-Z]{2}\d{3})_\d{8}_[0-9_\-A-Za-z]{1,36}\.xml$";
       } // init

       #region метаинфо о плагине

       public override string getFileDialogFilter()
       {
           return "XML-файлы описи (новый формат)|ON_DOCNPNO_*_" + engine.LocalOrganization.code + "*.xml";
       } // getFileDialogFilter

       // Возвращает тип плагина обработки файла
       public override Type getFileParsingFilterType()
       {
           // An instance is built only to return its type.
           var fpf = new standard_plugins.nalog534.ut229.ONDOCNPNOParsingFilterPlugin();
           return fpf.GetType();
       } // getFileParsingFilterType

       #endregion

       protected override void createXMLHeaderReader(string filename)
       {
           hr = new ONDOCNPNOParser("XDesc");
       } // createXMLHeaderReader
    } // ImportONDOCNPNOPlugin
}
