// Part of the Wwise stand-in (not a Wwise type): the hidden object whose Update ends, each frame, the events that
// AkSoundEngine.PostEvent posted in an earlier frame.
using UnityEngine;

internal class AkEventPump : MonoBehaviour
{
	void Update()
	{
		AkSoundEngine.EndEvents();
	}
}
