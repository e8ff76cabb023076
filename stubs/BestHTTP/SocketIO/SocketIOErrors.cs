// Stand-in for BestHTTP's BestHTTP.SocketIO.SocketIOErrors: where an "error" event comes from. Internal: the connection
// failed; User: an event handler threw; Custom: the server sent a Socket.IO error packet.
namespace BestHTTP.SocketIO
{
	public enum SocketIOErrors
	{
		Unknown = 0,
		UnknownTransport,
		UnknownSid,
		BadHandshakeMethod,
		BadRequest,
		Internal,
		User,
		Custom
	}
}
