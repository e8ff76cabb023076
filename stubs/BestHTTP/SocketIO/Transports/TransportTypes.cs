// Stand-in for BestHTTP's BestHTTP.SocketIO.Transports.TransportTypes. SocketManager maps it onto SocketIOClient's TransportProtocol.
namespace BestHTTP.SocketIO.Transports
{
	public enum TransportTypes
	{
		Polling,
		WebSocket
	}
}
