/*
 * Behavior-tree action for a rabbid reacting to a hit. On start it reads the HitEvent from the
 * blackboard and clears the targeting, anger and stealing flags. It also frees the shared stealing
 * slot if this NPC held it, and plays the animation GetAnim picks for the hit type. It ends in one
 * of three ways: on the Hit_Stop animation marker for projectile hits other than Burst, after the
 * corn-hit timeout, or after a fixed delay for non-projectile hits. OnStop clears HitRabbid and
 * sets BackMall for the next branch.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Rabbid")]
public class BTAction_HitRabbid : ActionTask
{
    public string[] animHitNames;
    private NPC_Controller npcController;
    private GameObject carriedObject;
    private HitEvent hitEvent;
    private HitEvent.HitType hitType;
    private float dellay;
    
    public float tommyGunEndHitTimeOut = 0.45f;
    public float dellayBackSceneIngredientHit = 0.4f;
    protected override void OnExecute()
    {
        npcController = blackboard.GetValue<NPC_Controller>("Controller");
        carriedObject = blackboard.GetValue<GameObject>("CarriedObject");
        hitEvent = blackboard.GetValue<HitEvent>("HitEvent");
        hitType = hitEvent.m_hitType;

        blackboard.SetValue("TargetObject", null);
        blackboard.SetValue("Mad", false);
        blackboard.SetValue("EatIngredient", false);
        blackboard.SetValue("StealIngredient", false);
        // The static slot is shared by every BTAction_Mall, so it is released here only when the
        // hit rabbid is the one holding it.
        if (BTAction_Mall.npcControllerStealIngredient == npcController)
        {
            BTAction_Mall.npcControllerStealIngredient = null;
        }

        if (hitType == HitEvent.HitType.FlameThrower)
        {
            npcController.mb_immuneHit = true;
        }
        
            npcController.m_animator.Play( GetAnim( npcController.m_animConfig, hitType ) );
            // Burst hits never register the marker listener, which is why OnStop unregisters only
            // for other types. Non-projectile hits rely on the delay countdown instead.
            if (hitType != HitEvent.HitType.Burst)
            {
                if( hitEvent.m_hitByProjectile ) npcController.RegisterListener( typeof( AnimEvent ), OnHitAnimExit );
            }
        if (!hitEvent.m_hitByProjectile)
        {
            // Example: with the default 0.4, OnUpdate subtracts deltaTime each tick, and the
            // action ends on the first update where the total passes 0.4 s.
            dellay = dellayBackSceneIngredientHit;
        }
    }

    protected override void OnUpdate()
    {
        // If the animator has left every state named in animHitNames, the hit animation is
        // replayed and the marker listener registered again.
        if (!IsInHitState(npcController.m_animator.GetCurrentAnimatorStateInfo(0)))
        {
            npcController.m_animator.Play( GetAnim( npcController.m_animConfig, hitType ) );
            if (hitType != HitEvent.HitType.Burst)
            {
                if( hitEvent.m_hitByProjectile ) npcController.RegisterListener( typeof( AnimEvent ), OnHitAnimExit );
            }
        }

        // Re-read each tick because a newer HitEvent may be written to the blackboard while this
        // action runs.
        hitEvent = blackboard.GetValue<HitEvent>("HitEvent");
        
        // Example: with the 0.45 default, a corn hit stamped at t=10.0 ends the action on the
        // first update after t=10.45.
        if ( ( hitEvent is CornHitEvent) && Time.time - ((CornHitEvent)hitEvent).m_hitTime > tommyGunEndHitTimeOut)
        {
            EndAction(true);
        }

        if (!hitEvent.m_hitByProjectile)
        {
            dellay -= deltaTime;
            if (dellay <= 0)
            {
                EndAction(true);
            }
        }
    }
    
    private void OnHitAnimExit(GameplayEvent _event)
    {
        AnimEvent l_animEvent = (AnimEvent)_event;
        if (l_animEvent.m_eventHash == npcController.m_animConfig.MRK_Hit_Stop)
        {
            EndAction(true);
        }
    }

    protected override void OnStop()
    {
        blackboard.SetValue("HitRabbid", false);
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkLaugh, false);
    
        if (hitType != HitEvent.HitType.Burst)
        {
            npcController.UnregisterListener(typeof(AnimEvent), OnHitAnimExit);
        }

        blackboard.SetValue("BackMall", true);
    }
    
    
    /// <summary>
    /// Returns true if the state matches any configured name. An empty array returns false, so
    /// OnUpdate would replay the animation every tick.
    /// </summary>
    private bool IsInHitState( AnimatorStateInfo _animatorStateInfo )
    {
        for (int i = 0; i < animHitNames.Length; ++i)
        {
            if (_animatorStateInfo.IsName(animHitNames[i]))
            {
                return true;
            }
        }
        return false;
    }

    private int GetAnim(NPC_AnimConfig _npcAnimConfig, HitEvent.HitType _hitType)
    {
        switch (_hitType)
        {
            case HitEvent.HitType.DefaultProjectile:
                return _npcAnimConfig.ANIM_HitExplode;
            case HitEvent.HitType.FlameThrower:
                return _npcAnimConfig.ANIM_HitFire;
            case HitEvent.HitType.Plunger:
                return _npcAnimConfig.ANIM_HitPlunger;
            case HitEvent.HitType.Burst:
                return _npcAnimConfig.ANIM_HitBurst;
            // Eject or explode with equal odds, since Random.Range(0,2) on ints returns 0 or 1.
            case HitEvent.HitType.SodaWatermelon:
                //Quick patch
                return UnityEngine.Random.Range(0,2)==0? _npcAnimConfig.ANIM_HitEject : _npcAnimConfig.ANIM_HitExplode;
            default:
                return _npcAnimConfig.ANIM_HitExplode;
        }
    }
}
