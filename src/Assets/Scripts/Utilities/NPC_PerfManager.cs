/*
 * Throttles NPC cost in two ways: it switches off NPC components when the NPC is occluded or
 * outside the camera's view cone, and it spreads behaviour-tree ticks over several frames. NPCs
 * enter through RegisterRabbid, which records their default component mask, puts them in the
 * visible list and assigns their tree to the least-filled tick group. Each Update moves NPCs
 * between the visible and culled lists, applying a reduced mask on culling and restoring the
 * default when they reappear, then ticks one group of trees. Static accessors let trees read the
 * time since their group last ticked.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;

public class NPC_PerfManager : MonoBehaviour
{
    #region public attributes

	/// <summary>
	/// Full cone width in degrees; Start halves it and stores the cosine, so a change after Start
	/// has no effect.
	/// </summary>
	public float m_cullingAngle = 105.0f;

	/// <summary>
	/// Number of tick groups in use, so each tree ticks once every this many frames; only the first
	/// this-many lists of m_BTTab are filled or ticked.
	/// </summary>
	[Range(1, c_maxDiv)]
	public int m_loadBalanceDivisions = 4;

	/// <summary>
	/// Mask applied to culled NPCs that are occluded; it is always ANDed with the NPC's default
	/// mask.
	/// </summary>
	[SerializeField]
	[EnumFlags]
	public NPC_Controller.ComponentActivityMask m_culledMask;

	/// <summary>
	/// Mask applied to NPCs that are not occluded but lie outside the view cone.
	/// </summary>
	[SerializeField]
	[EnumFlags]
	public NPC_Controller.ComponentActivityMask m_frustrumMask;

	#endregion public attributes

	#region private attributes

	private const int c_maxDiv = 6;

	private float m_cullingAngleCos;

    /// <summary>
    /// Default mask per registered NPC, restored when it becomes visible again or is unregistered.
    /// </summary>
    private Dictionary<NPC_Controller, NPC_Controller.ComponentActivityMask> m_NPCDefaultMask;
    private List<NPC_Controller> m_visibleNPC;
    private List<NPC_Controller> m_culledNPC;
	/// <summary>
	/// NPCs that came back on screen this frame; they are held here so UpdateVisibleNPC does not
	/// test them again until they are appended after its scan.
	/// </summary>
	private List<NPC_Controller> m_culledToVisibleNPC;

	private Transform m_mainCameraTransform;

	private List<BehaviourTreeOwner>[] m_BTTab = new List<BehaviourTreeOwner>[c_maxDiv];
	
	/// <summary>
	/// Seconds accumulated per group since that group last ticked; static and shared, and reset in
	/// Awake.
	/// </summary>
	static float[] s_updateInterval = new float[c_maxDiv];
	static int s_udpateIndex = 0;

	#endregion private attributes

	#region public static attributes

	public static NPC_PerfManager Instance;

	#endregion public static attributes

	#region initialization

	void Awake()
    {
		Instance = this;
        m_NPCDefaultMask = new Dictionary<NPC_Controller, NPC_Controller.ComponentActivityMask>();
        m_culledNPC = new List<NPC_Controller>();
		m_visibleNPC = new List<NPC_Controller>();
		m_culledToVisibleNPC = new List<NPC_Controller>();

		for(int split = 0; split < c_maxDiv; split++)
		{
			m_BTTab[split] = new List<BehaviourTreeOwner>();
		}

		s_udpateIndex = 0;
		for(int i = 0; i < c_maxDiv; i++)
		{
			s_updateInterval[i] = 0.0f;
		}
	}

    public void RegisterRabbid(NPC_Controller _npc)
    {
        m_NPCDefaultMask.Add(_npc, _npc.GetComponentActivityMask());
        m_visibleNPC.Add(_npc);

		BehaviourTreeOwner BT = _npc.GetComponent<BehaviourTreeOwner>();
		// Picks the group with the fewest trees, with ties going to the lowest index: counts
		// [3,2,2,5] with four divisions give group 1.
		List<BehaviourTreeOwner> leastUpdatedBTList = m_BTTab[0];
		
		for(int div = 1; div < m_loadBalanceDivisions; div++)
		{
			if(m_BTTab[div].Count < leastUpdatedBTList.Count)
			{
				leastUpdatedBTList = m_BTTab[div];
			}
		}

		leastUpdatedBTList.Add(BT);

	}

    public void UnregisterRabbid(NPC_Controller _npc)
    {
        // Restores the default mask before forgetting it; the dictionary indexer throws if the NPC
        // was never registered.
        _npc.SetComponentActivityMask(m_NPCDefaultMask[_npc], true);
        m_NPCDefaultMask.Remove(_npc);
        m_visibleNPC.Remove(_npc);
        m_culledNPC.Remove(_npc);

		BehaviourTreeOwner BT = _npc.GetComponent<BehaviourTreeOwner>();
		for(int div = 0; div < m_loadBalanceDivisions; div++)
		{
			if(m_BTTab[div].Contains(BT))
			{
				m_BTTab[div].Remove(BT);
				break;
			}
		}
	}

	#endregion initialization

	#region dynamic update
 
	void Start()
	{
		// A 105° cone gives cos(52.5°) ≈ 0.61.
		m_cullingAngleCos = Mathf.Cos(m_cullingAngle * 0.5f * Mathf.Deg2Rad);
		m_mainCameraTransform = Camera.main.transform;
	}
    
    void Update()
	{
        UpdateCulledNPC();
        UpdateVisibleNPC();
		UpdateBehaviorTrees();
	}

    private void UpdateCulledNPC()
    {
        // The index only advances when the NPC stays, because Remove shifts later entries down.
        for(int i = 0; i < m_culledNPC.Count; )
        {
            NPC_Controller npc = m_culledNPC[i];
            if(IsOnScreen(npc))
            {
                npc.SetComponentActivityMask(m_NPCDefaultMask[npc], true);
				m_culledToVisibleNPC.Add(npc);
                m_culledNPC.Remove(npc);
            }
            else
            {
                i++;
            }
        }
    }

    private void UpdateVisibleNPC()
    {
        for(int i = 0; i < m_visibleNPC.Count;)
        {
            NPC_Controller npc = m_visibleNPC[i];
            if(!IsOnScreen(npc))
            {
                // ANDing with the default keeps culling from switching on components that the NPC
                // has off by default.
                npc.SetComponentActivityMask(this.GetMask(npc) & Instance.m_NPCDefaultMask[npc], true, false);
                m_culledNPC.Add(npc);
                m_visibleNPC.Remove(npc);
            }
            else
            {
                i++;
            }
        }
		// Returning NPCs join the visible list only now, after the scan.
		for(int i = 0; i < m_culledToVisibleNPC.Count; ++i)
		{
			m_visibleNPC.Add(m_culledToVisibleNPC[i]);
		}
		m_culledToVisibleNPC.Clear();
    }

    /// <summary>
    /// Re-applies the culled masks to NPCs that are still off screen, using the current defaults,
    /// without moving any NPC between lists.
    /// </summary>
    public void ForceUpdateCulledNPCMasks()
    {
        for(int i = 0; i < m_culledNPC.Count; i++)
        {
            NPC_Controller npc = m_culledNPC[i];
            if (!IsOnScreen(npc))
            {
                npc.SetComponentActivityMask(this.GetMask(npc) & Instance.m_NPCDefaultMask[npc], true, false);
            }
        }
    }

    private bool IsOnScreen(NPC_Controller _npc)
    {
        // Any positive occlusion counts as off screen, whatever the direction.
        if(_npc.m_occlusion > 0)
            return false;
        
        Vector3 cameraForward = m_mainCameraTransform.forward.normalized;
        Vector3 NPCDirection = (_npc.transform.position - m_mainCameraTransform.position ).normalized;

        // Compares against the half-angle cosine: with 105°, an NPC 60° off axis gives 0.5 < 0.61
        // and is culled.
        if(Vector3.Dot(cameraForward, NPCDirection) > m_cullingAngleCos)
            return true;

        return false;
    }

    private NPC_Controller.ComponentActivityMask GetMask(NPC_Controller _npc)
    {
        if(_npc.m_occlusion > 0)
            return m_culledMask;
        return m_frustrumMask;
    }

    #endregion dynamic update

    #region public static functions

    /// <summary>
    /// True only while the NPC is in the visible list; false when there is no manager.
    /// </summary>
    public static bool IsVisible(NPC_Controller _npc)
    {
        if(Instance)
            return Instance.m_visibleNPC.Contains(_npc);
        return false;
    }

    public static void RefreshDefaultMask(NPC_Controller _npc, NPC_Controller.ComponentActivityMask _mask)
    {
        if(Instance)
        {
            Instance.m_NPCDefaultMask[_npc] = _mask;
        }
    }

    public static NPC_Controller.ComponentActivityMask GetDefaultMask(NPC_Controller _npc)
    {
        if(Instance && Instance.m_NPCDefaultMask.ContainsKey(_npc))
           return Instance.m_NPCDefaultMask[_npc];
        // All bits set when the NPC is unknown or no manager exists.
        return (NPC_Controller.ComponentActivityMask)(-1);
    }

	private void UpdateBehaviorTrees()
	{
		List<BehaviourTreeOwner> btList = m_BTTab[s_udpateIndex];

		// Every active group gains this frame's time, including the one about to tick, so its
		// trees read the full interval.
		for(int i = 0; i < m_loadBalanceDivisions; i++)
		{
			s_updateInterval[i] += Time.deltaTime;
		}

		for(int i = 0; i < btList.Count; i++)
		{
			btList[i].Tick();
		}


		// Cleared after ticking, so this group's next interval starts from zero.
		s_updateInterval[s_udpateIndex] = 0.0f;

		s_udpateIndex++;
		if(s_udpateIndex >= m_loadBalanceDivisions)
			s_udpateIndex = 0;
	}

	public static float GetBTDeltaTime()
	{
		if(Instance)
			return s_updateInterval[s_udpateIndex];
		
		return Time.deltaTime;
	}

	public static int GetFrameDivision()
	{
		if(Instance)
			return Instance.m_loadBalanceDivisions;
		// Without a manager every frame counts as a tick.
		return 1;
	}
	
	#endregion public static functions
}
