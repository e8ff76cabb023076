// Stand-in for UnityEngine.Transform (skeleton; filled by the core part).
namespace UnityEngine
{
	public class Transform : Component, System.Collections.IEnumerable
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; }
		public Vector3 localScale { get; set; }
		public Transform parent { get; set; }
		public System.Collections.IEnumerator GetEnumerator() { throw new System.NotImplementedException(); }
	}
}
