/*
 * Builds and serializes an ION4Document information-service request from the controls of a form
 * inherited from CreateInfoRequestForm. OnShown fills the response-format, request-type and
 * parameter lists, and generateXml later reads the selections back out of those lists. generateXml
 * fills, in order, the file header, the responsible signer, the taxpayer (from the form), the
 * sender (from the engine's local organization) and one of four request bodies picked by request
 * type. It then returns the object serialized by XmlUtil.serializeToXmlString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelveLin.engine;
using MelveLin.util;
using Courier.NET;
using Courier.NET.DB;
using Courier.NET.engine;
using CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION4;

namespace CourierPluginNalogPFR
{
    public class CreateInfoRequest4Form : CreateInfoRequestForm
    {
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// DocType is set before the loading check, so it is available even while plugins are
		/// loading and the controls are not yet built.
		/// </summary>
		public CreateInfoRequest4Form() {
			DocType = "ION-REQUEST4";

			// While plugins are loading, InitializeComponent is skipped and the form has no layout
			// set up.
			if (GenericPluginsManager.pluginsLoadingInProgress)
				return;

			InitializeComponent();
		}

        public CreateInfoRequest4Form(string ver) : this() {
            this.DocVersion = ver;
            // The designer title ends in a space, so the version reads after it.
            this.Text = this.Text + this.DocVersion;
        }

        /// <summary>
        /// Any DocVersion other than "4.02" or "4.03" leaves ВерсФорм at its default value.
        /// </summary>
        public override string generateXml() {
            ION4Document irm = new ION4Document();
            irm.ИдФайл = FileUtils.GetFileNameWithoutExt(Document.filename);
            irm.ВерсПрог = GenericArmEngine.ProductFullName;

            if (this.DocVersion == "4.02") {
                irm.ВерсФорм = standard_plugins.nalog534.Documents.ION4.ФайлВерсФорм.Item402;
            } else if (this.DocVersion == "4.03") {
                irm.ВерсФорм = standard_plugins.nalog534.Documents.ION4.ФайлВерсФорм.Item403;
            }
            irm.КолДок = "1";
            irm.ТипИнф = ФайлТипИнф.ЗАПРОСИНФУСЛ;

            irm.ИдПодп = new ФайлИдПодп();
            irm.ИдПодп.Email = this.email.Text;
            irm.ИдПодп.ДолжОтв = this.position.Text;
            irm.ИдПодп.Тел = this.phone.Text;
            irm.ИдПодп.ФИООтв = new ФИОТип();
            irm.ИдПодп.ФИООтв.Имя = this.firstName.Text;
            irm.ИдПодп.ФИООтв.Фамилия = this.lastName.Text;
            // An empty middle name leaves Отчество unset instead of assigning an empty string.
            if(this.middleName.Text!="") irm.ИдПодп.ФИООтв.Отчество = this.middleName.Text;

            irm.Документ = new ФайлДокумент();
            irm.Документ.ИдДок = new Guid(this.Document.GUID).ToString();
            irm.Документ.ИФНС = taxAgency.getValue();

            irm.Документ.СвНал = new СвНал();
            // A 10-character INN selects the legal-entity variant. Any other length, including a
            // 12-character or empty INN, falls through to the individual variant. The same rule
            // decides the sender branch below.
            if (this.INNEdit.Text.Length == 10)
            {
                СвНалНПЮЛ legalOrg = new СвНалНПЮЛ();
                legalOrg.НаимОрг = this.NameEdit.Text;
                legalOrg.ИННЮЛ = this.INNEdit.Text;
                legalOrg.КПП = this.KPPEdit.Text;
                legalOrg.АдрНП = new АдрРФТип();
                legalOrg.АдрНП = getAddress();
                irm.Документ.СвНал.Item = legalOrg;

            }
            else
            {
                СвНалНПИП natlp = new СвНалНПИП();
                natlp.ИННФЛ = this.INNEdit.Text;
                natlp.ФИОФЛ = new ФИОТип();
                natlp.ФИОФЛ.Имя = this.FLFirstNameEdit.Text;
                natlp.ФИОФЛ.Фамилия = this.FLLastNameEdit.Text;
                // Unlike the signer block above, this block sets Отчество through nullIfEmpty.
                natlp.ФИОФЛ.Отчество = TextUtils.nullIfEmpty(this.FLMiddleNameEdit.Text);
                natlp.АдрНП = getAddress();
                irm.Документ.СвНал.Item = natlp;
            }

            irm.Документ.СвОтпр = new ФайлДокументСвОтпр();
            // The sender comes from the local organization's code, not from the form. A legal
            // entity takes its КПП from an extended property. An individual takes its name parts
            // from the ExtInfo properties.
            if (Engine.LocalOrganization.code.Length == 10)
            {
                ФайлДокументСвОтпрОтпрЮЛ legalOrg = new ФайлДокументСвОтпрОтпрЮЛ();
                legalOrg.ИННЮЛ = Engine.LocalOrganization.code;
                legalOrg.КПП = Engine.LocalOrganization.getExtProperty("КПП");
                legalOrg.НаимОрг = Engine.LocalOrganization.Name;
                irm.Документ.СвОтпр.Item = legalOrg;
            }
            else
            {
                ФайлДокументСвОтпрОтпрФЛ natlp = new ФайлДокументСвОтпрОтпрФЛ();
                natlp.ИННФЛ = Engine.LocalOrganization.code;
                natlp.ФИОФЛ = new ФИОТип();
                natlp.ФИОФЛ.Имя = Engine.LocalOrganization.getExtProperty("ExtInfo/FirstName1");
                natlp.ФИОФЛ.Фамилия = Engine.LocalOrganization.getExtProperty("ExtInfo/LastName1");
                natlp.ФИОФЛ.Отчество = Engine.LocalOrganization.getExtProperty("ExtInfo/MiddleName1");
                // An empty middle name becomes null so that Отчество is left unset.
                if (natlp.ФИОФЛ.Отчество == "") natlp.ФИОФЛ.Отчество = null;
                irm.Документ.СвОтпр.Item = natlp;
            }

            // The value is one of the strings "1" to "4" that OnShown stores. int.Parse throws if
            // it is not numeric.
            int currentRequestId = int.Parse(((requestType.SelectedItem as CreateInfoRequestForm.ListItem).value));

            irm.Документ.СвЗапр = new ФайлДокументСвЗапр();
            // Values 3, 2 and 1 each have their own branch. Every other value, including 4, builds
            // the reconciliation body in the final else.
            if (currentRequestId == 3)
            {
                ФайлДокументСвЗапрПеречНалДекл item1 = new ФайлДокументСвЗапрПеречНалДекл();
                // The dd.MM.yyyy format gives a zero-padded two-digit day and month and a
                // four-digit year, joined by dots.
                item1.ДатаНач = startDate.Value.ToString("dd.MM.yyyy");
                item1.ДатаКон = endDate.Value.ToString("dd.MM.yyyy");
                // requestParam3 supplies the report selection condition for request 3 and
                // requestParam2 the grouping condition for request 2; an item value "1".."3" names
                // the enum member Item1..Item3 (the members' numbers start at 0).
                item1.УслВыбОтч = (ФайлДокументСвЗапрПеречНалДеклУслВыбОтч)Enum.Parse(typeof(ФайлДокументСвЗапрПеречНалДеклУслВыбОтч), "Item" + ((requestParam3.SelectedItem as CreateInfoRequestForm.ListItem).value));
                // The selected format text ("RTF", "XML", "EXCEL" or "XLS") must match a member
                // name of the enum exactly. Otherwise Enum.Parse throws ArgumentException.
                item1.ФормОтв = (ФайлДокументСвЗапрПеречНалДеклФормОтв)Enum.Parse(typeof(ФайлДокументСвЗапрПеречНалДеклФормОтв), responseType.SelectedItem.ToString());
                irm.Документ.СвЗапр.Item = item1;
            }
            else if (currentRequestId == 2)
            {
                ФайлДокументСвЗапрВыпОперРас item2 = new ФайлДокументСвЗапрВыпОперРас();
                item2.Год = year.getValue();
                item2.УслФорВып = (ФайлДокументСвЗапрВыпОперРасУслФорВып)Enum.Parse(typeof(ФайлДокументСвЗапрВыпОперРасУслФорВып), "Item" + ((requestParam2.SelectedItem as CreateInfoRequestForm.ListItem).value));
                item2.ФормОтв = (ФайлДокументСвЗапрВыпОперРасФормОтв)Enum.Parse(typeof(ФайлДокументСвЗапрВыпОперРасФормОтв), responseType.SelectedItem.ToString());
                var list = new List<СвНалог>();
                // Each grid row becomes one СвНалог entry, with КБК taken from column 0 and ОКАТО
                // from column 2. Every row needs non-null values in both cells. An empty grid
                // yields an empty array.
                foreach (DataGridViewRow row in grid.Rows) {
                    var taxInfo = new СвНалог();
                    taxInfo.КБК = row.Cells[0].Value.ToString();
                    taxInfo.ОКАТО = row.Cells[2].Value.ToString();
                    list.Add(taxInfo);
                }
                item2.СвНалог = list.ToArray();
                irm.Документ.СвЗапр.Item = item2;
            }
            else if (currentRequestId == 1)
            {
                ФайлДокументСвЗапрСпрРасБюд item3 = new ФайлДокументСвЗапрСпрРасБюд();
                // This request type uses only startDate, as the single НаДату.
                item3.НаДату = startDate.Value.ToString("dd.MM.yyyy");
                item3.ФормОтв = (ФайлДокументСвЗапрСпрРасБюдФормОтв)Enum.Parse(typeof(ФайлДокументСвЗапрСпрРасБюдФормОтв), responseType.SelectedItem.ToString());
                irm.Документ.СвЗапр.Item = item3;
            }
            else
            {
                // This body combines a year with startDate as НаДату, and it collects grid rows
                // the same way as request 2.
                ФайлДокументСвЗапрАктСвер item4 = new ФайлДокументСвЗапрАктСвер();
                item4.Год = year.getValue();
                item4.НаДату = startDate.Value.ToString("dd.MM.yyyy");
                item4.ФормОтв = (ФайлДокументСвЗапрАктСверФормОтв)Enum.Parse(typeof(ФайлДокументСвЗапрАктСверФормОтв), responseType.SelectedItem.ToString());
                var list = new List<ФайлДокументСвЗапрАктСверСвНалог>();
                foreach (DataGridViewRow row in grid.Rows) {
                    var taxInfo = new ФайлДокументСвЗапрАктСверСвНалог();
                    taxInfo.КБК = row.Cells[0].Value.ToString();
                    taxInfo.ОКАТО = row.Cells[2].Value.ToString();
                    list.Add(taxInfo);
                }
                item4.СвНалог = list.ToArray();
                irm.Документ.СвЗапр.Item = item4;
            }

            // The returned string is the output of the whole method. Nothing on the form is
            // changed.
            return XmlUtil.serializeToXmlString(irm);
        }

        /// <summary>
        /// Every part except КодРегион passes through nullIfEmpty, so blank fields stay unset. The
        /// region code is copied as typed, even when empty. The same address is used for both
        /// taxpayer variants.
        /// </summary>
        private АдрРФТип getAddress() {
            АдрРФТип adr = new АдрРФТип();
            adr.Город = TextUtils.nullIfEmpty(this.city.Text);
            adr.Дом = TextUtils.nullIfEmpty(this.house.Text);
            adr.Индекс = TextUtils.nullIfEmpty(this.index.Text);
            adr.Кварт = TextUtils.nullIfEmpty(this.flat.Text);
            adr.КодРегион = this.region.Text;
            adr.Корпус = TextUtils.nullIfEmpty(this.corps.Text);
            adr.НаселПункт = TextUtils.nullIfEmpty(this.city2.Text);
            adr.Район = TextUtils.nullIfEmpty(this.district.Text);
            adr.Улица = TextUtils.nullIfEmpty(this.street.Text);
            return adr;
        }

        protected override void OnShown(EventArgs e) {
            // In the designer, or before the engine exists, the lists are left empty.
            if (this.DesignMode || CourierEngine.Instance == null)
                return;

            // The format list is cleared and refilled each time. Its third entry is "EXCEL" only
            // for version 4.02 and "XLS" otherwise, matching what generateXml parses.
            responseType.Items.Clear();
            responseType.Items.Add("RTF");
            responseType.Items.Add("XML");
            if (this.DocVersion.Equals("4.02"))
            {
                responseType.Items.Add("EXCEL");
            }
            else {
                responseType.Items.Add("XLS");
            }
            responseType.SelectedIndex = 0;

            // All three parameter lists start hidden.
            requestParam5.Visible = false;
            requestParam3.Visible = false;
            requestParam2.Visible = false;

            // Each entry's value is the number that generateXml parses to choose the request body.
            // The text prefix shows the same number.
            requestType.Items.Add(new CreateInfoRequestForm.ListItem() { text = "1. Предоставление справки о состоянии расчетов с бюджетом", value = "1"});
            requestType.Items.Add(new CreateInfoRequestForm.ListItem() { text = "2. Предоставление выписки операций из карточки \"Расчеты с бюджетом\"", value = "2"});
            requestType.Items.Add(new CreateInfoRequestForm.ListItem() { text = "3. Предоставление перечня бухгалтерской и налоговой отчетности", value = "3"});
            requestType.Items.Add(new CreateInfoRequestForm.ListItem() { text = "4. Предоставление акта сверки расчетов НП по налогам, сборам и взносам", value = "4"});
            requestType.SelectedIndex = 0;

            // Values "1" and "2" are turned into enum member names by the "Item" prefix in
            // generateXml.
            requestParam2.Items.Insert(0, new CreateInfoRequestForm.ListItem() { text = "Группировать по видам платежа", value = "1" });
            requestParam2.Items.Insert(1, new CreateInfoRequestForm.ListItem() { text = "Не группировать по видам платежа", value = "2" });
            requestParam2.SelectedIndex = 0;

            // Index 0, value "1", is preselected, and generateXml maps it to Item1.
            requestParam3.Items.Insert(0, new CreateInfoRequestForm.ListItem() { text = "Все виды деклараций", value = "1" });
            requestParam3.Items.Insert(1, new CreateInfoRequestForm.ListItem() { text = "Первичные", value = "2" });
            requestParam3.Items.Insert(2, new CreateInfoRequestForm.ListItem() { text = "Корректирующие", value = "3" });
            requestParam3.SelectedIndex = 0;

            CourierAbonent localAbon = CourierEngine.Instance.LocalOrganization;
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when disposing is true. The base class always
			// gets its call.
			if( disposing )
			{
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Suspends layout on the base-class containers while setting this form's size, name and
		/// title, then resumes and lays out each one.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1.SuspendLayout();
            this.FLFio.SuspendLayout();
            this.addressGroup.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CreateInfoRequest4Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(825, 562);
            this.Name = "CreateInfoRequest4Form";
            this.Text = "Запрос на информационное обслуживание ";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.FLFio.ResumeLayout(false);
            this.FLFio.PerformLayout();
            this.addressGroup.ResumeLayout(false);
            this.addressGroup.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
    }
}
