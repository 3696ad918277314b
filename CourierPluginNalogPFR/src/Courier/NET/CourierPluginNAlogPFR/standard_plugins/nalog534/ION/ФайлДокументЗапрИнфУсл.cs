namespace Courier.NET.CourierPluginNAlogPFR.standard_plugins.nalog534.ION {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ФайлДокументЗапрИнфУсл {
        
        private object itemField;
        
        private string иФНСField;
        
        private ФайлДокументЗапрИнфУслКодЗапр кодЗапрField;
        
        private ФайлДокументЗапрИнфУслФормОтв формОтвField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("АктСвер", typeof(ФайлДокументЗапрИнфУслАктСвер))]
        [System.Xml.Serialization.XmlElementAttribute("ВыпОперРас", typeof(ФайлДокументЗапрИнфУслВыпОперРас))]
        [System.Xml.Serialization.XmlElementAttribute("ПеречНалДекл", typeof(ФайлДокументЗапрИнфУслПеречНалДекл))]
        [System.Xml.Serialization.XmlElementAttribute("СпрРасБюд", typeof(ФайлДокументЗапрИнфУслСпрРасБюд))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ИФНС {
            get {
                return this.иФНСField;
            }
            set {
                this.иФНСField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлДокументЗапрИнфУслКодЗапр КодЗапр {
            get {
                return this.кодЗапрField;
            }
            set {
                this.кодЗапрField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлДокументЗапрИнфУслФормОтв ФормОтв {
            get {
                return this.формОтвField;
            }
            set {
                this.формОтвField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ФайлДокументЗапрИнфУслАктСвер {
        
        private СвНалог[] свНалогField;
        
        private string годField;
        
        private string наДатуField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("СвНалог")]
        public СвНалог[] СвНалог {
            get {
                return this.свНалогField;
            }
            set {
                this.свНалогField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="gYear")]
        public string Год {
            get {
                return this.годField;
            }
            set {
                this.годField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string НаДату {
            get {
                return this.наДатуField;
            }
            set {
                this.наДатуField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ФайлДокументЗапрИнфУслВыпОперРас {
        
        private СвНалог[] свНалогField;
        
        private ФайлДокументЗапрИнфУслВыпОперРасУслФорВып услФорВыпField;
        
        private string годField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("СвНалог")]
        public СвНалог[] СвНалог {
            get {
                return this.свНалогField;
            }
            set {
                this.свНалогField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлДокументЗапрИнфУслВыпОперРасУслФорВып УслФорВып {
            get {
                return this.услФорВыпField;
            }
            set {
                this.услФорВыпField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="gYear")]
        public string Год {
            get {
                return this.годField;
            }
            set {
                this.годField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ФайлДокументЗапрИнфУслПеречНалДекл {
        
        private string датаНачField;
        
        private string датаКонField;
        
        private ФайлДокументЗапрИнфУслПеречНалДеклУслВыбОтч услВыбОтчField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ДатаНач {
            get {
                return this.датаНачField;
            }
            set {
                this.датаНачField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ДатаКон {
            get {
                return this.датаКонField;
            }
            set {
                this.датаКонField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ФайлДокументЗапрИнфУслПеречНалДеклУслВыбОтч УслВыбОтч {
            get {
                return this.услВыбОтчField;
            }
            set {
                this.услВыбОтчField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ФайлДокументЗапрИнфУслСпрРасБюд {
        
        private string наДатуField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string НаДату {
            get {
                return this.наДатуField;
            }
            set {
                this.наДатуField = value;
            }
        }
    }
}
