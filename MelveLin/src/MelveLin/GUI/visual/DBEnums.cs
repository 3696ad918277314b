using System;

namespace MelveLin.GUI.visual
{
	/// <summary>
	/// Перечисления значений полей БД
	/// </summary>
	public static class DBEnums
	{
		/// <summary>
		/// Права подписи сертификата (CERT_SIGN_RIGHTS, битовая маска)
		/// </summary>
		[Flags]
		public enum epSignRightEnum
		{
			NoRight = 0,
			DirectorRight = 1,
			AccountantRight = 2,
			RepresentativeRight = 4,
		}
	}
}
