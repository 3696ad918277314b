using Courier.NET.DB;

namespace CourierNETLib.DB
{
	/// <summary>
	/// Абонент типа "Доверитель" (ABONENTS.ABN_TYPE='Доверитель')
	/// </summary>
	public class CourierAbonentDoveritel : CourierAbonent
	{
		public const string ABN_TYPE = "Доверитель";

		public CourierAbonentDoveritel()
		{
			type = ABN_TYPE;
		}
	}
}
