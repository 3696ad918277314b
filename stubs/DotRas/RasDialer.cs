// Stand-in for DotRas.RasDialer and its connection types. No RAS connection is ever active on this
// system, and dialling is refused with a message (callers never reach it: no entry is found first).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DotRas
{
	public enum RasConnectionState
	{
		Disconnected
	}

	public class StateChangedEventArgs : EventArgs
	{
		public RasConnectionState State { get; private set; }
		public int ErrorCode { get; private set; }
		public string ErrorMessage { get; private set; }

		public StateChangedEventArgs(RasConnectionState state, int errorCode, string errorMessage)
		{
			State = state;
			ErrorCode = errorCode;
			ErrorMessage = errorMessage;
		}
	}

	public class RasHandle
	{
	}

	public class RasDialer
	{
		public event EventHandler<StateChangedEventArgs> StateChanged;

		public string EntryName { get; set; }
		public string PhoneBookPath { get; set; }

		/// <summary>
		/// Always raises StateChanged once with Disconnected and then throws, whereas DotRas dials
		/// the entry and returns the connection's handle.
		/// </summary>
		public RasHandle Dial()
		{
			const string message = "Удаленные соединения (RAS) в этой системе недоступны";
			EventHandler<StateChangedEventArgs> handler = StateChanged;
			if (handler != null)
				handler(this, new StateChangedEventArgs(RasConnectionState.Disconnected, 1, message));
			throw new PlatformNotSupportedException(message + ": " + EntryName);
		}

		public ReadOnlyCollection<RasConnection> GetActiveConnections()
		{
			// Always empty here, whereas DotRas returns the connections active on the system.
			return new ReadOnlyCollection<RasConnection>(new List<RasConnection>());
		}
	}

	public class RasConnection
	{
		private RasConnection()
		{
		}

		public string EntryName { get; private set; }
		public RasDevice Device { get; private set; }

		public RasConnectionStatus GetConnectionStatus()
		{
			return new RasConnectionStatus();
		}

		public void HangUp()
		{
		}
	}

	public class RasConnectionStatus
	{
		public RasConnectionState ConnectionState { get { return RasConnectionState.Disconnected; } }
		public string ErrorMessage { get { return ""; } }
		public string PhoneNumber { get { return ""; } }
	}
}
