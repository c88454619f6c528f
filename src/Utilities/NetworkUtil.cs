namespace Fenrario.Trinity.Common.Utilities
{
	using System.Net;
	using System.Net.Sockets;

	/// <summary>
	/// Network util methods that would make more sense to "extend" on an IPAddress object, but those methods are not available in the .net-framework
	/// </summary>
	public static class NetworkUtil
	{
		/// <summary/>
		public static bool TestSocketConnection(string hostname, int port, ProtocolType protocol = ProtocolType.Tcp)
		{
			bool returnVal = false;

			IPAddress ipToCheck = hostname.ToLower() == "localhost" ? new IPAddress(new byte[] { 127, 0, 0, 1 }) : Dns.GetHostAddresses(hostname)[0];

			try
			{
				using (Socket checkServerSocket = new Socket(ipToCheck.AddressFamily, SocketType.Stream, protocol))
				{
					checkServerSocket.Connect(ipToCheck, port);

					if (checkServerSocket.Connected)
					{
						checkServerSocket.Close();
						returnVal = true;
					}
				}
			}
			catch (SocketException se)
			{
				// Only error code 10061 yields false; any other socket error propagates.
				if (se.ErrorCode == 10061)
				{
					returnVal = false;
				}
				else
				{
					throw;
				}
			}
			return returnVal;
		}
	}
}
