/*
 * Base behaviour for hand-held inventory tools: it shows or hides the tool's meshes on ShowEvent
 * and forwards GrabEvent to subclasses. It also plays press and release clips and Wwise sounds,
 * and accumulates playtime while grabbed. Start calls initialisation, which finds the GVRHalfHand
 * under the camera rig, follows its inventory open and close events and subscribes input;
 * OnDestroy undoes both. While the inventory is open m_activationDisable is set and isActionActive
 * reports false.
 */
using System;
using UnityEngine;
using VRStandardAssets.Utils;
using MallMiniGame;
using System.Collections.Generic;
using System.Collections;

public class usableItem : GameplayEventSystem
{
    public InventoryTools m_toolType;

    public string playOnActive;
    public string playOnInactive;
    public string playOnPress;
    public string playOnRelease;
    public AnimationClip m_opening;
    public AnimationClip m_closing;

    [WwiseID]
    [SerializeField]
    private string m_Sfx_Pliers_Grab;

    [SerializeField]
    [WwiseID]
    private string m_Sfx_Pliers_Hit_Empty;

    [WwiseID]
    [SerializeField]
    private string m_Sfx_Pliers_Hit_Stop;

    [WwiseID]
    [SerializeField]
    private string m_Sfx_Pliers_Move;

    [NonSerialized]
    public GVRHalfHand m_remoteScript;

    List<MeshRenderer> m_meshRenderer;
    protected bool m_show;
    protected bool m_initialised;
    private bool m_alreadyRegistred;
    protected float m_timeUsed;
    protected bool m_grabbed;

    public bool m_useLineRenderer;
    public bool m_useReticule;

    // sound management
    protected bool m_isGrabTool;

    public static event Action<bool> OnDropObjectEvent;

    /// To be overriden when an item grab condition is required
    public virtual bool IsGrabAllowed()
    {
        return true;
    }

    void Start()
    {
        initialisation();

        // Events are added to the clip assets at 0.23 s and 0.19 s and call OnOpeningEnd and
        // OnClosingEnd by name on this object.
        AnimationEvent evtOpening = new AnimationEvent();
        evtOpening.functionName = "OnOpeningEnd";
        evtOpening.time = 0.23f;
        m_opening.AddEvent(evtOpening);

        AnimationEvent evtClosing = new AnimationEvent();
        evtClosing.functionName = "OnClosingEnd";
        evtClosing.time = 0.19f;
        m_closing.AddEvent(evtClosing);

        // Enables the pliers sounds and the delayed grab check in HandlePress and HandleRelease.
        m_isGrabTool = true;
    }

    protected void initialisation()
    {
        // Records that the remote events were subscribed, so OnDestroy only removes handlers that
        // were added.
        m_initialised = true;

        m_active = false;
        m_show = true;
        m_animation = GetComponent<Animation>();
        m_activationDisable = false;

        Transform parent = Camera.main.transform.parent;
        // The hand script is searched under the main camera's parent and must be found for the
        // subscriptions below.
        m_remoteScript = parent.GetComponentInChildren<GVRHalfHand>();
        m_remoteScript.OnInventoryOpen += ActionOnInventoryOpen;
        m_remoteScript.OnInventoryClose += ActionOnInventoryClose;

        RegisterEvents();
    }

    protected virtual void OnEnable ()
    {
        // Listening Set/Get value feature
        if (!m_alreadyRegistred)
        {
            m_alreadyRegistred = true;
            RegisterListener<ShowEvent>(OnShowEvent);
            RegisterListener<GrabEvent>(OnGrabEvent);
        }

        // OnDisable clears this list, so it is rebuilt from the current children on every enable.
        if (m_meshRenderer == null || m_meshRenderer.Count == 0)
        {
            m_meshRenderer = new List<MeshRenderer>();

            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in meshRenderers)
            {
                m_meshRenderer.Add(meshRenderer);
            }

            MeshRenderer parentMeshRenderer = GetComponent<MeshRenderer>();
            if (parentMeshRenderer)
            {
                m_meshRenderer.Add(parentMeshRenderer);
            }
        }
	}

    protected virtual void OnDisable ()
    {
        m_meshRenderer.Clear();
    }

    protected virtual void OnDestroy()
    {
        // a tool not held saved its playtime when dropped; one never taken has not loaded it
        if (m_grabbed)
            SaveData.UpdateToolPlaytime(m_toolType, m_timeUsed);
        UnregisterEvents();
        if (m_initialised)
        {
            m_remoteScript.OnInventoryOpen -= ActionOnInventoryOpen;
            m_remoteScript.OnInventoryClose -= ActionOnInventoryClose;
        }
    }

    protected virtual void Update()
    {
        // Playtime grows only while the tool is grabbed.
        if (m_grabbed)
        {
            m_timeUsed += Time.deltaTime;
        }
    }

    // event is triggered at the frame where the animation finish to play
    public void OnOpeningEnd(AnimationEvent _evt)
    {
        if (gameObject.activeInHierarchy)
        {
            AkSoundEngine.PostEvent(m_Sfx_Pliers_Hit_Stop, gameObject);
        }
    }

    // event is triggered at the frame where the animation finish to play
    public void OnClosingEnd(AnimationEvent _evt)
    {
        // The empty-hit sound plays only while the hand's grabbed object counts as a tool and this
        // object is active.
        if (AIUtils.IsTool(GVRHalfHand.Instance.m_grabbedObject) && gameObject.activeInHierarchy)
        {
            AkSoundEngine.PostEvent(m_Sfx_Pliers_Hit_Empty, gameObject);
        }
    }


    public virtual void use()
    {
        // Each call toggles the state and plays the matching clip; without an Animation component
        // only the flag flips.
        m_active = !m_active;

        if (m_animation != null)
        {
            if (m_active == true)
            {
                m_animation.Play(playOnActive);
            }

            else
            {
                m_animation.Play(playOnInactive);
            }
        }
    }

    public virtual void ActionOnInventoryOpen()
    {
        m_activationDisable = true;

        // Only the tool currently held is forced inactive with its inactive clip; others just have
        // activation blocked.
        if (m_remoteScript.m_grabbedObject == gameObject)
        {
            if (m_active == true)
            {
                m_active = false;
                if (m_animation != null)
                {
                    m_animation.Play(playOnInactive);
                }
            }
        }
    }

    public virtual void ActionOnInventoryClose()
    {
        m_activationDisable = false;
    }

    protected bool isActionActive()
    {
        if (m_activationDisable == true)
            return false;
        else
            return true;
    }

    public void OnShowEvent(GameplayEvent _event)
    {
        ShowEvent sevent = (ShowEvent)_event;

        bool _show = sevent.m_show;

        showItem(_show);
    }

    public void OnGrabEvent(GameplayEvent _event)
    {
        GrabEvent sevent = (GrabEvent)_event;

        OnGrabEvent(sevent.m_sender, sevent.m_take);
        // Raised after the subclass handler, passing the take flag so listeners can tell a grab
        // from a drop.
        OnDropObjectEvent.Fire(sevent.m_take);
    }

    public virtual void OnGrabEvent (GameObject _who, bool _takeOrDrop)
    {}

    void HandlePress()
    {
        if (m_animation != null && !string.IsNullOrEmpty(playOnPress))
        {
            m_animation.Play(playOnPress);
        }

        if(m_isGrabTool && gameObject.activeInHierarchy)
        {
            AkSoundEngine.PostEvent(m_Sfx_Pliers_Move, gameObject);
        }
        if (m_isGrabTool)
        {
            // Runs on the hand object and waits a frame, because the hand sets its grabbed object
            // during that press.
            GVRHalfHand.Instance.StartCoroutine(CheckGrabSucces());
        }
    }

    IEnumerator CheckGrabSucces()
    {
        // Wait for 1 frame due to set grabbed object performed in remote script
        yield return null;

        // Grab sound plays when, one frame after the press, the hand's grabbed object is not a
        // tool.
        if (!AIUtils.IsTool(GVRHalfHand.Instance.m_grabbedObject))
        {
            AkSoundEngine.PostEvent(m_Sfx_Pliers_Grab, gameObject);
        }
    }

    void HandleRelease()
    {
        if (m_animation != null && !string.IsNullOrEmpty(playOnRelease))
        {
            m_animation.Play(playOnRelease);
        }

        if (m_isGrabTool && gameObject.activeInHierarchy)
        {
            AkSoundEngine.PostEvent(m_Sfx_Pliers_Move, gameObject);
        }
    }

    protected bool m_registered;
    protected VRInput m_Input;
    void RegisterEvents()
    {
        // Guard so handlers are not added twice.
        if (m_registered)
            return;

        m_registered = true;

        m_Input = VRInput.Instance;
        // With the emulator, press and release come from OnTouch and OnRelease, otherwise from
        // OnDown and OnUp; UnregisterEvents reads the same flag, so it removes the matching pair
        // only if the flag is unchanged.
        if (GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnTouch += HandlePress;
        }
        else
        {
            m_Input.OnDown += HandlePress;
        }

        if (GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnRelease += HandleRelease;
        }
        else
        { 
            m_Input.OnUp += HandleRelease;
        }
    }
    
    void UnregisterEvents()
    {
        if (!m_registered)
            return;

        m_registered = false;

        if (GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnTouch -= HandlePress;
        }
        else
        {
            m_Input.OnDown -= HandlePress;
        }

        if (GVRHalfHand.Instance.m_emulatorActive)
        {
            m_Input.OnRelease -= HandleRelease;
        }
        else
        {
            m_Input.OnUp -= HandleRelease;
        }
    }

    public virtual void showItem(bool _show)
    {
        // Only renderers cached in OnEnable are toggled; colliders and scripts keep running while
        // hidden.
        if (_show)
        {
            m_show = true;

            // enable all children
            foreach (var ren in m_meshRenderer)
            {
                ren.enabled = true;
            }
        }
        else
        {
            m_show = false;

            // disable all children
            foreach (var ren in m_meshRenderer)
            {
                ren.enabled = false;
            }
        }
    }

    bool m_active;
    Animation m_animation;
    bool m_activationDisable;

    public bool m_userIsPlayer = true;

}
