using System;

namespace CourierPluginNalogPFR.standard_plugins.nalog534.Documents {
	/// <summary>
	/// Общие сведения документов 5.34 (продолжение): налогоплательщик, отправитель, подписант,
	/// код налогового органа и дата документа
	/// </summary>
	public partial class Document534Base {
		public AbonentInfo payerInfo = new AbonentInfo();
		public AbonentInfo senderInfo = new AbonentInfo();
		public AbonentInfo signerInfo = new AbonentInfo();
		public string TaxCode;
	}
}
