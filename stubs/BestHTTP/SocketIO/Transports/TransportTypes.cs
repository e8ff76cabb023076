// Stand-in for BestHTTP's BestHTTP.SocketIO.Transports.TransportTypes. This stand-in always connects over WebSocket.
namespace BestHTTP.SocketIO.Transports
{
	public enum TransportTypes
	{
		Polling,
		WebSocket
	}
}
