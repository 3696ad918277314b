/*
 * Edits and views NALOG documents and the NALOGALCO, NALOG534 and NALOGALCO534 aliases, treating
 * non-XML content as code page 866 text. edit passes that encoding to the inherited editDocument.
 * getContentInWin1251 converts such content to Windows-1251, and view opens the stored main file
 * in the MNS file viewer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using System.Text;
using CourierPluginNalogPFR.standard_plugins.nalog;

namespace Courier.NET.standard_plugins.nalog 
{
    [CourierDocPlugin()]
    public class EditNalog23DocPlugin : EditNalogDocPlugin
    {
		public override bool edit()
        {
            return editDocument(Encoding.GetEncoding(866));
		}
		
        public override byte[] getContentInWin1251(byte[] content)
        {
        	// XML content is returned unchanged. Anything else is decoded as code page 866 and
        	// re-encoded as 1251 bytes.
        	if (XmlUtil.isXml(content)) return content;
            else return Encoding.GetEncoding(1251).GetBytes(Encoding.GetEncoding(866).GetString(content));
        }
        
        public override void view()
        {
            ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
            byte[] mainContent = null;
            try
            {
                mainContent = fileStore.readFile(document.Id, document.filename, false);
                // A null read result and a read exception both end in the same error dialog, and
                // the viewer is not opened.
                if (mainContent == null)                
                    throw new Exception("Не удалось прочесть файл из хранилища (возможно, он отсутствует или поврежден)! Подробности приведены в логе.");
            }
            catch (Exception ex)
            {
                engine.getGUI().showErrorMessage("Ошибка открытия файла", ex);
                return;
            }
            MNSFileViewerUtil.viewMNSFile(document.filename, mainContent);
        }

        protected override void init()
        {
            docType = "NALOG";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>(){"NALOGALCO", "NALOG534", "NALOGALCO534"};
        }
    }
}
