/*
 * Serializable description of one pooled prefab: a Resources path, an optional namespace joined
 * with a type name to resolve the component type, and an id that tells apart prefabs sharing one
 * type.
 */
using System;
using UnityEngine;
namespace MallMiniGame
{
	/*
	 * Class which describes a prefab 
	 */
	[Serializable]
	public class PrefabDetails
	{
		[SerializeField]
		public string prefabPath;
		[SerializeField]
		public string typeNamaspace;
		[SerializeField]
		public string prefabType;
		[SerializeField]
		public string prefabId;

		public PrefabDetails() {}

		public PrefabDetails(string _path, string _type, string _name, string _id)
		{
			this.prefabPath = _path;
			this.typeNamaspace = _type;
			this.prefabType = _name;
			this.prefabId = _id;
		}

		public override string ToString()
		{
			return string.Format("[PrefabDetails: prefabPath = {0}, scriptName = {1}, preafabID = {2}]", 
				prefabPath, prefabType, prefabId);
		}
	}
}
