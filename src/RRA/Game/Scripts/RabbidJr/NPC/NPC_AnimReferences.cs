/*
 * Serializable holders for references. One holds the NPC's rig transforms, such as the head bone
 * the ear controller reads. The other holds one additive animation entry per controlled axis,
 * which actions reach through the controller's animation config.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[System.Serializable]
public class NPC_AnimReferences
{
    public Transform[] m_eventPositions;
    public Transform m_root;
    public Transform m_headBone;
    public Transform m_snapBone;
    public Transform m_handSnap;
}

[System.Serializable]
public class RabbidAdditiveAnimations
{
    public AdditiveAnimation m_lookAtH;
    public AdditiveAnimation m_lookAtV;
    public AdditiveAnimation m_chestH;
    public AdditiveAnimation m_chestV;
    public AdditiveAnimation m_earsH;
    public AdditiveAnimation m_tilt;
    public AdditiveAnimation m_eyeH;
    public AdditiveAnimation m_eyeConvergenceH;
    public AdditiveAnimation m_eyeV;
    public AdditiveAnimation m_eyeAnim;
}
