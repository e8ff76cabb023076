using UnityEngine;

// The inventory items a map does not allow (InventoryManager.setSurchargeConfig).
[CreateAssetMenu(fileName = "InvConfig_", menuName = "Utils/InventoryConfig")]
public class InventoryConfig : ScriptableObject
{
	public InventoryItem[] m_notAllowedInventory;
}
