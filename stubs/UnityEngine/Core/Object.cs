// Stand-in for UnityEngine.Object (skeleton; filled by the core part).
namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		public static void Destroy(Object _obj, float _t = 0f) { throw new System.NotImplementedException(); }
		public static bool operator ==(Object _a, Object _b) { return ReferenceEquals(_a, _b); }
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
		public static implicit operator bool(Object _o) { return _o != null; }
	}
}
