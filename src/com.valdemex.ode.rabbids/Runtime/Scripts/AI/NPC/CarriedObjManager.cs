/*
 * Carries an object in an NPC's hand: Init stores the object's start pose and its offset inside
 * the hand. Each OnLateUpdate call copies the snap bone onto the hand snap, blends the object
 * toward it, parents it once the blend ends, and records the per-call movement in m_direction.
 * m_animRefs must be set before OnLateUpdate runs.
 */
using UnityEngine;

public class CarriedObjManager
{
    public const float c_frameToBlend = 4f;

    public Vector3 m_direction;
    public NPC_AnimReferences m_animRefs;
    public bool m_enabled;

    private Transform m_carriedTr;
    private Vector3 m_offset;
    private Quaternion m_orientation;
    private Vector3 m_initPos;
    private Quaternion m_initRot;
    private Vector3 m_lastPos;
    private float m_frame;

    public void Init(Transform _carriedTr, Transform _pivot)
    {
        m_enabled = true;
        m_carriedTr = _carriedTr;
        m_frame = 1;

        if (_pivot != m_carriedTr)
        {
            m_offset = _pivot.localPosition;
            m_orientation = _pivot.localRotation;
        }
        else
        {
            m_offset = Constant.Vector3.zero;
            m_orientation = Constant.Quaternion.identity;
        }

        m_initPos = m_carriedTr.position;
        m_initRot = m_carriedTr.rotation;
    }
    public void OnLateUpdate()
    {
        m_animRefs.m_handSnap.position = m_animRefs.m_snapBone.position;
        m_animRefs.m_handSnap.rotation = m_animRefs.m_snapBone.rotation;

        // m_frame goes from 1 to 4, giving lerp factors 0.25, 0.5, 0.75 and 1; at 4 the object is
        // parented with its final local pose, and later calls skip this block.
        if (m_frame <= c_frameToBlend)
        {
            m_carriedTr.rotation = Quaternion.Lerp(m_initRot, m_animRefs.m_snapBone.rotation * m_orientation, m_frame / c_frameToBlend);
            m_carriedTr.position = Vector3.Lerp(m_initPos, m_animRefs.m_handSnap.TransformPoint(m_offset), m_frame / c_frameToBlend);

            if (m_frame == c_frameToBlend)
            {
                m_carriedTr.parent = m_animRefs.m_handSnap;
                m_carriedTr.localPosition = m_offset;
                m_carriedTr.localRotation = m_orientation;
            }
        }

        // m_lastPos starts at zero, so the first direction equals the object's position.
        m_direction = m_carriedTr.position - m_lastPos;
        m_lastPos = m_carriedTr.position;
        m_frame++;
    }
}
