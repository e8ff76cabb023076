/*
 * Drives the armchair that opens and closes with the hand's inventory. Start plays the closed
 * pose, subscribes to the hand's inventory events, spawns the speaker, and creates the two stanag
 * zones if the save data has them unlocked; OnDestroy unsubscribes. Opening sets an additive
 * animation on layer 1 from the player's head yaw, and closing eases that additive back to its
 * middle after a delay. The stanag methods route hits, exits and captures to whichever created
 * stanag matches, creating them on demand where needed.
 */
using System.Collections;
using UnityEngine;

public class Armchair : MonoBehaviour
{
    public GameObject       m_SpeakerRef;
    public GameObject       m_stanagRef;
	public Vector3[]		m_PEZPosition;

    [System.NonSerialized]
	public Stanag[]                 m_stanag;
	public Transform				m_ArmUITransform;
    public MeshRenderer             m_armchairMeshRenderer;
    private bool					m_updateArm = false;
	private Coroutine				m_coroutineAdditiveRestoration;

	// WWise
	[HideInInspector] 
	public uint						m_wwiseChairOpenID;								// Wwise 'Open' Event
	[HideInInspector] 
	public uint						m_wwiseChairCloseID;							// Wwise 'Close' Event
	[HideInInspector] 
	public uint						m_wwiseChairSwitchID;							// Wwise 'Switch' Event
	[HideInInspector] 
	public uint						m_wwiseChairSelectID;							// Wwise 'Select' Event
	[HideInInspector] 
	public uint						m_wwiseChairValidateID;							// Wwise 'Validate' Event
	[HideInInspector] 
	public uint						m_wwiseChairWrongID;							// Wwise 'Wrong' Event

	// Animation key
	[HideInInspector] [SerializeField]
	private int 					m_animHashOpen = 0;
	[HideInInspector] [SerializeField]				
	private int 					m_animHashOpened = 0;
	[HideInInspector] [SerializeField]				
	private int 					m_animHashOpenedHub = 0;
	[HideInInspector] [SerializeField]				
	private int 					m_animHashClose = 0;
	[HideInInspector] [SerializeField]				
	private int 					m_animHashCloseHub = 0;
	[HideInInspector] [SerializeField]				
	private int 					m_animHashClosed = 0;
	[HideInInspector] [SerializeField]				
	private int                     m_animHashAdditive = 0;

    [SerializeField,HideInInspector]
	private	Animator				m_animator;
	
	/// <summary>
	/// Normalized time of the additive layer-1 animation; 0.5 is the neutral middle.
	/// </summary>
	private float					m_additiveValue = 0.5f;
	
	private bool 					m_open = false;
	/// <summary>
	/// Set while the hub load animation is shown, which picks the hub variant of the close
	/// animation.
	/// </summary>
	private bool 					m_loadHubDisplayed = false;

	public Vector3					m_offsetSpeaker = Vector3.zero;

	/// <summary>
	/// Trigger and ray entries are tracked separately; a stanag's zone is exited only once both
	/// have left.
	/// </summary>
	private bool		m_stanagEnterByTrigger = false;
	private bool		m_stanagEnterByRay = false;

	void Start()
	{
		if(m_animator)
		{
			m_animator.Play(m_animHashClosed);
		}

		// The hand is looked up under the main camera's parent, the player rig.
		Transform cameraParent = Camera.main.transform.parent;

		GVRHalfHand hand = cameraParent.GetComponentInChildren<GVRHalfHand>();
        hand.OnInventoryOpen  += ActionOnInventoryOpen;
		hand.OnInventoryClose += ActionOnInventoryClose;

		TutorialManager.Instance.setSyntheticSource(gameObject);

		bool unlockPez = SaveData.IsPEZUnlocked();

		ActivePez(unlockPez);

		GameObject speaker = Instantiate(m_SpeakerRef, transform);
		speaker.transform.localPosition = m_offsetSpeaker;
		speaker.transform.localRotation = Quaternion.identity;

		// Layer 1 starts at the neutral additive pose.
		m_animator.Play(m_animHashAdditive, 1, 0.5f);
	}
	
	void OnDestroy()
	{
		if(Camera.main)
		{
			Transform cameraParent = Camera.main.transform.parent;
			if(cameraParent)
			{
				GVRHalfHand hand = cameraParent.GetComponentInChildren<GVRHalfHand>();
				if(hand)
				{
					hand.OnInventoryOpen  -= ActionOnInventoryOpen;
					hand.OnInventoryClose -= ActionOnInventoryClose;
				}
			}
		}
	}
	
	void ActionOnInventoryOpen()
	{
		// A running restoration would overwrite the new additive value.
		if(m_coroutineAdditiveRestoration != null)
			StopCoroutine(m_coroutineAdditiveRestoration);
		
		if (m_animator)
		{
			m_animator.Play(m_animHashOpen);
			// Camera forward projected on the rig's right and forward axes: Acos of the forward
			// part gives the head's angle from the rig forward, and the sign of the right part
			// gives its side.
			float angleX = Vector3.Dot(Camera.main.transform.forward, Camera.main.transform.parent.right);
			float angleZ = Vector3.Dot(Camera.main.transform.forward, Camera.main.transform.parent.forward);
			
			float dot   = Mathf.Acos(angleZ) * Mathf.Rad2Deg;
			float angle = dot;
			angle *= Mathf.Sign(angleX);
			
			// Maps -180..180 degrees to 1..0; a head turned 90 degrees toward rig right gives 0.5
			// - 90/360 = 0.25, facing straight gives 0.5.
			m_additiveValue = 0.5f - angle/360.0f;
			m_animator.Play(m_animHashAdditive, 1, m_additiveValue);
		}

		m_updateArm = true;
		AkSoundEngine.PostEvent(m_wwiseChairOpenID, gameObject);
		m_open = true;
		m_loadHubDisplayed = false;
	}
	
	void ActionOnInventoryClose()
	{
		m_updateArm = false;
		// Close sound and animation only play if the chair was opened; while paused it snaps to
		// the closed pose instead of animating.
		if(m_open)
		{
			if (m_animator)
			{
				if(!PauseMenu.Instance.m_paused)
				{
					if(m_loadHubDisplayed)
						m_animator.Play(m_animHashCloseHub);
					else
						m_animator.Play(m_animHashClose);
				}
				else
					m_animator.Play(m_animHashClosed);
			}

			AkSoundEngine.PostEvent(m_wwiseChairCloseID, gameObject);
		}
		
		// Started on every close, even when the chair was not open, and stopped by the next open.
		m_coroutineAdditiveRestoration = StartCoroutine(AfterClosedAnimation());
		
		m_open = false;
	}
	
	IEnumerator AfterClosedAnimation()
	{
		// Waits about a second for the close animation before easing back.
		yield return Yielders.Get(1.0f);
		
		float delai = 0.2f;
		while (delai > 0.0f)
		{
			// Blend factor 1 - 5 × delai rises from 0 to 1 as delai falls from 0.2 to 0, e.g. 0.5
			// at delai 0.1, so the last step lands on 0.5.
			m_additiveValue = Mathf.Lerp(m_additiveValue, 0.5f, (1.0f - 5.0f * delai));
			delai = Mathf.Max(0.0f, delai - Time.deltaTime);
			m_animator.Play(m_animHashAdditive, 1, m_additiveValue);
			
			// Yielding a plain value resumes the coroutine on the next frame.
			yield return false;
		}
	}

	public void ForceClosedInventory()
	{
		if (m_animator)
		{
			m_animator.Play(m_animHashClosed);
		}
	}

	public void PlayAnimationLoadHub()
	{
		m_animator.Play(m_animHashOpenedHub);
		m_loadHubDisplayed = true;
	}

	public void PlayAnimationLoadMaps()
	{
		m_animator.Play(m_animHashOpened);
		m_loadHubDisplayed = false;
	}
	
	public void ActivePez(bool _active)
	{
        // Stanags are only created when activating; deactivating before they exist does nothing.
        if(_active && m_stanag == null)
        {
            m_stanag = new Stanag[2];

            for (int i = 0; i < 2; i++)
			{
				GameObject stanagInstance = Instantiate(m_stanagRef, transform);
				stanagInstance.transform.localPosition = m_PEZPosition[i];
				m_stanag[i] = stanagInstance.GetComponent<Stanag>();
            }
        }

		if (m_stanag != null)
		{
            foreach(Stanag stanagCur in m_stanag)
                stanagCur.gameObject.SetActive(_active);
		}
	}
	
	/// <summary>
	/// Returns true when collisionGO is one of the stanags, whether or not the entry succeeded, and
	/// _enterSucceed reports acceptance. Returns false for any other object and when the held item,
	/// or a chameleon gun's loaded munition, matches AIUtils.IsToy or AIUtils.IsRabbid.
	/// </summary>
	public bool StanagEnter(GameObject collisionGO, bool _trigger, out bool _enterSucceed)
	{
		_enterSucceed = false;
		// Does the stanag exist ?
        if (m_stanag != null)
        {
            foreach(Stanag stanagCur in m_stanag)
            {
                if (collisionGO == stanagCur.gameObject)
                {
                    GameObject toBeCaptured = GVRHalfHand.Instance.m_grabbedObject;
                    if (AIUtils.IsToy(toBeCaptured) || AIUtils.IsRabbid(toBeCaptured))
                        return false;

                    if (_trigger)
                    {
                        m_stanagEnterByTrigger = true;

                        // For a tool, a chameleon gun with a projectile offers its munition;
                        // otherwise the tool itself enters, but only if grabbing it is allowed.
                        if (AIUtils.IsTool(toBeCaptured))
                        {
                            // Pointing trashh
                            itemChameleonGun chameleon = toBeCaptured.GetComponent<itemChameleonGun>();
                            if (chameleon && chameleon.HasProjectile())
                            {
                                // Check if there is a munition before checking
                                toBeCaptured = chameleon.CurrentMunition;
                                if (AIUtils.IsToy(toBeCaptured) || AIUtils.IsRabbid(toBeCaptured))
                                    return false;

                                _enterSucceed = stanagCur.enterZone(toBeCaptured);
                            }
                            
                            // Pointing tool
                            else if (GVRHalfHand.Instance.m_grabbedUsableItem.IsGrabAllowed())
                            {
                                _enterSucceed = stanagCur.enterZone();
                            }
                        }
                        
                        // Everything else
                        else
                        {
                            _enterSucceed = stanagCur.enterZone(toBeCaptured);
                        }
                    }
                    else
                    {
                        m_stanagEnterByRay = true;

                        if (AIUtils.IsTool(toBeCaptured))
                        {
                            // Pointing trash
                            itemChameleonGun chameleon = toBeCaptured.GetComponent<itemChameleonGun>();
                            if (chameleon && chameleon.HasProjectile())
                            {
                                // Check if there is a munition before checking
                                toBeCaptured = chameleon.CurrentMunition;
                                if (AIUtils.IsToy(toBeCaptured) || AIUtils.IsRabbid(toBeCaptured))
                                    return false;

                                // On a ray hit the munition is reported as accepted without
                                // calling enterZone.
                                _enterSucceed = true;
                            }
                            
                            // Pointing tool
                            else if (GVRHalfHand.Instance.m_grabbedUsableItem.IsGrabAllowed())
                            {
                                _enterSucceed = stanagCur.enterZone();
                            }
                        }
                        
                        // Everything else
                        else
                        {
                            _enterSucceed = stanagCur.enterZone(toBeCaptured);
                        }
                    }

                    return true;
                }
            }
        }
		
		return false;
	}
	
	public bool StanagExit(GameObject collisionGO, bool _trigger)
	{
		if (m_stanag != null)
		{
            foreach(Stanag stanagCur in m_stanag)
            {
                if (collisionGO == stanagCur.gameObject)
                {
                    if (_trigger)
                        m_stanagEnterByTrigger = false;
                    else
                        m_stanagEnterByRay = false;
                    

                    // Exit only once neither the trigger nor the ray still reports this stanag.
                    if(!m_stanagEnterByRay && !m_stanagEnterByTrigger)
                    {
                        stanagCur.exitZone();
                    }

                    return true;
                }
            }
		}
		
		return false;
	}
	
	/// <summary>
	/// With an object, offers it to each stanag until one captures it; with null, takes the first
	/// item a stanag hands back into itemInStanag. Returns false, with itemInStanag null, when
	/// nothing matched.
	/// </summary>
	public bool CaptureItem(GameObject _obj, ref GameObject itemInStanag)
	{
		bool captureSucceed = false;
        itemInStanag = null;

        if (m_stanag != null)
        {
            foreach(Stanag stanagCur in m_stanag)
            {
                if(_obj)
                {
                    captureSucceed = stanagCur.captureItem(_obj);
                    if(captureSucceed)
                        return true;
                }
                else
                {
                    itemInStanag = stanagCur.catchItem();
                    if(itemInStanag)
                        return true;
                }
            }
        }
		return captureSucceed;
	}
	
	/// <summary>
	/// Makes sure the stanags exist, then shows or hides the chair together with them.
	/// </summary>
	public void SetActive(bool _active)
	{
        if (m_stanag == null)
        {
            ActivePez(true);
        }

		gameObject.SetActive(_active);
        foreach(var stanagCur in m_stanag)
            stanagCur.gameObject.SetActive(_active);


	}

    /// <summary>
    /// Creates the stanags if needed, then forwards the flag to each.
    /// </summary>
    public void EnableStanag(bool _set)
    {
        if (m_stanag == null)
        {
            ActivePez(true);
        }

        for (int i = 0; i < m_stanag.Length; i++)
        {
            m_stanag[i].EnableStanag(_set);
        }
    }

    public MeshRenderer getChairRenderer()
    {
        return m_armchairMeshRenderer;
    }
}
