using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.GUI;

namespace CourierPluginNalogPFR.standard_plugins.fss
{
    [CourierDocPlugin]
	//Плагин для просмотра ошибочных документов ФСС
	public class FSSEditErrorDocPlugincs : DefaultEditDocPlugin
	{
		protected override void init()
		{
            docType = "ФСС";
			code = "ошибка";
		}

		protected Encoding getEncoding()
		{
            // Files whose name contains "errorfss" are decoded and re-encoded as Windows-1251, all
            // others as UTF-8. Reading and writing use the same choice, so the text round-trips.
            if (!document.filename.Contains("errorfss"))
			{
				return Encoding.UTF8;
			}
			else
			{
				return Encoding.GetEncoding(1251);
			}
		}

		public override void view()
		{
			using (Courier.NET.ViewDocForm docform = new
			Courier.NET.ViewDocForm())
			{
				// The file is named by document Id so that each document gets its own temp page.
				// The tmp directory is not created here.
				string filename = Application.StartupPath + "/tmp/error" +
				document.Id + ".htm";

				string htmlBody = fixExternalLinks();

				File.WriteAllBytes(filename, getEncoding().GetBytes(htmlBody));

				docform.Text = document.description;
				docform.WebBrowser.Navigate(filename);
                docform.ShowDialog();
			}
		}

		public override void previewDocument()
		{
			//фиксим внешние ссылки на картинки и css
			string tmpdir = Application.StartupPath + Path.DirectorySeparatorChar + "tmp";
			// This does nothing if the directory already exists.
			Directory.CreateDirectory(tmpdir);
			string htmlBody = fixExternalLinks();
			File.WriteAllBytes(tmpdir + "/preview.htm", getEncoding().GetBytes(htmlBody));
		}

		//Меняет относительные ссылки на внешние ресурсы на абсолютные ссылки на портал ФСС
		private String fixExternalLinks()
		{
			String htmlBody = getEncoding().GetString(document.getDocContent());
            // The portal base is picked by the same "errorfss" filename test as the encoding.
            string url = document.filename.Contains("errorfss") ? "http://docs.fss.ru/home" : "http://forma4.fss.ru";
			//прямой путь к файлам, тащим их с портала ФСС: http://forma4.fss.ru/f/xslt/oforma.css 
			//Удобнее, чем искать в каталоге сеансов (там они оказываются в codepage, а не utf-8
            htmlBody = htmlBody.Replace("src=\"/", "src=\"" + url + "/");
            htmlBody = htmlBody.Replace("href=\"/", "href=\"" + url + "/");
			return htmlBody;
		}
	}
}
