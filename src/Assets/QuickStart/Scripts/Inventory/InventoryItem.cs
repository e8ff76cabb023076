using UnityEngine;


/// <summary>
/// Asset describing one inventory tool and the prefab instantiated in its place.
/// </summary>
[CreateAssetMenu(fileName = "Inv_", menuName = "Utils/Inventory")]
public class InventoryItem : ScriptableObject
{
	public InventoryTools m_InventoryTool;

    // The object that would be put in place of the inventory object.
    public GameObject m_RealGameObject;

    //For old tool ony
    [System.NonSerialized]
    public bool m_available = true;

    public GameObject GetRealObject()
	{
		return m_RealGameObject;
	}

	
}
