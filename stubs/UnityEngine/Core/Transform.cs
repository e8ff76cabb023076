// Stand-in for UnityEngine.Transform (and Space): the hierarchy, local values, and world values derived through
// the parent chain.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		protected Transform()
		{
		}

		public bool hasChanged { get; set; }

		// ---- Local values ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			// Unity keeps a transform's rotation normalized (a zero quaternion stays invalid)
			set { m_localRotation = Quaternion.Dot(value, value) > 0f ? Quaternion.NormalizeSafe(value) : value; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- World values ----

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Unlike Unity, whose lossyScale also takes the parents' rotations into account, this
			// stub multiplies the local scales axis by axis and ignores every rotation in the
			// chain. For example, take a parent with scale (2,1,1) and a child rotated 90 degrees
			// about Z with scale one. Unity reports about (1,2,1), but this stub reports (2,1,1).
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		// ---- Space conversions ----

		public Vector3 TransformPoint(Vector3 _position)
		{
			Vector3 p = m_localRotation * Vector3.Scale(m_localScale, _position) + m_localPosition;
			return (object)m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 TransformPoint(float _x, float _y, float _z)
		{
			return TransformPoint(new Vector3(_x, _y, _z));
		}

		public Vector3 InverseTransformPoint(Vector3 _position)
		{
			Vector3 p = (object)m_parent == null ? _position : m_parent.InverseTransformPoint(_position);
			return DivideByScale(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
		}

		public Vector3 InverseTransformPoint(float _x, float _y, float _z)
		{
			return InverseTransformPoint(new Vector3(_x, _y, _z));
		}

		public Vector3 TransformDirection(Vector3 _direction)
		{
			return rotation * _direction;
		}

		public Vector3 TransformDirection(float _x, float _y, float _z)
		{
			return TransformDirection(new Vector3(_x, _y, _z));
		}

		public Vector3 InverseTransformDirection(Vector3 _direction)
		{
			return Quaternion.Inverse(rotation) * _direction;
		}

		public Vector3 InverseTransformDirection(float _x, float _y, float _z)
		{
			return InverseTransformDirection(new Vector3(_x, _y, _z));
		}

		public Vector3 TransformVector(Vector3 _vector)
		{
			Vector3 v = m_localRotation * Vector3.Scale(m_localScale, _vector);
			return (object)m_parent == null ? v : m_parent.TransformVector(v);
		}

		public Vector3 InverseTransformVector(Vector3 _vector)
		{
			Vector3 v = (object)m_parent == null ? _vector : m_parent.InverseTransformVector(_vector);
			return DivideByScale(Quaternion.Inverse(m_localRotation) * v, m_localScale);
		}

		private static Vector3 DivideByScale(Vector3 _v, Vector3 _scale)
		{
			return new Vector3(_scale.x != 0f ? _v.x / _scale.x : 0f, _scale.y != 0f ? _v.y / _scale.y : 0f, _scale.z != 0f ? _v.z / _scale.z : 0f);
		}

		// ---- Moving ----

		public void Translate(Vector3 _translation)
		{
			Translate(_translation, Space.Self);
		}

		public void Translate(Vector3 _translation, Space _relativeTo)
		{
			if (_relativeTo == Space.World)
			{
				position += _translation;
			}
			else
			{
				position += TransformDirection(_translation);
			}
		}

		public void Translate(float _x, float _y, float _z)
		{
			Translate(new Vector3(_x, _y, _z), Space.Self);
		}

		public void Translate(float _x, float _y, float _z, Space _relativeTo)
		{
			Translate(new Vector3(_x, _y, _z), _relativeTo);
		}

		public void Translate(Vector3 _translation, Transform _relativeTo)
		{
			if ((object)_relativeTo != null)
			{
				position += _relativeTo.TransformDirection(_translation);
			}
			else
			{
				position += _translation;
			}
		}

		public void Translate(float _x, float _y, float _z, Transform _relativeTo)
		{
			Translate(new Vector3(_x, _y, _z), _relativeTo);
		}

		public void Rotate(Vector3 _eulers)
		{
			Rotate(_eulers, Space.Self);
		}

		public void Rotate(Vector3 _eulers, Space _relativeTo)
		{
			Quaternion eulerRot = Quaternion.Euler(_eulers.x, _eulers.y, _eulers.z);
			if (_relativeTo == Space.Self)
			{
				localRotation = m_localRotation * eulerRot;
			}
			else
			{
				Quaternion current = rotation;
				rotation = current * (Quaternion.Inverse(current) * eulerRot * current);
			}
		}

		public void Rotate(float _xAngle, float _yAngle, float _zAngle)
		{
			Rotate(new Vector3(_xAngle, _yAngle, _zAngle), Space.Self);
		}

		public void Rotate(float _xAngle, float _yAngle, float _zAngle, Space _relativeTo)
		{
			Rotate(new Vector3(_xAngle, _yAngle, _zAngle), _relativeTo);
		}

		public void Rotate(Vector3 _axis, float _angle)
		{
			Rotate(_axis, _angle, Space.Self);
		}

		public void Rotate(Vector3 _axis, float _angle, Space _relativeTo)
		{
			Vector3 worldAxis = _relativeTo == Space.Self ? TransformDirection(_axis) : _axis;
			rotation = Quaternion.AngleAxis(_angle, worldAxis) * rotation;
		}

		public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
		{
			Quaternion q = Quaternion.AngleAxis(_angle, _axis);
			position = _point + q * (position - _point);
			rotation = q * rotation;
		}

		public void LookAt(Transform _target)
		{
			LookAt(_target, Vector3.up);
		}

		public void LookAt(Transform _target, Vector3 _worldUp)
		{
			if ((object)_target != null)
			{
				LookAt(_target.position, _worldUp);
			}
		}

		public void LookAt(Vector3 _worldPosition)
		{
			LookAt(_worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
		{
			Vector3 direction = _worldPosition - position;
			if (direction.x != 0f || direction.y != 0f || direction.z != 0f)
			{
				rotation = Quaternion.LookRotation(direction, _worldUp);
			}
		}

		// ---- Hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public void SetParent(Transform _parent)
		{
			SetParent(_parent, true);
		}

		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			if ((object)_parent == (object)m_parent || mb_destroyed)
			{
				return;
			}
			if ((object)_parent != null && _parent.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			GameObject go = m_gameObject;
			SceneData scene = go.RootGameObject().m_scene;
			if ((object)m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			else if (go.m_scene != null)
			{
				go.m_scene.m_roots.Remove(go);
			}
			m_parent = _parent;
			if ((object)_parent != null)
			{
				_parent.m_children.Add(this);
				go.m_scene = null;
			}
			else
			{
				go.m_scene = scene ?? SceneManager.CreationScene();
				go.m_scene.m_roots.Add(go);
			}
			if (_worldPositionStays)
			{
				Vector3 parentScale = (object)_parent == null ? Vector3.one : _parent.lossyScale;
				// The world scale kept here comes from the stub's lossyScale, which ignores
				// rotation. So after reparenting under rotated, non-uniformly scaled parents,
				// localScale can differ from what Unity would set.
				m_localScale = DivideByScale(worldScale, parentScale);
				position = worldPosition;
				rotation = worldRotation;
			}
			hasChanged = true;
			Lifecycle.Refresh(go);
		}

		public Transform GetChild(int _index)
		{
			if (_index < 0 || _index >= m_children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_children[_index];
		}

		public Transform Find(string _name)
		{
			if (_name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in _name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.m_gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string _name)
		{
			return Find(_name);
		}

		public void DetachChildren()
		{
			foreach (Transform child in m_children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public bool IsChildOf(Transform _parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_parent)
			{
				if ((object)t == (object)_parent)
				{
					return true;
				}
			}
			return false;
		}

		private IList SiblingList()
		{
			if ((object)m_parent != null)
			{
				return m_parent.m_children;
			}
			return m_gameObject.m_scene != null ? (IList)m_gameObject.m_scene.m_roots : null;
		}

		private object SiblingEntry()
		{
			return (object)m_parent != null ? (object)this : m_gameObject;
		}

		public int GetSiblingIndex()
		{
			IList list = SiblingList();
			return list != null ? list.IndexOf(SiblingEntry()) : 0;
		}

		public void SetSiblingIndex(int _index)
		{
			IList list = SiblingList();
			if (list == null)
			{
				return;
			}
			object entry = SiblingEntry();
			list.Remove(entry);
			list.Insert(Mathf.Clamp(_index, 0, list.Count), entry);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			IList list = SiblingList();
			SetSiblingIndex(list != null ? list.Count : 0);
		}

		public IEnumerator GetEnumerator()
		{
			return new ChildEnumerator(this);
		}

		/// <summary>Takes the place of another transform of the same GameObject (AddComponent of a RectTransform).</summary>
		internal void TakeOver(Transform _old)
		{
			m_localPosition = _old.m_localPosition;
			m_localRotation = _old.m_localRotation;
			m_localScale = _old.m_localScale;
			m_parent = _old.m_parent;
			if ((object)m_parent != null)
			{
				int index = m_parent.m_children.IndexOf(_old);
				m_parent.m_children[index] = this;
			}
			m_children.AddRange(_old.m_children);
			foreach (Transform child in m_children)
			{
				child.m_parent = this;
			}
			_old.m_children.Clear();
			_old.m_parent = null;
		}

		private sealed class ChildEnumerator : IEnumerator
		{
			private readonly Transform m_outer;
			private int m_currentIndex = -1;

			internal ChildEnumerator(Transform _outer)
			{
				m_outer = _outer;
			}

			public object Current
			{
				get { return m_outer.GetChild(m_currentIndex); }
			}

			public bool MoveNext()
			{
				return ++m_currentIndex < m_outer.childCount;
			}

			public void Reset()
			{
				m_currentIndex = -1;
			}
		}
	}
}
