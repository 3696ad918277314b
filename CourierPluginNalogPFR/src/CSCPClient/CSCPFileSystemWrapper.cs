using MelveLin.network;

namespace CSCPClient
{
	/// <summary>
	/// Каталоги сервера ЦСЦП, открытые через сессию протокола
	/// </summary>
	public class CSCPFileSystemWrapper
	{
		private readonly ICSCPProtocol protocol;

		public CSCPFileSystemWrapper(ICSCPProtocol protocol)
		{
			this.protocol = protocol;
		}
	}
}
