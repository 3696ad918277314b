/*
 * An abonent subclass whose constructor sets the inherited type field to its constant ABN_TYPE.
 */
using Courier.NET.DB;

namespace CourierNETLib.DB
{
	/// <summary>
	/// Абонент типа "Удостоверитель" (ABONENTS.ABN_TYPE='Удостоверитель')
	/// </summary>
	public class CourierAbonentUdostoveritel : CourierAbonent
	{
		public const string ABN_TYPE = "Удостоверитель";

		public CourierAbonentUdostoveritel()
		{
			// Runs after the base constructor, so this value replaces any type set there.
			type = ABN_TYPE;
		}
	}
}
