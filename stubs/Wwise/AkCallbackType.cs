// Stand-in for Wwise's AkCallbackType: the callback flags of AkSoundEngine.PostEvent. Only the end of an event is
// reported here.
public enum AkCallbackType
{
	AK_EndOfEvent = 0x0001
}
