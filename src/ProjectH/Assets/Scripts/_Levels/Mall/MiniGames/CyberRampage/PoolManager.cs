using UnityEngine;
using System;
using System.Collections.Generic;

namespace MallMiniGame
{
	/*
	 * Class representing a pool of objets
	 */
	public class PoolManager : MonoBehaviour 
	{
		/*
		 * Separator between the scriptable object type and id
		 */
		private const string separator = "@#$%$#@";

		/*
		 * All the prefabs paths in the pool (the prefabs should be a hierarchy in Resources folder)
		 */
		public List<PrefabDetails> prefabs;
		/*
		 * All the original prefabs objects that can be instantiated
		 */
		[SerializeField]
		public Dictionary<string, GameObject> originalObjects;
		/*
		 * Instances of the original prefabs objects
		 */
		public Dictionary<string, List<System.Object>> objectsPool;

		/*
		 * validation variables
		 */
		protected GameObject clone;


		/// <summary>
		/// Must run before any other call here. It recreates both dictionaries, so instances pooled
		/// before a second call are dropped from the pool.
		/// </summary>
		public void Init()
		{
            Debug.LogWarning("Init");
			originalObjects = new Dictionary<string, GameObject>();
			objectsPool = new Dictionary<string, List<System.Object>>();
			populateOriginalObjects();
		}

		/*
		 * Get the object corresponding to the type and id or instantiate if there are no objects left in pool
		 * @param _type : the type of the object we want to use
		 * @param _id : The id corresponding to the type
		 */
		public System.Object GetObjectOfType(Type _type, string _id = "")
		{
			// The key is the type's full name, the separator and the id. For example, type
			// MallMiniGame.Cannonball with id "2" gives "MallMiniGame.Cannonball@#$%$#@2".
			string key = string.Format("{0}{1}{2}", _type.ToString(), separator, _id); 

			// Throws for any type/id pair not registered by populateOriginalObjects or
			// AddObjectInOriginalObjects, even if instances of it sit in the pool.
			if(!originalObjects.ContainsKey(key))
			{
				throw new Exception("No object of type: " + _type.ToString() + " id: " + _id + " found");
			}
			System.Object obj = new System.Object();
			
			// Hands out the first pooled instance and removes it, so one instance is not given out
			// twice until it is added back.
			if(hasObjectOfType(key))
			{
				obj = objectsPool[key][0];
				objectsPool[key].Remove(obj);
			}
			else
			{
				// Fresh clone returned as its _type component, so the prefab must carry that
				// component or the caller gets null.
				GameObject clone = instantiateObjectOfType(key);
				obj = clone.GetComponent(_type);
			}
			return obj;
		}

		/*
		 * Used to add an unused object in pool
		 */
		public void AddObjectInPool(Type _type, string _id, System.Object _obj)
		{
			// Same key format as GetObjectOfType; the type and id must match the ones used to
			// fetch, or the instance is never reused.
			string key = string.Format("{0}{1}{2}", _type.ToString(), separator, _id); 
			if(hasKey(key))
			{
				if(hasObjectOfType(key))
				{
					// Adding an instance that is already pooled is ignored, so a double repool
					// does not make it handed out twice.
					if(!objectsPool[key].Contains(_obj))
					{
						objectsPool[key].Add(_obj);
					}
				}
				else
				{
					// The key exists but its list is empty or null, so a new list replaces it.
					objectsPool[key] = new List<System.Object>();
					objectsPool[key].Add(_obj);
				}
			}
			else
			{
				List<System.Object> _objs = new List<System.Object>();
				objectsPool.Add(key, _objs);
				objectsPool[key].Add(_obj);
			}
		}

		public void AddObjectInOriginalObjects(Type _type, string _id, GameObject _obj)
		{
			// Duplicate type/id pairs throw rather than replacing the registered prefab.
			string key = string.Format("{0}{1}{2}", _type.ToString(), separator, _id);
			if (!originalObjects.ContainsKey(key))
			{
				originalObjects.Add(key, _obj);
			}
			else
			{
				throw new Exception("Key already exists");
			}
		}
		/*
		 * Load all the original prefabs in memory
		 */
		private void populateOriginalObjects()
		{
			string namespaceType = string.Empty;
			for (int i = 0; i < prefabs.Count; i++)
			{
				var prefab = Resources.Load(prefabs[i].prefabPath) as GameObject;
				// Without a namespace, prefabType alone is passed to Type.GetType.
				if(!prefabs[i].typeNamaspace.isNullOrEmpty())
				{
					namespaceType = string.Format("{0}.{1}", prefabs[i].typeNamaspace, prefabs[i].prefabType);
				}
				else
				{
					namespaceType = prefabs[i].prefabType;
				}
				// Type.GetType with a name lacking an assembly only resolves types in the calling
				// assembly or mscorlib. An unresolved name returns null, and the next line then
				// throws.
				var type = Type.GetType(namespaceType);
				string key = string.Format("{0}{1}{2}", type.ToString(), separator, prefabs[i].prefabId);
				// Dictionary.Add throws if two entries resolve to the same type and id.
				originalObjects.Add(key, prefab);
			}
		}

		private bool hasKey(string _type)
		{
			return objectsPool.ContainsKey(_type);
		}

		private bool hasObjectOfType(string _type)
		{
			return objectsPool.ContainsKey(_type) && objectsPool[_type] != null && objectsPool[_type].Count > 0;
		}

		private GameObject instantiateObjectOfType(string _type)
		{
			// New clones are parked at y = -1000, out of view, until the caller places them.
			clone = Instantiate(originalObjects[_type]);
			clone.transform.position = new Vector3(0, -1000, 0);
			return clone;
		}
	}
}
