using Courier.NET.engine;

namespace Courier.NET.DB
{
	/// <summary>
	/// Текущий пользователь программы - у CourierEngine
	/// </summary>
	public partial class CourierUser
	{
		static partial void engineUser(ref CourierUser u)
		{
			if (CourierEngine.Instance != null) u = CourierEngine.Instance.User;
		}
	}
}
