using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

/// <summary>
/// Behaviour tree action that walks the NPC to the blackboard PointOfInterest, activates it, and
/// can align with it or snap onto it. OnStop restores the agent settings.
/// </summary>
[Category( "Rabbid" )]
public class BTAction_ActivatePOI : ActionTask
{
    public float m_positionBlendTime = 0.2f;

    private NPC_Controller m_controller;
    private NPC_PointOfInterest m_pointOfInterest;
    private bool mb_moveToPOI = true;
    private bool mb_reachedPOI;
    private Vector3 m_samplePos;
    private float m_repathTimer;
    private float m_stoppingDistance;
    private float m_previousSpeed;
    private float m_blendTimer;
    private Coroutine m_alignCoroutine;
    private Coroutine m_positionCoroutine;

    protected override void OnExecute()
    {
        // Get the controller and PoI from blackboard
        mb_reachedPOI = false;
        // Starts false so OnStop only restores stoppingDistance and speed after they were cached
        // and overridden in this run.
        mb_moveToPOI = false;
        m_controller = blackboard.GetValue<NPC_Controller>( "Controller" );
        Transform poiTransform = blackboard.GetValue<Transform>( "PointOfInterest" );
        if( poiTransform )
        {
            m_pointOfInterest = poiTransform.GetComponent<NPC_PointOfInterest>();
            mb_moveToPOI = m_pointOfInterest.NeedMoveToPOI( m_controller );
            // Cache values of controller to be restored at the end of behaviour
            m_stoppingDistance = m_controller.m_navMeshAgent.stoppingDistance;
            m_previousSpeed = m_controller.m_navMeshAgent.speed;

            // When the POI requires empty hands, the action fails at once and the controller is
            // asked to drop what it carries first.
            if( m_pointOfInterest.mb_dropCarriedObject && m_controller.m_blackboard.GetValue<GameObject>( "CarriedObject" ) != null )
            {
                // Make the NPC drop its carried object then continue his behaviour tree
                m_controller.m_blackboard.SetValue( "DropCarriedObject", true );
                EndAction( false );
                // EndAction runs OnStop, which clears PointOfInterest. It is written back
                // afterwards so the tree can try the same POI after the drop.
                blackboard.SetValue( "PointOfInterest", poiTransform );
                return;
            }

            // No movement required, activate PoI immediatly
            if( !mb_moveToPOI )
            {
                // Counts as already reached, so OnUpdate ends the action once the POI is
                // deactivated.
                mb_reachedPOI = true;
                if( !m_pointOfInterest.TryActivate( m_controller ) )
                {
                    // We shouldn't be here since this condition has already been evaluated in condition task, something has gone wrong...
                    EndAction( false );
                }
            }
            // Movement required
            else
            {
                // Override values with data from PoI
                m_controller.m_navMeshAgent.stoppingDistance = m_pointOfInterest.m_keepDistance;
                // The POI's keepDistance now serves as the arrival radius, checked as
                // keepDistance² + 0.01. For example, 1 m allows about 1.005 m.
                m_controller.SetSpeed( m_pointOfInterest.m_moveSpeed );

                // Check if the NPC is already at the right place, if not we have to go to the destination point
                if( ( m_controller.transform.position - poiTransform.position ).sqrMagnitude <= ( m_pointOfInterest.m_keepDistance * m_pointOfInterest.m_keepDistance ) + 0.01f
                    && m_pointOfInterest.TryActivate( m_controller ) )
                {
                    // If required, start aligning with PoI, use start coroutines since we don't want those coroutines to be stopped by AI pausing
                    if( m_pointOfInterest.mb_usePOIRotation )
                    {
                        m_alignCoroutine = StartCoroutine( AlignWithPOI() );
                    }

                    // PositionOnPOI blends toward m_samplePos, so it only starts when a valid
                    // navmesh point was sampled near the POI.
                    if( m_pointOfInterest.mb_usePOIPosition && AIUtils.ComputeValidDestination( poiTransform.position, out m_samplePos, m_pointOfInterest.m_maxSampleDistance ) )
                    {
                        m_positionCoroutine = StartCoroutine( PositionOnPOI() );
                    }

                    // Keep track of whether we reached the right place or not for UpdateNavigation behaviour
                    mb_reachedPOI = true;
                }

                if( !mb_reachedPOI )
                {
                    // Repath either sets a destination or, if sampling fails, ends the action.
                    Repath( poiTransform.position );

                    if( m_pointOfInterest.m_moveToPOILookAtTarget != null )
                    {
                        // Make the Head of the NPC look at an available transform before he reaches the POI
                        m_controller.m_blackboard.SetValue( "LookAtTarget", m_pointOfInterest.m_moveToPOILookAtTarget );
                    }
                }
            }

            //Cancel PoI by giant
            if( isRunning )
            {
                // Only listens when still running; any EndAction above has already run OnStop,
                // which removes this listener.
                EventManager.Instance.RegisterListener<GiantEvent>( OnGiantEventBroadcast );
            }
        }
        else
        {
            EndAction( false );
        }
    }
    
    protected override void OnStop()
    {
        // Always cleared on stop, whether the action succeeded or failed.
        blackboard.SetValue( "PointOfInterest", null );

        if( m_alignCoroutine != null )
        {
            StopCoroutine( m_alignCoroutine );
        }

        if( m_positionCoroutine != null )
        {
            StopCoroutine( m_positionCoroutine );
        }

        if( mb_moveToPOI )
        {
            // Restore values on navMeshAgent
            m_controller.m_navMeshAgent.stoppingDistance = m_stoppingDistance;
            m_controller.m_navMeshAgent.speed = m_previousSpeed;

            // Check in case we stopped prematurely the BehaviourActivatePOI (e.g : because the rabbid got pissed off)
            if( !m_controller.DestinationReached() )
            {
                // Stop movement
                m_controller.StopMoving();
            }
        }      
        
        // Disable PoI
        if( m_pointOfInterest != null )
        {
            // Called even if the POI was never activated by this NPC.
            m_pointOfInterest.TryDeactivate();
        }

        // Stop listening for event
        EventManager.Instance.UnregisterListener<GiantEvent>( OnGiantEventBroadcast );
    }

    protected override void OnUpdate()
    {
        // PoI destroyed
        if( !m_pointOfInterest )
        {
            // Unity's null check here is also true for a destroyed POI.
            EndAction( false );
        }

        // PoI deactivated by controller or by other rabbid
        if( m_pointOfInterest && !m_pointOfInterest.active && mb_reachedPOI )
        {
            // Deactivation only ends the action after arrival; before that the POI is not active
            // for this NPC yet.
            EndAction( true );
        }

        if( m_controller.m_blackboard.GetValue<bool>( "Connected" ) )
        {
            // Connecting to the player ends the action as a success.
            EndAction( true );
        }

        UpdateNavigation();
    }

    private void UpdateNavigation()
    {
        // If we're not moving towards PoI (but we can still have reached PoI for a Use behaviour) we don't need to execute this code
        // If we already have the needed point, or we can't use it, go away
        if( m_pointOfInterest && !m_pointOfInterest.mb_enabled )
        {
            // A disabled POI fails the action even after the NPC has arrived.
            EndAction( false );
        }

        if( !m_pointOfInterest || mb_reachedPOI || !mb_moveToPOI )
        {
            return;
        }

        // If we're not on an offmeshlink
        // Arrival at the sample position is more accurate than using DestinationReached() that only checks for remainingDistance, which
        // can lead to wrong results on concave meshes and result in unwanted calls to repath
        if( !m_controller.m_navMeshAgent.isOnOffMeshLink )
        {
            // Check if we got to a position to activate the PoI
            if( ( m_controller.transform.position - m_samplePos ).sqrMagnitude <= ( m_pointOfInterest.m_keepDistance * m_pointOfInterest.m_keepDistance ) + 0.01f )
            {
                // Arrival is measured against m_samplePos, the sampled navmesh point, not the POI
                // transform.
                if( m_pointOfInterest.TryActivate( m_controller ) )
                {
                    m_controller.StopMoving();

                    // If required, start aligning with PoI, use start coroutines since we don't want those coroutines to be stopped by AI pausing
                    if( m_pointOfInterest.mb_usePOIRotation )
                    {
                        m_alignCoroutine = StartCoroutine( AlignWithPOI() );
                    }

                    if( m_pointOfInterest.mb_usePOIPosition )
                    {
                        m_positionCoroutine = StartCoroutine( PositionOnPOI() );
                    }

                    mb_reachedPOI = true;
                }
                else
                {
                    EndAction( false );
                }
            }
            // Else we didn't reach the position, could be because the NPC is stuck or couldn't get to the position in time or the position has become blocked
            else if( m_controller.DestinationReached() )
            {
                // The agent stopped while still outside the radius, so it is treated as stuck or
                // blocked.
                EndAction( false );
            }

            if( !mb_reachedPOI )
            {

                // Counts down only while positive. Repath reloads the timer only when it sends a
                // new destination, so a repath that finds the NPC already in range stops further
                // repaths.
                if( m_repathTimer > 0f )
                {
                    m_repathTimer -= deltaTime;
                    if( m_repathTimer <= 0f )
                    {
                        Repath( m_pointOfInterest.transform.position );
                    }
                }
            }
        }
    }

    private void Repath( Vector3 _pos )
    {
        bool bSampledPositionIsValid = AIUtils.ComputeValidDestination( _pos, out m_samplePos, m_pointOfInterest.m_maxSampleDistance );
        if( bSampledPositionIsValid )
        {
            // Do not resend order to travel to destination if looking at it is enough
            if( ( m_controller.transform.position - m_samplePos ).sqrMagnitude > ( m_pointOfInterest.m_keepDistance * m_pointOfInterest.m_keepDistance ) + 0.01f )
            {
                // If we're using PoI rotation, set position with PoI position and an other with PoI position + poi forward * 10m
                if( m_pointOfInterest.mb_usePOIRotation )
                {
                    // The look-at point lies 10 m ahead along the POI's forward, so the NPC ends
                    // up facing the POI's direction.
                    m_controller.SetDestination( m_samplePos, m_pointOfInterest.transform.position + m_pointOfInterest.transform.forward * 10f );
                }
                else
                {
                    m_controller.SetDestination( m_samplePos );
                }

                m_repathTimer = m_pointOfInterest.m_repathDelay;
            }
        }
        else
        {
            EndAction( false );
        }
    }

    private IEnumerator AlignWithPOI()
    {
        // Wait for destination to be reached if movement is still required
        while( !m_controller.DestinationReached() )
        {
            yield return null;
        }
        
        // Find new position for the NPC to look at
        Vector3 poiForward = m_pointOfInterest.transform.forward * 10f;
        // The offset is flattened so the turn target sits at the NPC's own height.
        poiForward.y = 0f;
        Vector3 newForward = m_controller.transform.position + poiForward;

        m_controller.TurnTowardsPos( newForward );
    }

    private IEnumerator PositionOnPOI()
    {
        // Wait for destination to be reached if movement is still required
        while( !m_controller.DestinationReached() )
        {
            yield return null;
        }

        // The lerp fraction is 1 - timer/blendTime. With 0.2 s and 0.05 s frames it runs 0.25,
        // 0.5, 0.75, 1, starting from the current position each frame, so the last step lands on
        // m_samplePos. A blend time of 0 skips the loop.
        m_blendTimer = m_positionBlendTime;
        while( m_blendTimer > 0f )
        {
            m_blendTimer -= deltaTime;
            Vector3 resultPos = Vector3.Lerp( m_controller.transform.position, m_samplePos, 1f - ( m_blendTimer / m_positionBlendTime ) );
            m_controller.transform.position = resultPos;
            // The agent does not drive the transform, so Warp keeps its internal position matching
            // the moved transform.
            m_controller.m_navMeshAgent.Warp( resultPos );

            yield return null;
        }
    }

    private void OnGiantEventBroadcast( GameplayEvent _event )
    {
        GiantEvent e = ( GiantEvent )_event;
        // Only POIs flagged m_cancelByGiantMode are abandoned, and only when the player turns
        // giant.
        if( e != null && m_pointOfInterest.m_cancelByGiantMode && e.m_giantSize == GiantEvent.shrinkSize.giant )
        {
            EndAction( false );
        }
    }
    
}
