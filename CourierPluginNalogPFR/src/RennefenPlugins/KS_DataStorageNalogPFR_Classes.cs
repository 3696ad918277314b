using System;
using System.Xml.Serialization;

namespace RennefenPlugins
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class ТипОписаниеПриложенийПриложение
    {
        private string идентификаторДокументаField;

        private string имяФайлаField;

        [XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string идентификаторДокумента
        {
            get
            {
                return this.идентификаторДокументаField;
            }
            set
            {
                this.идентификаторДокументаField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string имяФайла
        {
            get
            {
                return this.имяФайлаField;
            }
            set
            {
                this.имяФайлаField = value;
            }
        }
    }
}
