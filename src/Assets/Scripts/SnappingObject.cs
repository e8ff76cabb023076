/*
 * Lets a caught object be dropped onto a snap target. Catch parents it to CatchPosition and turns
 * on the orientator. While gaze is over m_snapItem, a coroutine checks axis alignment and distance
 * to SnapPosition after each frame. When both pass, it highlights the snap renderer. Once touch is
 * released, it unparents the object and places it exactly on SnapPosition. Uncatch returns the
 * object to its first parent and disables the component.
 */
using UnityEngine;
using System;
using System.Collections;

using VRStandardAssets.Utils;
using VRStandardAssets.Shooting;
using VRStandardAssets.Common;
using Extensions;

public class SnappingObject : MonoBehaviour {

    public Transform CatchPosition, SnapPosition;

    [SerializeField, Range(0f,1f)]
    public float snapFactor = 0.5f;

    [SerializeField, Range(0f, 1f)]
    public float unsnapFactor = 0.2f;

    public VRInteractiveItem m_snapItem;
    public MeshRenderer m_snapRenderer;
    public Material m_snapHighLight, m_snapNormal;

    public float m_minDistance;

    public ControllerOrientation orientator;

    public AnimationCurve values;

    public Direction dir;

    public bool m_caught;
    Transform m_initParent;

    public bool snapped;

    bool m_overSnapItem, m_canSnap;

    /// <summary>
    /// If gaze is already over the item when enabled, no new over event will arrive, so the check
    /// is started directly.
    /// </summary>
    void OnEnable()
    {
        m_snapItem.OnOver += OverCB;
        m_snapItem.OnOut += OutCB;
        if (m_snapItem.IsOver)
        {
            OverCB();
        }
    }

    void OnDisable()
    {
        m_snapItem.OnOver -= OverCB;
        m_snapItem.OnOut -= OutCB;
        // Ends the check loop and clears the flag so a later enable starts from scratch.
        StopAllCoroutines();
        m_overSnapItem = false;
    }

    void OutCB()
    {
        m_overSnapItem = false;
    }

    void OverCB()
    {
        m_overSnapItem = true;
        // The loop ends on its own after an out event clears the flag.
        StartCoroutine(CheckSnapping());
    }

    IEnumerator CheckSnapping()
    {
        while (m_overSnapItem)
        {
            yield return Yielders.EndOfFrame;
            // dir chooses which local axis of the object must line up with the same axis of
            // SnapPosition.
            var forward = dir == Direction.Forward ? transform.forward : (dir == Direction.Right ? transform.right : transform.up);
            var targetForward = dir == Direction.Forward ? SnapPosition.forward : (dir == Direction.Right ? SnapPosition.right : SnapPosition.up);

            // Appends one distance sample per frame to the curve, keyed by time, for as long as
            // gaze stays over the item.
            values.AddKey(Time.time, (transform.position - SnapPosition.position).magnitude);

            // Uses the absolute dot product, so opposite facing also counts. A snapFactor of 0.5
            // accepts axes within about 60 degrees of parallel or anti-parallel. Once snapped,
            // this is false, so the highlight is removed below.
            if (!snapped && Mathf.Abs(Vector3.Dot(forward, targetForward)) > snapFactor && (transform.position - SnapPosition.position).magnitude < m_minDistance)
            {
                if(!m_canSnap)
                {
                    m_canSnap = true;
                    m_snapRenderer.material = m_snapHighLight;
                }

                // While the touchpad is still touched the object only stays highlighted. Releasing
                // it performs the snap.
                if (!VRInput.Instance.IsTouching())
                {
                    orientator.enabled = false;
                    snapped = true;
                    transform.parent = null;
                    transform.position = SnapPosition.position;
                    transform.rotation = SnapPosition.rotation;
                }

                // Skips the un-highlight step for frames where snapping is possible.
                continue;
            }

            if(m_canSnap)
            {
                m_canSnap = false;
                m_snapRenderer.material = m_snapNormal;
            }
        }
    }

    /// <summary>
    /// Only the first call records the parent, so Uncatch always returns the object to where it
    /// started. SetParent with false keeps local values, then the position is zeroed under the
    /// catch point. Re-enabling is needed because Uncatch disables the component.
    /// </summary>
    public void Catch()
    {
        if (m_initParent == null)
        {
            m_initParent = transform.parent;
        }

        transform.SetParent(CatchPosition, false);
        transform.localPosition = Vector3.zero;
        enabled = true;
        orientator.enabled = true;
        snapped = false;
        m_caught = true;
    }

    /// <summary>
    /// If Catch never ran, m_initParent is null and the object moves to the scene root with an
    /// identity local transform.
    /// </summary>
    public void Uncatch()
    {
        transform.SetParent(m_initParent, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        orientator.enabled = false;
        m_caught = false;
        enabled = false;
    }
}
