/*
 * Drives the horizontal additive ear animation so the ears point toward the blackboard's
 * "PlayerPos" transform. On each tick, UpdateEars measures the flat angle between the head bone's
 * forward and the direction to the target, turns it into a weight through a 0–1 curve, and holds
 * the ear state at a normalized time derived from both. After that the InteractionConfig is
 * ticked. When an OrganicSoundEvent arrives, a coroutine keeps refreshing m_earAnimWeight and the
 * ears for the config's length. The event listener is registered in OnExecute and removed in
 * OnStop.
 */
using UnityEngine;
using System.Collections;

using HutongGames.PlayMaker;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_EarController : ActionTask
{
    public const float c_horizontalNeckSpeed = 2.0f;

    // Speaker Ears additive
    public float m_earWeight;
    public float m_earAnimWeight;
    public float m_horizontalEar;

    public bool m_enable = false;


    public AnimationCurve m_weightPerAngle;
    [SerializeField]
    [HideInInspector]
    private AnimationCurve m_weightPerPercent;

    private NPC_Controller m_controller;



    public InteractionConfig m_config;

    private Transform m_earTarget;
    private NPC_AnimReferences m_refs;
    private AdditiveAnimation m_earAnim;
    private bool m_animating;

    /// <summary>
    /// Rebuilds m_weightPerPercent from m_weightPerAngle with each key time divided by 180. A curve
    /// authored in degrees (0–180) can then be sampled with the 0–1 value that GetPercentAngle
    /// returns; for example, a key at 90 becomes 0.5.
    /// </summary>
    public override void OnValidate(ITaskSystem ownerSystem)
    {
        if (m_weightPerAngle != null && m_weightPerAngle.keys != null)
        {
            m_weightPerPercent = new AnimationCurve(m_weightPerAngle.keys);
            // AnimationCurve.keys returns a copy, so the edited array has to be assigned back
            // afterwards.
            Keyframe[] keys = m_weightPerPercent.keys;
            for (int i = 0; i < keys.Length; ++i)
            {
                keys[i].time /= 180.0f;
            }
            m_weightPerPercent.keys = keys;
        }
    }

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_earTarget = blackboard.GetValue<Transform>("PlayerPos");

        m_refs = m_controller.m_animRefs;
        m_earAnim = m_controller.m_animConfig.m_additiveAnims.m_earsH;

        EventManager.Instance.RegisterListener(typeof(OrganicSoundEvent), OnSoundPlayed);
    }

    protected override void OnUpdate()
    {
        UpdateEars();
        m_config.Update();
    }

    protected override void OnStop()
    {
        EventManager.Instance.UnregisterListener(typeof(OrganicSoundEvent), OnSoundPlayed);
    }

    private void OnSoundPlayed(GameplayEvent _event)
    {
        // Sounds are ignored while a playback coroutine runs, so overlapping events never start a
        // second one.
        if (!m_animating)
        {
            StartCoroutine(PlayAnim(m_config.GetLength()));
        }
    }

    private IEnumerator PlayAnim(float time)
    {
        m_animating = true;
        float timer = 0.0f;
        while(timer < time)
        {
            yield return WaitForTick();
            timer += deltaTime;

            m_earAnimWeight = m_config.GetEarWeight();
            UpdateEars();
        }

        m_animating = false;
    }

    private void UpdateEars()
    {
        Vector3 headPos = m_refs.m_headBone.position;
        Vector3 headForward = m_refs.m_headBone.forward;
        Vector3 planarForward = headForward;
        planarForward.y = 0;
        planarForward.Normalize();
        Vector3 right = m_refs.m_headBone.right;
        right.y = 0;
        Vector3 dirToTarget = m_earTarget.position - headPos;
        dirToTarget.y = 0;
        dirToTarget.Normalize();
        float toTargetPercent = GetPercentAngle(planarForward, dirToTarget);

        // When m_enable is false, the curve weight is scaled by the config's ear weight; when it
        // is true, the raw curve value is used.
        if (!m_enable)
        {
            m_earWeight = m_weightPerPercent.Evaluate(toTargetPercent) * m_config.GetEarWeight();
        }
        else
        {
            m_earWeight = m_weightPerPercent.Evaluate(toTargetPercent);
        }

        float horizontalDot = Vector3.Dot(right, dirToTarget);
        // A positive dot means the target lies to the head's right. The percent is negated in that
        // case, so right gives a negative value and left a positive one.
        if (horizontalDot > 0.0f)
        {
            toTargetPercent *= -1;
        }

        // Rescale turning
        m_horizontalEar = Mathf.Clamp((toTargetPercent * 2 * m_earWeight) * 0.5f + 0.5f, 0.01f, 1.0f);

        // The ear state is played at that normalized time, so it acts as a pose that is scrubbed
        // each call rather than an animation left to run.
        m_controller.m_animator.Play(m_earAnim.m_hash, m_earAnim.m_layer, m_horizontalEar);
    }


    // Get Percentage Angle Between 0 -> 1
    private float GetPercentAngle(Vector3 from, Vector3 to)
    {
        // The dot product is clamped before Acos because normalized vectors can give values
        // slightly outside −1..1. Dividing by π maps 0–180° onto 0–1, so perpendicular vectors
        // give 0.5.
        return Mathf.Acos(Mathf.Clamp(Vector3.Dot(from, to), -1.0f, 1.0f)) / Mathf.PI;
    }
}
