namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Дополнительная проверка значения поля формы: false и текст ошибки, если значение неверно
	/// </summary>
	public delegate bool CheckFieldEventHandler(object sender, out string errorMessage);
}
