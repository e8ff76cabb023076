// Stand-in for Wwise's AkAmbient (an AkEvent component playing an ambient sound): HandleEvent posts its eventID on its
// own object through the AkSoundEngine stand-in.
using UnityEngine;

public class AkAmbient : MonoBehaviour
{
	public int eventID;

	public void HandleEvent(GameObject in_gameObject)
	{
		AkSoundEngine.PostEvent((uint)eventID, gameObject);
	}
}
