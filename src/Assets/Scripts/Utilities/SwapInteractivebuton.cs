/*
 * Drives the armchair's swap button: hovering enlarges it and plays a chair sound, and clicking
 * toggles item-selection mode on the half-hand and starts the chair's hub or map loading
 * animation. The button's mesh is hidden 0.4 s after start or after the inventory closes, and it
 * reappears when the inventory opens, with its collider enabled only 0.4 s later. While selection
 * mode is on and a new map is unlocked, a marker UI is shown and kept aligned to the button.
 */
using UnityEngine;
using System.Collections;

public class SwapInteractivebuton : MonoBehaviour {
	
	[SerializeField]
    private Armchair m_chair;
	/// <summary>
	/// Guards against repeated Over calls compounding the enlargement.
	/// </summary>
	private bool m_onOverOnOut = false;


	[SerializeField]
	[HideInInspector]
	private MeshRenderer m_meshRenderer;
	[SerializeField]
	[HideInInspector]
	private Collider m_collider;


	Coroutine m_hidingCoroutine;

	public Transform m_newUI;
    public Transform m_screenHolderUI;

	/// <summary>
	/// Scale before hovering; zero until the first hover.
	/// </summary>
	Vector3 m_scale = Vector3.zero;


    // Use this for initialization
    void Start () {
		VRStandardAssets.Utils.VRInteractiveItem interactiveItem = this.GetComponent<VRStandardAssets.Utils.VRInteractiveItem>();
		if (interactiveItem)
		{
			interactiveItem.OnClick += onSelect;

			interactiveItem.OnOver += onOver;
			interactiveItem.OnOut += onOut;

			GVRHalfHand.Instance.OnInventoryClose += ActionOnInventoryClose;
			GVRHalfHand.Instance.OnInventoryOpen += ActionOnInventoryOpen;

			// Subscribes and hides only when a VRInteractiveItem is present.
			m_hidingCoroutine = StartCoroutine(hideAfterPause());
		}
	}

	public void Update()
	{
		if (GVRHalfHand.Instance.m_modeIsItemSelection && SaveData.IsNewMapUnlocked())
        {
            if (m_newUI)
            {
                m_newUI.gameObject.SetActive(true);
                m_newUI.GetChild(0).gameObject.SetActive(true);
            }
            // Aligns the marker only at rest, when the scale matches the pre-hover value or no
            // hover has happened yet, so the marker's hover enlargement is kept until the button
            // shrinks back.
            if (m_newUI && ((m_scale - transform.localScale).sqrMagnitude < 0.001f || m_scale.sqrMagnitude < 0.001f))
            {
                m_newUI.position = transform.position;
                m_newUI.rotation = transform.rotation;
                m_newUI.localScale = m_screenHolderUI.localScale;
            }
        }
    }

    public void ActionOnInventoryClose()
    {
		if (gameObject.activeInHierarchy)
			m_hidingCoroutine = StartCoroutine(hideAfterPause());
	}

	public void ActionOnInventoryOpen()
    {
		// Cancels a pending hide so it cannot hide the mesh that is about to be shown.
		if (m_hidingCoroutine != null)
			StopCoroutine(m_hidingCoroutine);

        m_meshRenderer.enabled = true;
        m_collider.enabled = false;
		StartCoroutine( ActivationColmap() );
    }

	System.Collections.IEnumerator ActivationColmap()
	{
		yield return Yielders.Get( 0.4f );
		m_collider.enabled = true;
		if (GVRHalfHand.Instance.m_modeIsItemSelection && SaveData.IsNewMapUnlocked() && m_newUI)
		{
			m_newUI.gameObject.SetActive(true);
			m_newUI.GetChild(0).gameObject.SetActive(true);
		}
	}

    System.Collections.IEnumerator hideAfterPause()
    {
        yield return Yielders.Get(0.4f);
		m_meshRenderer.enabled = false;
        if (m_newUI)
        {
            m_newUI.gameObject.SetActive(false);
            m_newUI.GetChild(0).gameObject.SetActive(false);
        }
    }
  
    private void onOver()
    {
        if (!m_onOverOnOut)
        {
            m_onOverOnOut = true;
			
            m_scale = transform.localScale;
            // Widens x and z by 20% only: (1,1,1) becomes (1.2,1,1.2).
            Vector3 over = transform.localScale;
            over.x *= 1.2f;
            over.z *= 1.2f;
            transform.localScale = over;

            if (GVRHalfHand.Instance.m_modeIsItemSelection && SaveData.IsNewMapUnlocked() && m_newUI)
            {
                // The marker grows by the same factor; Update resets it once the button's scale is
                // restored.
                m_newUI.localScale *= 1.2f;
            }

            AkSoundEngine.PostEvent(m_chair.m_wwiseChairSelectID, this.gameObject);
    }
    }

    private void onOut()
    {
        if (m_onOverOnOut)
        {
            m_onOverOnOut = false;

            transform.localScale = m_scale;

        }
    }

    private void onSelect()
    {

        // The mode is toggled first, so the checks below see the new mode.
        GVRHalfHand.Instance.itemSelectionSwap();
		AkSoundEngine.PostEvent(m_chair.m_wwiseChairSwitchID, this.gameObject);

        // Leaving selection mode outside the scene named Labo plays the hub animation; every other
        // case plays the map animation.
        if (!GVRHalfHand.Instance.m_modeIsItemSelection)
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Labo")
                m_chair.PlayAnimationLoadHub();
            else
                m_chair.PlayAnimationLoadMaps();
        else
            m_chair.PlayAnimationLoadMaps();

        if (GVRHalfHand.Instance.m_modeIsItemSelection && SaveData.IsNewMapUnlocked())
        {
            if (m_newUI)
            {
                m_newUI.gameObject.SetActive(true);
                m_newUI.GetChild(0).gameObject.SetActive(true);
            }
        }
        else
        {
            if (m_newUI)
            {
                m_newUI.gameObject.SetActive(false);
                m_newUI.GetChild(0).gameObject.SetActive(false);
            }
        }
    }
}
