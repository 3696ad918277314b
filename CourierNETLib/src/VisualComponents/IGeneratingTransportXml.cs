namespace CourierNETLib.VisualComponents
{
	/// <summary>
	/// Форма документа, которая сама формирует транспортный XML (содержимое файла документа)
	/// </summary>
	public interface IGeneratingTransportXml
	{
		byte[] generateTransportXml();
	}
}
