// Stand-in for BestHTTP's BestHTTP.SocketIO.SocketOptions (BestHTTP's defaults). SocketManager hands them to the
// SocketIOClient package: Timeout bounds each connection attempt; after a failed attempt or a lost connection, with
// Reconnection on, it tries again up to ReconnectionAttempts times, waiting at most ReconnectionDelayMax.
using System;
using BestHTTP.SocketIO.Transports;

namespace BestHTTP.SocketIO
{
	public sealed class SocketOptions
	{
		public TransportTypes ConnectWith { get; set; }
		public bool Reconnection { get; set; }
		public int ReconnectionAttempts { get; set; }
		public TimeSpan ReconnectionDelayMax { get; set; }
		public TimeSpan Timeout { get; set; }
		public bool AutoConnect { get; set; }

		public SocketOptions()
		{
			ConnectWith = TransportTypes.Polling;
			Reconnection = true;
			ReconnectionAttempts = int.MaxValue;
			ReconnectionDelayMax = TimeSpan.FromMilliseconds(5000);
			Timeout = TimeSpan.FromMilliseconds(20000);
			AutoConnect = true;
		}
	}
}
