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

			IPAddress ipToCheck = hostname.ToLower() == "localhost" ? IPAddress.Loopback : Dns.GetHostAddresses(hostname)[0];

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
				// Only a refused connection yields false; any other socket error propagates.
				if (se.ErrorCode == (int)SocketError.ConnectionRefused)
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
