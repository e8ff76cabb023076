// Stand-in for UnityEngine.VR.VRDevice: no headset is attached here, so the model name is empty.
namespace UnityEngine.VR
{
	public static class VRDevice
	{
		public static string model
		{
			get { return string.Empty; }
		}
	}
}
