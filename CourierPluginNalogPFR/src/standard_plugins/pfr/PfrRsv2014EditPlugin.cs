using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.standard_plugins.pfr;
using MelveLin.GUI;
using MelveLin.pfr;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    public class PfrRsv2014EditPlugin : PfrSvedEditPlugin
    {
        public override void view()
        {
            List<CourierAttachment> attachList = document.getAttachments();
            List<string> htmlFileNames = new List<string>();
            ICourierFilestore fs = CourierEngine.Instance.getFileStore();
            foreach (CourierAttachment att in attachList)
            {
                string fName = att.FileName.ToLower();

                // && binds tighter than ||, so a name matches either with a pfr/пфр prefix and
                // .xml ending, or by being exactly opissved.xml.
                bool opisSved = (fName.StartsWith("pfr") || fName.StartsWith("пфр")) && fName.EndsWith(".xml")
                    || fName.Equals("opissved.xml", StringComparison.InvariantCultureIgnoreCase)
                 ;
                if (opisSved) {
                    byte[] attContent = att.getFile();

                    string xslName = base.getXslName(att, attContent);
                    // A missing template only skips this attachment, and the loop goes on with the
                    // rest.
                    if (string.IsNullOrWhiteSpace(xslName)) {
                        GenericArmGUI.getInstance().showWarningMessage("Для документа " + att.FileName + " не обнаружен шаблон просмотра и он не может быть визуализирован!", null);
                        continue;
                    } else {
                        // The temporary copy is rewritten in place without the PFR namespace
                        // before the HTML is built from it.
                        string content = att.getFileToTmp();
                        File.WriteAllBytes(content, PFRFileParser.removePFRNamespace(File.ReadAllBytes(content)));
                        byte[] xsl = File.ReadAllBytes(Application.StartupPath + "/forms/" + xslName);
                        string name = GenericArmGUI.getInstance().createHtmlFile(content, null, xsl, false, false, "");

                        // Empty result names are not collected, so a failed conversion adds
                        // nothing to the page.
                        if (!string.IsNullOrWhiteSpace(name)) {
                            htmlFileNames.Add(name);
                        }

                    }
                }
            }

            // With no HTML produced, nothing is opened, and the only feedback is any warnings
            // already shown.
            if (htmlFileNames.Count > 0) {
                // Any output left from an earlier view is deleted first.
                string svedFile = System.IO.Path.Combine(Application.StartupPath, @"tmp\pfr_destin.html");
                if (File.Exists(svedFile))
                    File.Delete(svedFile);

                // The first HTML file goes to the constructor and the rest go to Glue, in
                // attachment order. For outputs a, b and c, that is ParReader(a, target) and then
                // Glue([b, c]).
                ParReader sv = new ParReader(htmlFileNames[0], svedFile);
                htmlFileNames.RemoveAt(0);
                sv.Glue(htmlFileNames.ToArray());


                sv.view("Просмотр документа " + document.filename + " " + document.description);
            }

        }


        /// <summary>
        /// Runs after PfrSvedEditPlugin.init, so the version and code assigned here take effect
        /// after the base setup.
        /// </summary>
        protected override void init() {
            base.init();

            version = "РСВ_2014";
            code = "сведения";


        }


    }
}
