using Courier.NET.DB;
using Courier.NET.engine;

namespace Courier.NET.VisualComponents
{
	/// <summary>
	/// Карточка абонента, которую подключаемый модуль открывает для своего типа абонентов
	/// </summary>
	public interface ICourierAbnBaseForm
	{
		void init(CourierEngine engine);
		bool edit(CourierAbonent abn);
	}
}
