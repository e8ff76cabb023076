// Stand-in for UnityEngine.Collider: the base of the collider shapes (enabled, isTrigger, attachedRigidbody, bounds);
// its world geometry goes through its transform's position, rotation and lossyScale.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool mb_enabled = true;
		private bool mb_isTrigger;

		public bool enabled { get { return mb_enabled; } set { mb_enabled = value; } }
		public bool isTrigger { get { return mb_isTrigger; } set { mb_isTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// Bounds are computed even when the collider is disabled; Unity gives an empty box for a
		/// disabled collider.
		/// </summary>
		public Bounds bounds { get { return GetShape().GetBounds(); } }

		/// <summary>The collider's geometry in world space.</summary>
		internal virtual PhysicsShape GetShape()
		{
			return PhysicsShape.Sphere(transform.position, 0f);
		}

		internal static float MaxAbs(float _a, float _b)
		{
			return Mathf.Max(Mathf.Abs(_a), Mathf.Abs(_b));
		}
	}
}
