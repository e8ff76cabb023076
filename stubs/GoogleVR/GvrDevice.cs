// Stand-in for the Daydream headset and controller behind Google VR 1.x: the state the SDK would read from the
// device (buttons, touchpad, orientation, user settings). Not an SDK type: GvrController and GvrSettings keep their
// state here, on a hidden DontDestroyOnLoad object, so that UnityEngine.Engine.Reset(), which destroys every object,
// also puts the device back in its rest state.
using UnityEngine;

internal class GvrDevice : MonoBehaviour
{
	static GvrDevice m_current;

	// controller
	internal Quaternion m_orientation = Quaternion.identity;
	internal Vector3 m_gyro;
	internal bool mb_clickButton;
	internal int m_clickDownFrame = -1;
	internal int m_clickUpFrame = -1;
	internal bool mb_appButton;
	internal int m_appDownFrame = -1;
	internal int m_appUpFrame = -1;
	internal bool mb_touching;
	internal Vector2 m_touchPos;
	internal int m_touchDownFrame = -1;
	internal int m_touchUpFrame = -1;

	// user settings
	internal GvrSettings.UserPrefsHandedness m_handedness = GvrSettings.UserPrefsHandedness.Right;

	// The device if one exists, else null (everything reads as at rest).
	internal static GvrDevice Existing
	{
		get { return m_current != null ? m_current : null; }
	}

	// The device, created at rest if none exists yet (first change after a start or an engine reset).
	internal static GvrDevice Current
	{
		get
		{
			if (m_current == null)
			{
				GameObject go = new GameObject("GvrDevice");
				DontDestroyOnLoad(go);
				m_current = go.AddComponent<GvrDevice>();
			}
			return m_current;
		}
	}

	// A change made now is seen by the game as an edge (XxxDown / XxxUp) during the next frame only,
	// as the SDK polls the device once at the start of each frame.
	internal static int NextFrame
	{
		get { return Time.frameCount + 1; }
	}
}
