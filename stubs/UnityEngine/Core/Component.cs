// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (skeleton; filled by the core part).
namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { throw new System.NotImplementedException(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; }
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
