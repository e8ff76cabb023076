/*
 * Poses the NPC toward the blackboard's "PlayerHand" during late update. Each late update it holds
 * the give clip at m_givePercent and sets the chest clip's normalized time from m_chestCurve,
 * evaluated at the signed flat angle to the hand. The action ends after m_giveDuration seconds.
 * The handler is attached in OnExecute and detached in OnStop. OnStop also unparents the scene
 * object named "ParentPivot" and resets m_givePercent.
 */
using UnityEngine;
using HutongGames.PlayMaker;

using ParadoxNotion;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_Take : ActionTask
{
    public AnimationCurve m_giveAtCurve;
    public AnimationCurve m_chestCurve;
    public AnimationClip m_chestClip;
    public AnimationClip m_giveClip;
    public int m_giveLayer;
    public int m_chestLayer;
    [Range(0.01f, 1.0f)]
    public float m_givePercent;
    [Range(-3f, 3f)]
    public float m_tweak;

    public Vector3 euler;

    private NPC_Controller m_controller;
    private Transform m_playerHand;
    private float m_giveTimer;
    public float m_giveDuration = 3;

    [Tooltip("Angle value from 0 to 180")]
    public AnimationCurve m_givePercentPerAngle;

    protected override void OnExecute()
    {
        m_controller = blackboard.GetValue<NPC_Controller>("Controller");
        m_playerHand = blackboard.GetValue<Transform>("PlayerHand");
        m_giveTimer = m_giveDuration;

        // Subscribed here and removed in OnStop; without that removal the handler would keep
        // running after the action ends.
        ParadoxNotion.Services.MonoManager.current.onLateUpdate += OnLateUpdate;
    }

    protected override void OnStop()
    {
        ParadoxNotion.Services.MonoManager.current.onLateUpdate -= OnLateUpdate;
        GameObject parentObject = GameObject.Find("ParentPivot");
        // SetParent(null, true) keeps the object's world position while detaching it.
        parentObject.transform.SetParent(null, true);
        m_givePercent = 0;
    }

    private void OnLateUpdate()
    {
        // Play giving animation
        m_controller.m_animator.Play(m_giveClip.name, m_giveLayer, m_givePercent);


        // Get signed angle towards player hand
        Vector3 forward = m_controller.m_transform.forward;
        forward.y = 0;
        Vector3 right = m_controller.m_transform.right;
        right.y = 0;
        Vector3 controllerPos = m_playerHand.position - m_controller.m_transform.position;
        controllerPos.y = 0;

        // Vector3.Angle returns 0–180 degrees, and the value is negated when the hand lies to the
        // right. m_chestCurve therefore receives −180..180; for example, a hand 90° to the right
        // gives −90.
        float angle = Vector3.Angle(forward, controllerPos);
        float dotAngle = Vector3.Dot(right, controllerPos);
        if (dotAngle > 0.0f)
        {
            angle *= -1;
        }

        m_controller.m_animator.Play(m_giveClip.name, m_giveLayer, m_givePercent);
        m_controller.m_animator.Play(m_chestClip.name, m_chestLayer, m_chestCurve.Evaluate(angle));

        // With the default duration of 3, the action ends after about three seconds of late
        // updates.
        m_giveTimer -= deltaTime;
        if (m_giveTimer < 0)
        {
            EndAction(true);
        }
    }

}
