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
    public partial class noteType : object, INotifyPropertyChanged {
        
        private string noteTextField;
        
        /// <remarks/>
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string noteText {
            get {
                return this.noteTextField;
            }
            set {
                this.noteTextField = value;
                this.RaisePropertyChanged("noteText");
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
