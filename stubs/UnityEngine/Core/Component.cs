// Stand-in for UnityEngine.Component: the base of everything attached to a GameObject, with the lookups it forwards.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		// Lifecycle state kept by the frame loop.
		internal bool mb_awoken;
		internal bool mb_enabledCalled;
		internal bool mb_started;
		internal bool mb_startQueued;
		/// <summary>Its type's message methods (set when it is registered).</summary>
		internal MessageTable m_messages;

		public Component()
		{
			// Set before the derived constructor body runs, as Unity's native object exists already.
			m_gameObject = GameObject.s_constructingFor;
		}

		internal override bool IsAlive()
		{
			return !mb_destroyed && (object)m_gameObject != null;
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return (object)m_gameObject != null ? m_gameObject.transform : null; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string _tag)
		{
			return m_gameObject.CompareTag(_tag);
		}

		/// <summary>True while the frame loop may send this component its per-frame messages.</summary>
		internal virtual bool IsRunnable()
		{
			return !mb_destroyed && (object)m_gameObject != null && m_gameObject.mb_live;
		}

		/// <summary>
		/// These forwards have no liveness check: they answer as long as m_gameObject is set,
		/// whereas Unity throws MissingReferenceException when they are called on a destroyed
		/// component.
		/// </summary>
		public Component GetComponent(Type _type) { return m_gameObject.GetComponent(_type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string _type) { return m_gameObject.GetComponent(_type); }
		public Component GetComponentInChildren(Type _type) { return m_gameObject.GetComponentInChildren(_type); }
		public Component GetComponentInChildren(Type _type, bool _includeInactive) { return m_gameObject.GetComponentInChildren(_type, _includeInactive); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool _includeInactive) { return m_gameObject.GetComponentInChildren<T>(_includeInactive); }
		public Component GetComponentInParent(Type _type) { return m_gameObject.GetComponentInParent(_type); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public Component[] GetComponents(Type _type) { return m_gameObject.GetComponents(_type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> _results) { m_gameObject.GetComponents<T>(_results); }
		public Component[] GetComponentsInChildren(Type _type) { return m_gameObject.GetComponentsInChildren(_type); }
		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive) { return m_gameObject.GetComponentsInChildren(_type, _includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) { return m_gameObject.GetComponentsInChildren<T>(_includeInactive); }
		public void GetComponentsInChildren<T>(List<T> _results) { m_gameObject.GetComponentsInChildren<T>(_results); }
		public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _results) { m_gameObject.GetComponentsInChildren<T>(_includeInactive, _results); }
		public Component[] GetComponentsInParent(Type _type) { return m_gameObject.GetComponentsInParent(_type); }
		public Component[] GetComponentsInParent(Type _type, bool _includeInactive) { return m_gameObject.GetComponentsInParent(_type, _includeInactive); }
		public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool _includeInactive) { return m_gameObject.GetComponentsInParent<T>(_includeInactive); }

		public void SendMessage(string _methodName) { m_gameObject.SendMessage(_methodName); }
		public void SendMessage(string _methodName, object _value) { m_gameObject.SendMessage(_methodName, _value); }
		public void SendMessage(string _methodName, SendMessageOptions _options) { m_gameObject.SendMessage(_methodName, _options); }
		public void SendMessage(string _methodName, object _value, SendMessageOptions _options) { m_gameObject.SendMessage(_methodName, _value, _options); }
		public void SendMessageUpwards(string _methodName) { m_gameObject.SendMessageUpwards(_methodName); }
		public void SendMessageUpwards(string _methodName, object _value) { m_gameObject.SendMessageUpwards(_methodName, _value); }
		public void SendMessageUpwards(string _methodName, SendMessageOptions _options) { m_gameObject.SendMessageUpwards(_methodName, _options); }
		public void SendMessageUpwards(string _methodName, object _value, SendMessageOptions _options) { m_gameObject.SendMessageUpwards(_methodName, _value, _options); }
		public void BroadcastMessage(string _methodName) { m_gameObject.BroadcastMessage(_methodName); }
		public void BroadcastMessage(string _methodName, object _parameter) { m_gameObject.BroadcastMessage(_methodName, _parameter); }
		public void BroadcastMessage(string _methodName, SendMessageOptions _options) { m_gameObject.BroadcastMessage(_methodName, _options); }
		public void BroadcastMessage(string _methodName, object _parameter, SendMessageOptions _options) { m_gameObject.BroadcastMessage(_methodName, _parameter, _options); }
	}
}
