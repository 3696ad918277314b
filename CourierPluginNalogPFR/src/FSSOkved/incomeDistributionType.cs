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
    public partial class incomeDistributionType : object, INotifyPropertyChanged {
        
        private string codeOKVED2Field;
        
        private double incomeVEDField;
        
        private double targetedIncomeField;
        
        private string emplCountField;
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string codeOKVED2 {
            get {
                return this.codeOKVED2Field;
            }
            set {
                this.codeOKVED2Field = value;
                this.RaisePropertyChanged("codeOKVED2");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public double incomeVED {
            get {
                return this.incomeVEDField;
            }
            set {
                this.incomeVEDField = value;
                this.RaisePropertyChanged("incomeVED");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=2)]
        public double targetedIncome {
            get {
                return this.targetedIncomeField;
            }
            set {
                this.targetedIncomeField = value;
                this.RaisePropertyChanged("targetedIncome");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, DataType="nonNegativeInteger", Order=3)]
        public string emplCount {
            get {
                return this.emplCountField;
            }
            set {
                this.emplCountField = value;
                this.RaisePropertyChanged("emplCount");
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
