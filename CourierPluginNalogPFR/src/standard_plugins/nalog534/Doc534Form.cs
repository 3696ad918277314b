using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Courier.NET.DB;
using Courier.NET.engine;
using Courier.NET.settings;
using Courier.NET.VisualComponents;
using MelveLin.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.nalog534
{
	/// <summary>
	/// Форма документа ФНС 534-го формата, который создает CreateFNSDocPlugin: шапка CourierExtDocForm
	/// (налоговый орган, налогоплательщик, КПП, подписант) и поля содержания, которые пишутся
	/// (ExternalXMLField) в узел ContentTag документа. По OK новый документ получает КНД и версию формы
	/// и имя файла ПРЕФИКС_НОполучатель_НОназначения_ИНН[КПП]_дата_GUID.xml.
	/// КНД и версия задаются после загрузки плагинов: форма регистрируется по одному типу документа,
	/// как его создает действие "CREATE тип".
	/// </summary>
	public class Doc534Form : CourierExtDocForm
	{
		protected FlowLayoutPanel fieldsPanel;
		/// <summary>Префикс имени файла (ON_ZVLRPOK, VO_FVBG, ...)</summary>
		protected string FilePrefix;
		/// <summary>Узел документа с полями содержания</summary>
		protected string ContentTag;

		public Doc534Form()
		{
			if (GenericPluginsManager.pluginsLoadingInProgress) return;
			ClientSize = new Size(ClientSize.Width, 360);
			fieldsPanel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(8) };
			Controls.Add(fieldsPanel);
			fieldsPanel.BringToFront();
		}

		/// <summary>
		/// Поле содержания: tag - узел поля в документе Courier, field - атрибут узла ContentTag
		/// </summary>
		protected CourierLabeledEdit addEdit(string tag, string field, string label, string pattern, bool required)
		{
			CourierLabeledEdit e = new CourierLabeledEdit() { Name = tag, LabelText = label, Size = new Size(400, 40) };
			e.XmlTagName = tag;
			e.ExternalXMLField = field;
			e.IsExternalXMLAttr = true;
			e.Description = label;
			e.CheckPattern = pattern;
			e.Required = required;
			fieldsPanel.Controls.Add(e);
			return e;
		}

		protected CourierDatePicker addDate(string tag, string field, string label)
		{
			fieldsPanel.Controls.Add(new Label() { Text = label + ":", AutoSize = true });
			CourierDatePicker d = new CourierDatePicker() { Name = tag, XmlTagName = tag, ExternalXMLField = field, IsExternalXMLAttr = true, Description = label, Width = 150 };
			fieldsPanel.Controls.Add(d);
			return d;
		}

		protected override void onOKPressed()
		{
			if (Document == null) return;
			if (String.IsNullOrEmpty(Document.Code))
				Document.setDocType(Document.docType, DocCode, DocVersion);
			if (Document.filename == null || !Document.filename.StartsWith(FilePrefix + "_"))
			{
				string taxCode2 = taxAgency.getValue();
				string taxCode1 = CourierEngine.isOneWindowMode() ? Engine.LocalOrganization.getExtProperty("КодНО") : taxCode2;
				CourierAbonent me = Engine.LocalOrganization;
				string np = me.code + (me.code.Length == 10 ? me.getExtProperty("КПП") : "");
				Document.filename = FilePrefix + "_" + taxCode1 + "_" + taxCode2 + "_" + np + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + Guid.NewGuid().ToString().ToUpper() + ".xml";
			}
		}

		/// <summary>
		/// Признак подписанта (ПрПодп) формата; null - 1 (руководитель) или 2 (представитель)
		/// </summary>
		protected virtual string getSignerType(bool representative)
		{
			return null;
		}

		public override FNSFormatXMLGenerator createGenerator()
		{
			return new Generator(this);
		}

		/// <summary>
		/// Файл документа: шапка FNSFormatXMLGenerator, код НО у документа, поля формы - в узле ContentTag
		/// </summary>
		protected class Generator : FNSFormatXMLGenerator
		{
			private readonly Doc534Form form;

			public Generator(Doc534Form form) : base(form, form.Document)
			{
				this.form = form;
			}

			protected override XmlNode generateDocNode(XmlDocument xml)
			{
				XmlNode node = base.generateDocNode(xml);
				XmlUtil.setAttrValue(node, "КодНО", form.taxAgency.getValue());
				return node;
			}

			protected override XmlNode generateSignerNode(CourierExtDocForm f, XmlDocument xml, CourierAbonent senderAbn, CourierRefEntry podpisAbnEntry)
			{
				XmlNode node = base.generateSignerNode(f, xml, senderAbn, podpisAbnEntry);
				string type = form.getSignerType(isUP(f, podpisAbnEntry));
				if (type != null)
					XmlUtil.setAttrValue(node, "ПрПодп", type);
				return node;
			}

			protected override void generateContent(XmlDocument xml, XmlNode docNode)
			{
				VisualComponentUtils.writeXMLForTransport(form.fieldsPanel, XmlUtil.AppendNode(docNode, form.ContentTag, null));
			}
		}
	}
}
