// Stand-in for BestHTTP's BestHTTP.SocketIO.Events.SocketIOCallback: an event handler registered with Socket.On/Once.
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
