using System;
using System.CodeDom.Compiler;

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
public enum ТипПодписанта
{
	руководитель,
	представительПФР,
	предствительАбонента,
	провайдер
}
