using System.Collections;
using UnityEngine;
using VRStandardAssets.Utils;

/// <summary>
/// A gaze button that opens a door. While it is clickable it shows the outline shader on hover. A
/// click plays the button and door-opening animations, closes the door after 10 s, and re-arms the
/// button 1 s later.
/// </summary>
public class DoorOpening : MonoBehaviour
{
    public Animator m_doorAnimator;
    public string m_doorOpeningAnim;
    public string m_doorClosingAnim;
    public string m_buttonAnim;

    private VRInteractiveItem m_vrInteractiveItem;
    private MeshRenderer m_meshRenderer;
    private Animator m_animator;
    private bool m_canInteract;

    public Shader m_defaultShader;
    public Shader m_outlineShader;

    private void Start()
    {
        m_vrInteractiveItem = GetComponent<VRInteractiveItem>();
        m_animator = GetComponent<Animator>();
        m_meshRenderer = GetComponent<MeshRenderer>();

        m_vrInteractiveItem.OnClick += handleClick;
        m_vrInteractiveItem.OnOver += handleOver;
        m_vrInteractiveItem.OnOut += handleOut;

        m_canInteract = true;
    }

    void handleClick()
    {
        // Unsubscribing ignores further clicks until CloseDoor subscribes again; m_canInteract
        // also keeps hover from showing the outline meanwhile.
        m_vrInteractiveItem.OnClick -= handleClick;
        m_canInteract = false;
        m_meshRenderer.material.shader = m_defaultShader;

        m_animator.Play(m_buttonAnim);
        m_doorAnimator.Play(m_doorOpeningAnim);

        StartCoroutine(CloseDoor());
    }

    void handleOver()
    {
        if (m_canInteract)
        {
            m_meshRenderer.material.shader = m_outlineShader;
        }
    }

    void handleOut()
    {
        // The shader resets on every gaze exit, even while the button cannot be used.
        m_meshRenderer.material.shader = m_defaultShader;
    }

    IEnumerator CloseDoor()
    {
        // The door stays open for 10 s, and then 1 s is allowed for the closing animation before
        // the button is re-armed.
        yield return Yielders.Get(10f);
        m_doorAnimator.Play(m_doorClosingAnim);
        yield return Yielders.Get(1f);
        m_vrInteractiveItem.OnClick += handleClick;
        m_canInteract = true;
    }
}
