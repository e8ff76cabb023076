// Stand-in for UnityEngine.GameObject (skeleton; filled by the core part).
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		public GameObject() { }
		public GameObject(string _name) { name = _name; }
		public Transform transform { get; private set; }
		public int layer { get; set; }
		public string tag { get; set; }
		public bool activeSelf { get; private set; }
		public bool activeInHierarchy { get { return activeSelf; } }
		public void SetActive(bool _value) { activeSelf = _value; }
		public T AddComponent<T>() where T : Component { throw new System.NotImplementedException(); }
		public T GetComponent<T>() { throw new System.NotImplementedException(); }
	}
}
