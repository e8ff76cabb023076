// Stand-in for UnityEngine.Physics (skeleton; filled by the physics part).
namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>Called by the frame loop once per fixed step, after FixedUpdate.</summary>
		public static void Simulate(float _step) { }
	}
}
