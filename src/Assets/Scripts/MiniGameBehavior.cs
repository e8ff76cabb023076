/*
 * Base for VR mini-games. It listens to VRInput click and cancel while enabled, a cancel
 * deactivates the game object, and any disable re-activates ToEnableOnCancel. Subclasses override
 * the callbacks and call the base OnEnable and OnDisable.
 */
using UnityEngine;
using VRStandardAssets.Utils;

public class MiniGameBehavior : MonoBehaviour {

    public GameObject ToEnableOnCancel;
    public VRInput input;

    protected virtual void OnEnable()
    {
        input.OnClick += OnClickCB;
        input.OnCancel += OnCancelCB;
    }


    protected virtual void OnDisable()
    {
        input.OnClick -= OnClickCB;
        input.OnCancel -= OnCancelCB;
        // This runs on every disable, not only one caused by cancel.
        if(ToEnableOnCancel != null)
            ToEnableOnCancel.SetActive(true);
    }


    protected virtual void OnClickCB()
    {

    }

    protected virtual void OnCancelCB()
    {
        gameObject.SetActive(false);
    }
}
