// Stand-in for Google VR 1.x GvrSettings: the user's handedness from the Daydream settings. The host or a test sets
// it (Right until set, and again after UnityEngine.Engine.Reset(), see GvrDevice).
public static class GvrSettings
{
	public enum UserPrefsHandedness
	{
		Right,
		Left
	}

	public static UserPrefsHandedness Handedness
	{
		get { GvrDevice d = GvrDevice.Existing; return d != null ? d.m_handedness : UserPrefsHandedness.Right; }
		set { GvrDevice.Current.m_handedness = value; }
	}
}
