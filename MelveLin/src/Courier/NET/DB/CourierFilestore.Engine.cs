using Courier.NET.engine;

namespace Courier.NET.DB
{
	/// <summary>
	/// Хранилище файлов программы - у CourierEngine
	/// </summary>
	public partial class CourierFilestore
	{
		static partial void engineFilestore(ref ICourierFilestore fs)
		{
			if (CourierEngine.Instance != null) fs = CourierEngine.Instance.getFileStore();
		}
	}
}
