/*
 * Accepts a parsed document only when its header type is the one DSV-1 application type checked
 * here, then defers to the base check, and supplies that form's dialog title.
 */
using System;

using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PFRDSV1ParsingFilter : PFRParsingFilterPlugin
    {
        public override bool isContentSuitable()
        {
            // Any other header type is rejected outright, without running the inherited checks.
            if (header.docType.Equals("ЗАЯВЛЕНИЕ_О_ДОБРОВОЛЬНОМ_ВСТУПЛЕНИИ_В_ПРАВООТНОШЕНИЯ_В_ЦЕЛЯХ_УПЛАТЫ_ДСВ"))
                return base.isContentSuitable();
            else
                return false;
        }

        public override string getFileDialogTitle()
        {
            return "Выберите файл сведений ДСВ-1:";
        }
    }
}
