using Courier.NET.engine;

namespace Courier.NET.DB
{
	/// <summary>
	/// Связь записей БД с движком: адаптер БД текущего соединения CourierEngine
	/// </summary>
	public abstract partial class AGenericDBRecord
	{
		static partial void engineAdapter(ref ICourierDBAdapter a)
		{
			if (CourierEngine.Instance != null) a = CourierEngine.Instance.dbAdapter;
		}
	}
}
