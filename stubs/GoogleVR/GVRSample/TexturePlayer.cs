// Stand-in for Google VR's sample GVRSample.TexturePlayer, which shows a video texture on its renderer. The game only
// names the type (PauseMenu's field); it draws nothing.
using UnityEngine;

namespace GVRSample
{
	public class TexturePlayer : MonoBehaviour
	{
	}
}
