using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Schema;
using System;
using System.ComponentModel;

namespace CourierPluginNalogPFR.FSSOkved
{
    /// <remarks/>
    [GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.fss.ru/services/okvedconfirm")]
    public partial class OKVEDConfirmationRequestType : object, INotifyPropertyChanged {
        
        private systemInfo systemInfoField;
        
        private insurerInfoType insurerInfoField;
        
        private okvedType okvedField;
        
        private incomeDistributionType[] incomeDistributionField;
        
        private noteType noteField;
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public systemInfo systemInfo {
            get {
                return this.systemInfoField;
            }
            set {
                this.systemInfoField = value;
                this.RaisePropertyChanged("systemInfo");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public insurerInfoType insurerInfo {
            get {
                return this.insurerInfoField;
            }
            set {
                this.insurerInfoField = value;
                this.RaisePropertyChanged("insurerInfo");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=2)]
        public okvedType okved {
            get {
                return this.okvedField;
            }
            set {
                this.okvedField = value;
                this.RaisePropertyChanged("okved");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute("incomeDistribution", Form=XmlSchemaForm.Unqualified, Order=3)]
        public incomeDistributionType[] incomeDistribution {
            get {
                return this.incomeDistributionField;
            }
            set {
                this.incomeDistributionField = value;
                this.RaisePropertyChanged("incomeDistribution");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=4)]
        public noteType note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
                this.RaisePropertyChanged("note");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
