using System;
using System.CodeDom.Compiler;

[Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
public enum ТипСубъекта
{
	АбонентСЭД,
	ОрганПФР,
	Провайдер,
	НеопределенныйПровайдер
}
