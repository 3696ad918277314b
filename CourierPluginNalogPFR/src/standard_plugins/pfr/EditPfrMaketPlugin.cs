/*
 * Edits and views pension-case layout documents. For the "макет" code, view renders a print form
 * through XSLT into a temporary HTML file and shows it in a modal browser window. Other codes use
 * the base view.
 */
using Courier.NET;
using Courier.NET.GUI;
using Courier.NET.standard_plugins.pfr;
using Courier.NET.DB;


using MelveLin;
using Courier.NET.engine;
using MelveLin.engine;
using System.Xml;
using MelveLin.GUI;
using MelveLin.util;
using Courier.NET.VisualComponents;

namespace CourierPluginNalogPFR.standard_plugins.pfr
{
    [CourierDocPlugin]
    public class EditPfrMaketPlugin : PfrMsgEditPlugin
    {
         protected override void init()
        {
             base.init();
             this.code = "макет";
        }

         /// <summary>
         /// Editing uses the same layout form as creation, so both read the same fields.
         /// </summary>
         protected override EditPfrMsgForm createEditForm()
         {
             EditPfrMsgMaketForm form = new EditPfrMsgMaketForm();
             form.Text = "Редактирование макета пенсионных дел";
             return form;
         }

         public override void view()
         {
             if (this.document.Code == "макет")
             {
                using (ViewDocForm viewer = new ViewDocForm())
                {
                    viewer.Text = "Макет пенсионных дел";
                    XmlDocument preview = getPreviewDocXMLContent();
                    // The transform writes view.htm into the temp folder that the browser is
                    // pointed at next. If it fails, a message is shown and the using block still
                    // disposes the viewer.
                    if (!XsltDocTransformer.transformDocument(preview.InnerXml, this.document, false))
                    {
                        System.Windows.Forms.MessageBox.Show("Не удалось отобразить печатную форму  (см. лог)!");
                        return;
                    }
                    else
                    {
                        GenericArmGUI.navigate(viewer.WebBrowser, "file://" + GenericArmEngine.TempPath + "/view.htm");
                        viewer.ShowDialog();
                    }
                }
             }
             else base.view();
         }

    }
}
