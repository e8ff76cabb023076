/*
 * Base for gaze-driven VR menu buttons. While enabled, it listens to the interactive item's over,
 * out and click events: over shows the highlight material and text colour, out restores the
 * resting look, and rollover and click post audio events by stored ID. Subclasses override the
 * click callback and call the base to keep its sound. A button can also act as a checkbox whose
 * checked state drives press and release animations.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MenuItemBase : MonoBehaviour
{
    public VRInteractiveItem m_item;
    public Renderer m_renderer;
    public TextMesh m_buttonText;
    public Color m_textColorHL;
    public Material m_highLightMaterial;
    public Material m_normalMaterial;
    public bool m_hideInRelease;

    Material m_checkedMaterial;

    [HideInInspector][SerializeField] uint m_rolloverID = 0;
    [HideInInspector][SerializeField] uint m_validateID = 0;
    [HideInInspector][SerializeField] Color m_textColor;

    bool m_checkbox = false;
    bool m_checkedState = false;

    int m_pressAnimHash;
    int m_releaseAnimHash;
    Animator m_buttonAnimator;

    /// <summary>
    /// Must run before setCheck or releaseCheck, since both use the animator and hashes set here;
    /// the checked material is whatever the highlight material is at this call.
    /// </summary>
    public void setIsCheckBox()
    {
        m_checkbox = true;
        m_checkedMaterial = m_highLightMaterial;
        m_buttonAnimator = GetComponent<Animator>();

        m_pressAnimHash = Animator.StringToHash("Press");
        m_releaseAnimHash = Animator.StringToHash("Release");
    }

    public bool getCheck()
    {
        return m_checkedState;
    }

    public void setCheck()
    {
        // The press trigger fires only on an unchecked-to-checked change, so repeated calls don't
        // replay it.
        if (!m_checkedState)
        {
            m_buttonAnimator.SetTrigger(m_pressAnimHash);
        }

        m_checkedState = true;
        ResetMaterial();
    }

    public void releaseCheck()
    {
        if(m_checkedState)
        {
            m_buttonAnimator.SetTrigger(m_releaseAnimHash);
        }
        
        m_checkedState = false;
        ResetMaterial();
    }

	protected virtual void OnEnable()
	{
        if (m_hideInRelease)
        {
            gameObject.SetActive(false);
            m_buttonText.gameObject.SetActive(false);
        }

		m_item.OnOver += OnOverCallback;
		m_item.OnOut += OnOutCallback;
		m_item.OnClick += OnClickCallback;
	}


	protected virtual void OnDisable()
	{
		m_item.OnOver -= OnOverCallback;
		m_item.OnOut -= OnOutCallback;
		m_item.OnClick -= OnClickCallback;
	}
	
    protected virtual void OnClickCallback()
    {
		AkSoundEngine.PostEvent(m_validateID, gameObject);
    }

    public void ResetMaterial()
    {
        // A checked box rests on the checked material, so it stays highlighted after the pointer
        // leaves.
        if (m_checkedState)
        {
            m_renderer.material = m_checkedMaterial;
        }
        else
        {
            m_renderer.material = m_normalMaterial;
        }

        if (m_buttonText != null)
        {
            m_buttonText.color = m_textColor;
        }
    }

    protected virtual void OnOutCallback()
    {
        ResetMaterial();
    }

    protected virtual void OnOverCallback()
    {
		AkSoundEngine.PostEvent(m_rolloverID, gameObject);
		m_renderer.material = m_highLightMaterial;
        if(m_buttonText != null)
        {
            m_buttonText.color = m_textColorHL;
        }
    }
}
