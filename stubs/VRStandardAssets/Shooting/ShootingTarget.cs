// Stand-in for the namespace VRStandardAssets.Shooting of Unity's VR Samples: the game only names it in a `using`
// (YesNoMiniGame, SnappingObject), so this placeholder type makes the namespace exist.
namespace VRStandardAssets.Shooting
{
	public class ShootingTarget
	{
	}
}
