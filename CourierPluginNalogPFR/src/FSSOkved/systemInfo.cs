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
    public partial class systemInfo : object, INotifyPropertyChanged {
        
        private string specVersionField;
        
        private string softwareField;
        
        private string softwareVersionField;
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string specVersion {
            get {
                return this.specVersionField;
            }
            set {
                this.specVersionField = value;
                this.RaisePropertyChanged("specVersion");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string software {
            get {
                return this.softwareField;
            }
            set {
                this.softwareField = value;
                this.RaisePropertyChanged("software");
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=2)]
        public string softwareVersion {
            get {
                return this.softwareVersionField;
            }
            set {
                this.softwareVersionField = value;
                this.RaisePropertyChanged("softwareVersion");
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
