// Stand-in for Unity's Object.Instantiate: clones a GameObject hierarchy (each component made as AddComponent makes it,
// then its serialized fields copied as Unity's serializer would, references inside the hierarchy pointing to the
// clone's own objects), a ScriptableObject, or another asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int k_maxDepth = 7;
		private const BindingFlags k_fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// ---- Copy plans ----

		/// <summary>How to copy one value: returns the copy (or null when the field is not serialized: keep the constructor's value).</summary>
		private abstract class Copier
		{
			internal abstract object Copy(object _value, Dictionary<Object, Object> _map, int _depth);
		}

		private sealed class PlainCopier : Copier
		{
			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				return _value;
			}
		}

		/// <summary>A string field of a script: Unity's serializer knows no null string.</summary>
		private sealed class ScriptStringCopier : Copier
		{
			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				return _value ?? "";
			}
		}

		private sealed class ObjectCopier : Copier
		{
			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				Object original = _value as Object;
				Object clone;
				if ((object)original != null && _map.TryGetValue(original, out clone))
				{
					return clone;
				}
				return _value;
			}
		}

		private sealed class ArrayCopier : Copier
		{
			internal Type m_elementType;
			internal Copier m_element;
			internal bool mb_script;

			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				Array source = _value as Array;
				if (source == null)
				{
					return mb_script ? Array.CreateInstance(m_elementType, 0) : null;
				}
				Array copy = Array.CreateInstance(m_elementType, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(m_element.Copy(source.GetValue(i), _map, _depth + 1), i);
				}
				return copy;
			}
		}

		private sealed class ListCopier : Copier
		{
			internal Type m_listType;
			internal Copier m_element;
			internal bool mb_script;

			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				IList source = _value as IList;
				if (source == null)
				{
					return mb_script ? Activator.CreateInstance(m_listType) : null;
				}
				IList copy = (IList)Activator.CreateInstance(m_listType);
				foreach (object item in source)
				{
					copy.Add(m_element.Copy(item, _map, _depth + 1));
				}
				return copy;
			}
		}

		/// <summary>A [Serializable] class or struct: copied by value, field by field.</summary>
		private sealed class ValueObjectCopier : Copier
		{
			internal Type m_type;
			internal bool mb_script;
			internal FieldPlan[] m_fields;

			internal override object Copy(object _value, Dictionary<Object, Object> _map, int _depth)
			{
				if (_depth > k_maxDepth)
				{
					return null;
				}
				if (_value == null)
				{
					if (!mb_script || m_type.IsValueType)
					{
						return _value;
					}
					return New(m_type);
				}
				object copy = m_type.IsValueType ? _value : New(m_type);
				CopyFields(m_fields, _value, copy, _map, _depth + 1);
				return copy;
			}
		}

		private sealed class FieldPlan
		{
			internal FieldInfo m_field;
			internal Copier m_copier;
		}

		private static readonly Dictionary<Type, FieldPlan[]> s_objectPlans = new Dictionary<Type, FieldPlan[]>();
		private static readonly Dictionary<Type, Copier> s_scriptCopiers = new Dictionary<Type, Copier>();
		private static readonly Dictionary<Type, Copier> s_engineCopiers = new Dictionary<Type, Copier>();
		private static readonly Copier s_plain = new PlainCopier();
		private static readonly Copier s_scriptString = new ScriptStringCopier();
		private static readonly Copier s_object = new ObjectCopier();

		private static bool IsEngineType(Type _type)
		{
			return _type.Assembly == typeof(Object).Assembly;
		}

		private static bool IsSystemType(Type _type)
		{
			return _type.Assembly == typeof(object).Assembly || (_type.Namespace != null && _type.Namespace.StartsWith("System"));
		}

		/// <summary>The fields Unity would serialize, from _type up to the engine's base classes. A script's: public or
		/// [SerializeField], not [NonSerialized], not readonly; an engine class's: all but [NonSerialized].</summary>
		private static FieldPlan[] PlanFields(Type _type, Type _stopAt)
		{
			List<FieldPlan> plans = new List<FieldPlan>();
			for (Type t = _type; t != null && t != _stopAt && !MessageTable.IsCoreBase(t); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo field in t.GetFields(k_fieldFlags))
				{
					if (field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!engine && (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))))
					{
						continue;
					}
					Copier copier = GetCopier(field.FieldType, !engine);
					if (copier != null)
					{
						plans.Add(new FieldPlan { m_field = field, m_copier = copier });
					}
				}
			}
			return plans.ToArray();
		}

		private static FieldPlan[] ObjectPlan(Type _type)
		{
			FieldPlan[] plan;
			if (!s_objectPlans.TryGetValue(_type, out plan))
			{
				plan = PlanFields(_type, null);
				s_objectPlans[_type] = plan;
			}
			return plan;
		}

		/// <summary>How a value of that type is copied, or null when Unity would not serialize it.</summary>
		private static Copier GetCopier(Type _type, bool _script)
		{
			Dictionary<Type, Copier> cache = _script ? s_scriptCopiers : s_engineCopiers;
			Copier copier;
			if (cache.TryGetValue(_type, out copier))
			{
				return copier;
			}
			if (_type == typeof(string))
			{
				copier = _script ? s_scriptString : s_plain;
			}
			else if (_type.IsPrimitive || _type.IsEnum || _type == typeof(decimal))
			{
				// decimal counts as a primitive here, so a clone gets the original's value, unlike
				// Unity, whose serializer does not save decimal fields and leaves a clone's
				// decimal at its constructor's value.
				copier = s_plain;
			}
			else if (typeof(Object).IsAssignableFrom(_type))
			{
				copier = s_object;
			}
			else if (typeof(Delegate).IsAssignableFrom(_type) || _type.IsPointer || _type.IsByRef)
			{
				copier = null;
			}
			else if (_type.IsArray)
			{
				Type elementType = _type.GetElementType();
				Copier element = _type.GetArrayRank() == 1 && !IsCollection(elementType) ? GetCopier(elementType, _script) : null;
				copier = element != null ? new ArrayCopier { m_elementType = elementType, m_element = element, mb_script = _script } : null;
			}
			else if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elementType = _type.GetGenericArguments()[0];
				Copier element = !IsCollection(elementType) ? GetCopier(elementType, _script) : null;
				copier = element != null ? new ListCopier { m_listType = _type, m_element = element, mb_script = _script } : null;
			}
			else if (IsEngineType(_type))
			{
				// Vector3, Color, AnimationCurve...: engine value types copy as they are; engine classes by value when
				// [Serializable], else shared.
				copier = !_type.IsValueType && _type.IsDefined(typeof(SerializableAttribute), false) && !_type.IsAbstract
					? ValueObject(_type, _script, cache)
					: s_plain;
			}
			else if (IsSystemType(_type))
			{
				copier = _script ? null : (_type.IsValueType ? s_plain : null);
			}
			else if (_type.IsDefined(typeof(SerializableAttribute), false) && !_type.IsAbstract && !_type.IsInterface && !_type.IsGenericType)
			{
				copier = ValueObject(_type, _script, cache);
			}
			else
			{
				// A generic [Serializable] class also lands here, so a script's field of that type
				// keeps its constructor's value on the clone, unlike Unity, which serializes
				// fields of generic serializable types and copies them by value.
				copier = _script ? null : (_type.IsValueType ? s_plain : null);
			}
			cache[_type] = copier;
			return copier;
		}

		private static Copier ValueObject(Type _type, bool _script, Dictionary<Type, Copier> _cache)
		{
			ValueObjectCopier copier = new ValueObjectCopier { m_type = _type, mb_script = _script };
			_cache[_type] = copier;
			copier.m_fields = PlanFields(_type, typeof(object));
			return copier;
		}

		private static bool IsCollection(Type _type)
		{
			return _type.IsArray || (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>));
		}

		private static object New(Type _type)
		{
			if (_type.IsValueType)
			{
				return Activator.CreateInstance(_type);
			}
			if (_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(_type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(_type);
		}

		private static void CopyFields(FieldPlan[] _plan, object _source, object _target, Dictionary<Object, Object> _map, int _depth)
		{
			foreach (FieldPlan plan in _plan)
			{
				object value = plan.m_copier.Copy(plan.m_field.GetValue(_source), _map, _depth);
				plan.m_field.SetValue(_target, value);
			}
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object _original, Transform _parent, bool _worldSpace, bool _hasPose, Vector3 _position, Quaternion _rotation)
		{
			if ((object)_original == null || !_original.IsAlive())
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = _original as GameObject;
			Component component = _original as Component;
			if ((object)component != null)
			{
				go = component.m_gameObject;
			}
			if ((object)go != null)
			{
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				GameObject clone = CloneHierarchy(go, _parent, _worldSpace, _hasPose, _position, _rotation, map);
				return (object)component != null ? map[component] : clone;
			}
			ScriptableObject scriptable = _original as ScriptableObject;
			if ((object)scriptable != null)
			{
				return CloneScriptableObject(scriptable);
			}
			return CloneAsset(_original);
		}

		private static GameObject CloneHierarchy(GameObject _original, Transform _parent, bool _worldSpace, bool _hasPose, Vector3 _position, Quaternion _rotation, Dictionary<Object, Object> _map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			// The root is built inactive, so nothing in the clone gets a message before every field is copied.
			GameObject root = CreateStructure(_original, null, _map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(ObjectPlan(pair.Key.GetType()), pair.Key, pair.Value, _map, 0);
			}
			Transform rootTransform = root.m_transform;
			if ((object)_parent != null)
			{
				rootTransform.SetParent(_parent, false);
				if (_hasPose)
				{
					rootTransform.position = _position;
					rootTransform.rotation = _rotation;
				}
				else if (_worldSpace)
				{
					rootTransform.position = _original.m_transform.position;
					rootTransform.rotation = _original.m_transform.rotation;
					Vector3 world = _original.m_transform.lossyScale;
					Vector3 parentScale = _parent.lossyScale;
					rootTransform.localScale = new Vector3(parentScale.x != 0f ? world.x / parentScale.x : 0f, parentScale.y != 0f ? world.y / parentScale.y : 0f, parentScale.z != 0f ? world.z / parentScale.z : 0f);
				}
			}
			else if (_hasPose)
			{
				rootTransform.localPosition = _position;
				rootTransform.localRotation = _rotation;
			}
			root.name = _original.name + "(Clone)";
			root.mb_activeSelf = _original.mb_activeSelf;
			Lifecycle.Refresh(root);
			return root;
		}

		private static GameObject CreateStructure(GameObject _source, GameObject _parentClone, Dictionary<Object, Object> _map, List<KeyValuePair<Component, Component>> _pairs)
		{
			bool isRoot = (object)_parentClone == null;
			GameObject clone = new GameObject(_source.name, _source.m_transform.GetType(), isRoot ? false : _source.mb_activeSelf, false);
			clone.tag = _source.tag;
			clone.layer = _source.layer;
			clone.hideFlags = _source.hideFlags;
			clone.isStatic = _source.isStatic;
			Transform source = _source.m_transform;
			Transform target = clone.m_transform;
			target.m_localPosition = source.m_localPosition;
			target.m_localRotation = source.m_localRotation;
			target.m_localScale = source.m_localScale;
			_map[_source] = clone;
			_map[source] = target;
			if (source.GetType() != typeof(Transform))
			{
				_pairs.Add(new KeyValuePair<Component, Component>(source, target));
			}
			if (!isRoot)
			{
				clone.m_scene.m_roots.Remove(clone);
				clone.m_scene = null;
				target.m_parent = _parentClone.m_transform;
				_parentClone.m_transform.m_children.Add(target);
			}
			for (int i = 1; i < _source.m_components.Count; i++)
			{
				Component original = _source.m_components[i];
				if (original.mb_destroyed)
				{
					continue;
				}
				Component copy = clone.CreateComponentRaw(original.GetType());
				Behaviour behaviour = copy as Behaviour;
				if ((object)behaviour != null)
				{
					behaviour.mb_enabled = ((Behaviour)original).mb_enabled;
				}
				_map[original] = copy;
				_pairs.Add(new KeyValuePair<Component, Component>(original, copy));
			}
			foreach (Transform child in source.m_children)
			{
				CreateStructure(child.m_gameObject, clone, _map, _pairs);
			}
			return clone;
		}

		private static ScriptableObject CloneScriptableObject(ScriptableObject _original)
		{
			ScriptableObject clone = ScriptableObject.Construct(_original.GetType());
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			map[_original] = clone;
			CopyFields(ObjectPlan(_original.GetType()), _original, clone, map, 0);
			clone.name = _original.name + "(Clone)";
			ScriptableObject.Awaken(clone);
			return clone;
		}

		/// <summary>Any other asset (a material...): a field-by-field copy whose arrays and collections are its own.</summary>
		private static Object CloneAsset(Object _original)
		{
			Object clone = _original.MemberwiseCopy();
			clone.SetNewInstanceID();
			for (Type t = _original.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(k_fieldFlags))
				{
					object value = field.GetValue(_original);
					if (value == null || value is string || field.FieldType.IsValueType || value is Object)
					{
						continue;
					}
					if (value is Array)
					{
						field.SetValue(clone, ((Array)value).Clone());
						continue;
					}
					Type type = value.GetType();
					if (value is IEnumerable && type.IsGenericType && type.Namespace == "System.Collections.Generic")
					{
						try
						{
							field.SetValue(clone, Activator.CreateInstance(type, value));
						}
						catch (MissingMethodException)
						{
						}
					}
				}
			}
			clone.name = _original.name + "(Clone)";
			return clone;
		}
	}
}
