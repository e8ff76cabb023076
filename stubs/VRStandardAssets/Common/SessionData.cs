// Stand-in for the namespace VRStandardAssets.Common of Unity's VR Samples: the game only names it in a `using`
// (SnappingObject), so this placeholder type makes the namespace exist.
namespace VRStandardAssets.Common
{
	public class SessionData
	{
	}
}
