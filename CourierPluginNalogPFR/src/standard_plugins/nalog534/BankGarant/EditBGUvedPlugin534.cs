using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Courier.NET.GUI;
using Courier.NET.DB;
using Courier.NET.engine;

using MelveLin;
using MelveLin.mns;
using MelveLin.engine;
using MelveLin.util;
using MelveLin.GUI;

using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.BankGarant
{
    /// <summary>
    /// Editor for "FVBG534"; only the type is set, base init is not called.
    /// </summary>
    [CourierDocPlugin]
    public class EditBGUvedPlugin534 : EditFNSDocPlugin
    {
        protected override void init()
        {
            this.docType = "FVBG534";
        }

        // это НЕ плагин по умочанию, так что вернем пустой список
        public override List<string> getPluginAliasTypes()
        {
            return new List<string>();
        }

        // просто показ файла в архиваторе, без переименования
        public override void view()
        {
            // Reads the stored body by document Id and file name; on a read error the user sees a
            // message and nothing opens.
            ICourierFilestore fileStore = CourierEngine.Instance.getFileStore();
            byte[] docBody = null;
            try
            {
                docBody = fileStore.readFile(document.Id, document.filename, true);
            }
            catch (Exception ex)
            {
                GenericArmGUI.getInstance().showErrorMessage("Ошибка открытия файла", ex);
                return;
            }

            // Opens the XML in the viewer under its stored name.
            MNSFileViewerUtil.viewXMLMNSFile(document.filename, docBody, true, "");
        }

        /// <summary>
        /// просто заглушка для этого кошмара....
        /// </summary>
        protected override void addWarrantIfNeeded(string TaxCode2, string TaxCode1)
        {
            // в этом варианте доверенность не нужна, заворачивать ничего не надо
        }    
    }
}
