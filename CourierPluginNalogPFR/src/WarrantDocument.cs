using System;
using System.Xml.Serialization;

// 
// Этот исходный код был создан с помощью xsd, версия=4.7.3056.0.
// 


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://addons.example/namespaces/nnp-2020", IsNullable = false)]
public partial class WarrantDocument {
    
    private WarrantDocumentАккредУПр аккредУПрField;
    
    private WarrantDocumentПодписант подписантField;
    
    private WarrantDocumentПредставляемоеЛицо представляемоеЛицоField;
    
    private WarrantDocumentУведоблПредПодписант уведоблПредПодписантField;
    
    private System.DateTime датаВыдField;
    
    private string иИО1Field;
    
    private string иИО2Field;
    
    private string иИО3Field;
    
    private string иИДРФField;
    
    private string иНННPField;
    
    private string иНомДовField;
    
    private string иНаимДолжField;
    
    private string иСрокДействField;
    
    private string идфайлField;
    
    private string кодНОField;
    
    private string кодНОИсходField;
    
    private string кол_ФайловField;
    
    private string наимОрг1Field;
    
    private string наимОрг2Field;
    
    /// <remarks/>
    public WarrantDocumentАккредУПр АккредУПр {
        get {
            return this.аккредУПрField;
        }
        set {
            this.аккредУПрField = value;
        }
    }
    
    /// <remarks/>
    public WarrantDocumentПодписант Подписант {
        get {
            return this.подписантField;
        }
        set {
            this.подписантField = value;
        }
    }
    
    /// <remarks/>
    public WarrantDocumentПредставляемоеЛицо ПредставляемоеЛицо {
        get {
            return this.представляемоеЛицоField;
        }
        set {
            this.представляемоеЛицоField = value;
        }
    }
    
    /// <remarks/>
    public WarrantDocumentУведоблПредПодписант УведоблПредПодписант {
        get {
            return this.уведоблПредПодписантField;
        }
        set {
            this.уведоблПредПодписантField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
    public System.DateTime ДатаВыд {
        get {
            return this.датаВыдField;
        }
        set {
            this.датаВыдField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИИО1 {
        get {
            return this.иИО1Field;
        }
        set {
            this.иИО1Field = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИИО2 {
        get {
            return this.иИО2Field;
        }
        set {
            this.иИО2Field = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИИО3 {
        get {
            return this.иИО3Field;
        }
        set {
            this.иИО3Field = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИИДРФ {
        get {
            return this.иИДРФField;
        }
        set {
            this.иИДРФField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИНННР {
        get {
            return this.иНННPField;
        }
        set {
            this.иНННPField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИНомДов {
        get {
            return this.иНомДовField;
        }
        set {
            this.иНомДовField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИНаимДолж {
        get {
            return this.иНаимДолжField;
        }
        set {
            this.иНаимДолжField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИСрокДейст {
        get {
            return this.иСрокДействField;
        }
        set {
            this.иСрокДействField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИдФайл {
        get {
            return this.идфайлField;
        }
        set {
            this.идфайлField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string КодНО {
        get {
            return this.кодНОField;
        }
        set {
            this.кодНОField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string КодНОИсход {
        get {
            return this.кодНОИсходField;
        }
        set {
            this.кодНОИсходField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string КолФайлов {
        get {
            return this.кол_ФайловField;
        }
        set {
            this.кол_ФайловField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string НаимОрг1 {
        get {
            return this.наимОрг1Field;
        }
        set {
            this.наимОрг1Field = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string НаимОрг2 {
        get {
            return this.наимОрг2Field;
        }
        set {
            this.наимОрг2Field = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentАккредУПр {
    
    private WarrantDocumentАккредУПрФИО фИОField;
    
    private string иННФЛField;
    
    /// <remarks/>
    public WarrantDocumentАккредУПрФИО ФИО {
        get {
            return this.фИОField;
        }
        set {
            this.фИОField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИННФЛ {
        get {
            return this.иННФЛField;
        }
        set {
            this.иННФЛField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentАккредУПрФИО {
    
    private string фамилияField;
    
    private string имяField;
    
    private string отчествоField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Фамилия {
        get {
            return this.фамилияField;
        }
        set {
            this.фамилияField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Имя {
        get {
            return this.имяField;
        }
        set {
            this.имяField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Отчество {
        get {
            return this.отчествоField;
        }
        set {
            this.отчествоField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentПодписант {
    
    private WarrantDocumentПодписантФИО фИОField;
    
    private string иННФЛField;
    
    /// <remarks/>
    public WarrantDocumentПодписантФИО ФИО {
        get {
            return this.фИОField;
        }
        set {
            this.фИОField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИННФЛ {
        get {
            return this.иННФЛField;
        }
        set {
            this.иННФЛField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentПодписантФИО {
    
    private string фамилияField;
    
    private string имяField;
    
    private string отчествоField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Фамилия {
        get {
            return this.фамилияField;
        }
        set {
            this.фамилияField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Имя {
        get {
            return this.имяField;
        }
        set {
            this.имяField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Отчество {
        get {
            return this.отчествоField;
        }
        set {
            this.отчествоField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentПредставляемоеЛицо {
    
    private WarrantDocumentПредставляемоеЛицоФИО фИОField;
    
    private string иННФЛField;
    
    /// <remarks/>
    public WarrantDocumentПредставляемоеЛицоФИО ФИО {
        get {
            return this.фИОField;
        }
        set {
            this.фИОField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИННФЛ {
        get {
            return this.иННФЛField;
        }
        set {
            this.иННФЛField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentПредставляемоеЛицоФИО {
    
    private string фамилияField;
    
    private string имяField;
    
    private string отчествоField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Фамилия {
        get {
            return this.фамилияField;
        }
        set {
            this.фамилияField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Имя {
        get {
            return this.имяField;
        }
        set {
            this.имяField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Отчество {
        get {
            return this.отчествоField;
        }
        set {
            this.отчествоField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3056.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://addons.example/namespaces/nnp-2020")]
public partial class WarrantDocumentУведоблПредПодписант {
    
    private string иИННФЛField;
    
    private string иНомерField;
    
    private string дВидУведомБлагNameField;
    
    private string номерВнутрField;
    
    private System.DateTime датаПредstrField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИИННФЛ {
        get {
            return this.иИННФЛField;
        }
        set {
            this.иИННФЛField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ИНомер {
        get {
            return this.иНомерField;
        }
        set {
            this.иНомерField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string ДВидУведомБлаг_name {
        get {
            return this.дВидУведомБлагNameField;
        }
        set {
            this.дВидУведомБлагNameField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string НомерВнутр {
        get {
            return this.номерВнутрField;
        }
        set {
            this.номерВнутрField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
    public System.DateTime ДатаПредstr {
        get {
            return this.датаПредstrField;
        }
        set {
            this.датаПредstrField = value;
        }
    }
}
