using System.Xml.Serialization;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents.ION4 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="Файл")]
	public class ION4Document {
		
		private ФайлИдПодп идПодпField;
		
		private ФайлДокумент документField;
		
		private string идФайлField;
		
		private ФайлТипИнф типИнфField;
		
		private ФайлВерсФорм версФормField;
		
		private string версПрогField;
		
		private string колДокField;
		
        public ФайлИдПодп ИдПодп
        {
            get
            {
                return this.идПодпField;
            }
            set
            {
                this.идПодпField = value;
            }
        }
		
        public ФайлДокумент Документ
        {
            get
            {
                return this.документField;
            }
            set
            {
                this.документField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ИдФайл
        {
            get
            {
                return this.идФайлField;
            }
            set
            {
                this.идФайлField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлТипИнф ТипИнф
        {
            get
            {
                return this.типИнфField;
            }
            set
            {
                this.типИнфField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлВерсФорм ВерсФорм
        {
            get
            {
                return this.версФормField;
            }
            set
            {
                this.версФормField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ВерсПрог
        {
            get
            {
                return this.версПрогField;
            }
            set
            {
                this.версПрогField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string КолДок
        {
            get
            {
                return this.колДокField;
            }
            set
            {
                this.колДокField = value;
            }
        }
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class ФайлИдПодп {
		
		private ФИОТип фИООтвField;
		
		private string должОтвField;
		
		private string телField;
		
		private string emailField;
		
        public ФИОТип ФИООтв
        {
            get
            {
                return this.фИООтвField;
            }
            set
            {
                this.фИООтвField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ДолжОтв
        {
            get
            {
                return this.должОтвField;
            }
            set
            {
                this.должОтвField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Тел
        {
            get
            {
                return this.телField;
            }
            set
            {
                this.телField = value;
            }
        }
		
        [System.Xml.Serialization.XmlAttributeAttribute("E-mail")]
        public string Email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }
	}
}
