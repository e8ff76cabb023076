// Stand-in for BestHTTP's BestHTTP.SocketIO.Packet: the Socket.IO packet an event came in (its name and JSON payload;
// empty payload for the events the connection itself raises).
namespace BestHTTP.SocketIO
{
	public sealed class Packet
	{
		public string EventName { get; private set; }
		public string Payload { get; private set; }

		internal Packet(string _eventName, string _payload)
		{
			EventName = _eventName;
			Payload = _payload;
		}
	}
}
