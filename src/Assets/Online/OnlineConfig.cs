using System;

//
// Online settings. serverURL is the Socket.IO endpoint of the session server: the environment variable
// ONLINE_SERVER_URL when it is set, otherwise a server on this machine.
//
public static class OnlineConfig
{
	public const string c_defaultServerURL = "http://127.0.0.1:3000/socket.io/";

	public static string serverURL = ReadServerURL();

	private static string ReadServerURL()
	{
		string url = Environment.GetEnvironmentVariable("ONLINE_SERVER_URL");
		return string.IsNullOrEmpty(url) ? c_defaultServerURL : url;
	}
}
