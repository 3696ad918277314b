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
    public partial class insurerInfoType : object, INotifyPropertyChanged {
        
        private string regNumFundField;
        
        private string codeTerrOrgField;
        
        private string iNNField;
        
        private string oGRNField;
        
        private string kPPField;
        
        private System.DateTime startDateField;
        
        private bool startDateFieldSpecified;
        
        private System.DateTime registrationDateField;
        
        private string registrationPlaceField;
        
        private bool stateField;
        
        private bool uncommercialField;
        
        private string jurAddressField;
        
        private string ceoNameField;
        
        private string cfoNameField;
        
        private string emplCountField;
        
        private string yearField;
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string regNumFund {
            get {
                return this.regNumFundField;
            }
            set {
                this.regNumFundField = value;
                this.RaisePropertyChanged("regNumFund");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string codeTerrOrg {
            get {
                return this.codeTerrOrgField;
            }
            set {
                this.codeTerrOrgField = value;
                this.RaisePropertyChanged("codeTerrOrg");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=2)]
        public string INN {
            get {
                return this.iNNField;
            }
            set {
                this.iNNField = value;
                this.RaisePropertyChanged("INN");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=3)]
        public string OGRN {
            get {
                return this.oGRNField;
            }
            set {
                this.oGRNField = value;
                this.RaisePropertyChanged("OGRN");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=4)]
        public string KPP {
            get {
                return this.kPPField;
            }
            set {
                this.kPPField = value;
                this.RaisePropertyChanged("KPP");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, DataType="date", Order=5)]
        public System.DateTime startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
                this.RaisePropertyChanged("startDate");
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool startDateSpecified {
            get {
                return this.startDateFieldSpecified;
            }
            set {
                this.startDateFieldSpecified = value;
                this.RaisePropertyChanged("startDateSpecified");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, DataType="date", Order=6)]
        public System.DateTime registrationDate {
            get {
                return this.registrationDateField;
            }
            set {
                this.registrationDateField = value;
                this.RaisePropertyChanged("registrationDate");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=7)]
        public string registrationPlace {
            get {
                return this.registrationPlaceField;
            }
            set {
                this.registrationPlaceField = value;
                this.RaisePropertyChanged("registrationPlace");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=8)]
        public bool state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
                this.RaisePropertyChanged("state");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=9)]
        public bool uncommercial {
            get {
                return this.uncommercialField;
            }
            set {
                this.uncommercialField = value;
                this.RaisePropertyChanged("uncommercial");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=10)]
        public string jurAddress {
            get {
                return this.jurAddressField;
            }
            set {
                this.jurAddressField = value;
                this.RaisePropertyChanged("jurAddress");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=11)]
        public string ceoName {
            get {
                return this.ceoNameField;
            }
            set {
                this.ceoNameField = value;
                this.RaisePropertyChanged("ceoName");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=12)]
        public string cfoName {
            get {
                return this.cfoNameField;
            }
            set {
                this.cfoNameField = value;
                this.RaisePropertyChanged("cfoName");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, DataType="nonNegativeInteger", Order=13)]
        public string emplCount {
            get {
                return this.emplCountField;
            }
            set {
                this.emplCountField = value;
                this.RaisePropertyChanged("emplCount");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=14)]
        public string year {
            get {
                return this.yearField;
            }
            set {
                this.yearField = value;
                this.RaisePropertyChanged("year");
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
