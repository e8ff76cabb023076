using UnityEngine;
using System;

// Ready-made saves, one per scene, that SaveData.UnlockFlowSave puts in place (asset Resources/FlowSaves).
[CreateAssetMenu(fileName = "FlowSaves", menuName = "Utils/ScenesSaveData")]
public class ScenesSaveDataObject : ScriptableObject
{
	[Serializable]
	public class SceneSave
	{
		public string m_sceneName;
		public PlayerData m_sceneSave;
	}

	public SceneSave[] m_saves;
}
