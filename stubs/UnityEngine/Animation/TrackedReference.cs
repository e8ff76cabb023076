// Stand-in for UnityEngine.TrackedReference: the base of AnimationState; a reference the engine dropped equals null.
namespace UnityEngine
{
	public class TrackedReference
	{
		internal bool mb_released;

		protected TrackedReference()
		{
		}

		public static bool operator ==(TrackedReference _x, TrackedReference _y)
		{
			bool xNull = ReferenceEquals(_x, null) || _x.mb_released;
			bool yNull = ReferenceEquals(_y, null) || _y.mb_released;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(_x, _y);
		}

		public static bool operator !=(TrackedReference _x, TrackedReference _y)
		{
			return !(_x == _y);
		}

		public override bool Equals(object _other)
		{
			return this == (_other as TrackedReference);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public static implicit operator bool(TrackedReference _exists)
		{
			return _exists != null;
		}
	}
}
