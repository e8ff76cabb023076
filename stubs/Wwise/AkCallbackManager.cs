// Stand-in for Wwise's AkCallbackManager (pre-2017 integration): only its callback type, the one PostEvent takes.
public static class AkCallbackManager
{
	public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}
