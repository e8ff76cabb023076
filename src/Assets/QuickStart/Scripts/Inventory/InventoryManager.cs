using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton. If none exists, Instance creates a bare GameObject with this component, which has
/// no m_Slots or m_remote assigned.
/// </summary>
public class InventoryManager : MonoBehaviour
{
	public float m_UIForward=0.15f;
	public float m_UIUp=0.15f;
	public float m_UIAngle=20f;

	public InventoryItem[] m_Slots;
	public GVRHalfHand m_remote;
	[System.NonSerialized]
	public InventoryConfig m_surchageInventoryConfig;

	private bool m_active;

	private List<InventoryTools> m_listOfInventoryTools;

	private List<GameObject> m_objectItemInstanciate;
	private List<GameObject> m_objectPivotSlots;

	private static InventoryManager instance;
	private InventoryManager() { }
	public static InventoryManager Instance
	{
		get
		{
			if (instance == null)
			{
				var gameObject = new GameObject("InventoryManager");
				instance = gameObject.AddComponent<InventoryManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (this != instance)
		{
			// Destroys only the duplicate component; Destroy is deferred, so the pivot loop below
			// still runs for it.
			Destroy(this);
		}
		if (m_objectPivotSlots == null)
		{
			m_objectPivotSlots = new List<GameObject>();
		}

		//Create the pivot for each slot
		for (int i = 0; i < 5; i++)
		{
			// Pivot i is rotated by (i - 2) * m_UIAngle around Y, so index 2 faces straight ahead.
			m_objectPivotSlots.Add(new GameObject("Slot_"));
			m_objectPivotSlots[i].transform.parent = transform;
			m_objectPivotSlots[i].transform.localPosition = Constant.Vector3.zero;
			// -2*+20, -20, 0, 20, 40 en mode caroussel
			m_objectPivotSlots[i].transform.localRotation = Quaternion.AngleAxis(-2 * m_UIAngle + i * m_UIAngle, Vector3.up);
		}
	}

	void initiateList()
	{

		if (m_objectItemInstanciate == null)
		{
			m_objectItemInstanciate = new List<GameObject>();
		}
		if (m_listOfInventoryTools == null)
		{
			m_listOfInventoryTools = new List<InventoryTools>();
		}
	}


	void Start()
	{
		initiateList();
		Deactivate();

	}

	private void OnEnable()
	{
		// m_remote must be assigned before this component is enabled, because the subscriptions
		// below dereference it.
		Deactivate();

		m_remote.OnInventoryOpen += Activate;
		m_remote.OnInventoryClose += Deactivate;
	}

	private void OnDisable()
	{
		Deactivate();

		m_remote.OnInventoryOpen -= Activate;
		m_remote.OnInventoryClose -= Deactivate;
	}

	public void Activate()
	{
		if (!m_active)
		{

			m_active = true;
			//position du pivot = camera; orientation du pivot = camera rotation partielle
			gameObject.transform.position = Camera.main.gameObject.transform.position + m_UIUp * Vector3.up;
			// Uses the rotation of the camera's parent, so the camera's own local rotation does
			// not turn the carousel.
			gameObject.transform.rotation = Camera.main.gameObject.transform.parent.rotation;

			//If list is not filled, add all slot
			if (m_listOfInventoryTools.Count == 0)
			{
				//All items should be in the inventory
				Vector3 _position = Constant.Vector3.zero;
				// Instances are created only the first time, while the tool list is still empty.
				int id = 0;
				_position.z = m_UIForward;

				foreach (InventoryItem _invitem in m_Slots)
				{
					if (_invitem)
					{
						InstantiateInventoryItems(_invitem, id, _position, true);
						id++;
					}
				}
			}
		}
	}

	public bool isActive()
	{
		return m_active;
	}

	public void Deactivate()
	{
		m_active = false;
	}

    public bool isItemLocked( InventoryTools _toolselected )
    {
        return ! SaveData.IsToolUnlocked(_toolselected);
    }

    /// <summary>
    /// Return the gameObject instanciated corresponding to the item requested
    /// </summary>
    /// <param name="_toolselected"></param>
    /// <returns></returns>
    public GameObject getItem(InventoryTools _toolselected)
	{
		// Relies on m_listOfInventoryTools and m_objectItemInstanciate being parallel lists in the
		// same order. Returns null when the tool is not found.
		var i = m_listOfInventoryTools.GetEnumerator();
		//if object in scene are instanciated
		if (m_objectItemInstanciate.Count != 0)
		{
			var k = m_objectItemInstanciate.GetEnumerator();
			while (i.MoveNext())
			{
				k.MoveNext();
				if (i.Current == _toolselected)
				{
					return k.Current;
				}

			}
		}
		//otherwise
		else
		{
			// This path walks m_Slots in step with the tool list. Indices line up only when
			// m_Slots has no null entries, because nulls are skipped when the list is filled.
			var j = m_Slots.GetEnumerator();
			while (i.MoveNext())
			{
				j.MoveNext();
				if (i.Current == _toolselected)
				{
					InventoryItem _p = j.Current as InventoryItem;
					var rintstantiate = Instantiate(_p.GetRealObject(), transform);
					m_objectItemInstanciate.Add(rintstantiate);

					return rintstantiate;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Instanciate the object representing the inventory item in the scene
	/// </summary>
	/// <param name="invItem">The inventory tool to instantiate</param>
	/// <param name="id">The id num of the itme(chronological)</param>
	/// <param name="position">The position to apply to the inventory tool to place them on the defined pivot</param>
	/// <param name="_activate">Should the GameObject Active in scene or not</param>
	/// <returns>The game object instantiate with his positon</returns>
	GameObject InstantiateInventoryItems(InventoryItem invItem, int id, Vector3 position, bool _activate)
	{
		//registering the id of the inventory in a list 
		m_listOfInventoryTools.Add(invItem.m_InventoryTool);
		// The tool id and its instance are appended together to keep the two lists parallel. The
		// instance starts inactive at the pivot origin.
		GameObject gObject = Instantiate(invItem.GetRealObject(), transform);

		gObject.transform.localPosition = Constant.Vector3.zero;
		m_objectItemInstanciate.Add(gObject);
		gObject.SetActive(false);

		return gObject;
	}



	//This will surcharge the inventory with only available item
	public void setSurchargeConfig(InventoryConfig _surchageInventoryConfig, InventoryItem _item)
	{
		//compare if item are the same
		System.Func<InventoryItem, InventoryItem, bool> isEqual = (InventoryItem invitem, InventoryItem invitem2) => { return (invitem.m_InventoryTool == invitem2.m_InventoryTool); };

		m_surchageInventoryConfig = _surchageInventoryConfig;

		//position du pivot = camera; orientation du pivot = camera rotation partielle
		gameObject.transform.position = Camera.main.gameObject.transform.position + m_UIUp * Vector3.up;
		gameObject.transform.rotation = Camera.main.gameObject.transform.parent.rotation;

		//All items should be in the inventory
		Vector3 _position = Constant.Vector3.zero;
		int id = 0;
		_position.z = m_UIForward;

		initiateList();

		// Each call appends a fresh set of instances; getItem returns the first match.
		foreach (InventoryItem _invitem in m_Slots)
		{
			if (!_invitem)
			{
				continue;
			}
			var _invObject = InstantiateInventoryItems(_invitem, id, _position, false);
			//Correction to the case when the remote is on desk
			if (_item && isEqual(_invitem, _item))
			{
				// The remote's starting item is set only when that tool is unlocked.
				if (SaveData.IsToolUnlocked (_item.m_InventoryTool)) 
				{
					m_remote.m_startingItem = _invObject;
				}
			}
			id++;
		}
	}

	delegate bool RemoveItemNonAvailableInList(InventoryItem invitem, InventoryConfig surchageInventoryConfig);
}
