/*
 * Behaviour-tree tasks that steer a mall NPC. BTAction_Mall runs on each tick, reads flags from
 * the blackboard and, in a fixed priority, gives the NPC a point of interest (POI) with a speed
 * and a wait time, then ends with failure status. A static slot, npcControllerStealIngredient,
 * records which NPC holds the steal countdown. The coroutines started here check that slot every
 * frame and give up once it changes hands or is cleared. When the countdown ends, the NPC raises
 * its StealIngredient flag and fires OnStartStealingIngredient, and the two small actions at the
 * end store the ingredient to steal as TargetObject.
 */
using MallMiniGame;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using System;
using System.Collections;
using UnityEngine;

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_Mall : ActionTask
{
    /// <summary>
    /// Read from the blackboard's Controller entry in OnExecute; OnUpdate and every helper below
    /// use it without a null check.
    /// </summary>
    private NPC_Controller npcController;
    /// <summary>
    /// Shared by all instances: the NPC holding the steal countdown, or null when none does. The
    /// giant-player and game-end branches clear it, and BTCondition_StealIngredient both sets and
    /// clears it.
    /// </summary>
    public static NPC_Controller npcControllerStealIngredient;
    public static Action OnStartStealingIngredient;

    /// <summary>
    /// The point this NPC is assigned to; SetPOI replaces it, and FreePOI releases it and sets it
    /// to null.
    /// </summary>
    public POI_Mall poi;

    /// <summary>
    /// Seconds left before the carried ingredient is eaten. EatIngredientIn counts it down, and
    /// while it is above zero the EatIngredient branch keeps choosing random points instead of the
    /// eating point.
    /// </summary>
    public float eatIngredientIn;

    protected override void OnExecute()
    {
        npcController = blackboard.GetValue<NPC_Controller>("Controller");
    }

    protected override void OnUpdate()
    {
        // Laugh walk follows whether anything is carried, and it is set before any branch below
        // can switch it off.
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkLaugh, blackboard.GetValue<GameObject>("CarriedObject") != null);
        
        // Branches run in priority order: giant player, game end, going back, eating, stealing,
        // then roaming. Every path through OnUpdate ends with EndAction(false).
        if (blackboard.GetValue<bool>("GiantPlayer"))
        {
            // A giant player cancels every pending activity. Clearing the slot makes any running
            // countdown coroutine exit at its next frame without effect.
            npcControllerStealIngredient = null;
            blackboard.SetValue("StealIngredient", false);
            blackboard.SetValue("StealIngredientChameleon", false);
            blackboard.SetValue("EatIngredient", false);
            blackboard.SetValue("BackMall", false);

            npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkLaugh, false);
            npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkSulky, false);

            EndAction(false);
            return;
        }

        if (Mall.Instance.gameEnd)
        {
            npcControllerStealIngredient = null;
            npcController.m_blackboard.SetValue("LookAtTarget", null);

            // At game end, an NPC inside the first-visit area, while the Mall code is not yet
            // picked, follows the chain of game-end points. Otherwise it goes straight to its own
            // back-in-scene point.
            if (!SaveData.IsCodePicked(Levels.Mall) && POIController.Instance.GameEndFirstVisitContainsPoint(npcController.transform.position))
            {
                SetBackMallGameEndFirstVisitPOI();
            }
            else
            {
                SetBackMallGameEndPOI();
            }

            EndAction(false);
            return;
        }

        if (blackboard.GetValue<bool>("BackMall"))
        {
            npcController.m_blackboard.SetValue("LookAtTarget", null);
            SetBackMallPOI();
            EndAction(false);
            return;
        }

        if (blackboard.GetValue<bool>("EatIngredient"))
        {
            // Still counting down: keep roaming while taunting. At zero, go to the eating point.
            if (eatIngredientIn > 0)
            {
                SetRandomPOI();
            }
            else
            {
                SetEatIngredientPOI();
            }

            EndAction(false);
            return;
        }

        // While a steal flag is set, the steal branches of the tree choose the target, so this
        // task assigns no point.
        if (blackboard.GetValue<bool>("StealIngredient") || blackboard.GetValue<bool>("StealIngredientChameleon"))
        {
            EndAction(false);
            return;
        }

        // With the slot empty, this NPC claims it through the coroutine and waits the configured
        // random time before stealing. If some NPC holds the slot and this one carries an object,
        // the taunt countdown starts instead; it sets EatIngredient at once, so later ticks take
        // the eating branch rather than starting it again.
        if (npcControllerStealIngredient == null)
        {
            StartCoroutine(StealIngredientIEnumerator(Mall.Instance.mallConfig.RandomTimeStealIngredient));
        }
        else if (!blackboard.GetValue<bool>("EatIngredient") && blackboard.GetValue<GameObject>("CarriedObject") != null)
        {
            StartCoroutine(EatIngredientIn(Mall.Instance.mallConfig.TauntingThePlayer));
        }

        // Default roaming: a new random point on every tick that reaches here, and the NPC looks
        // at the camera when it is close.
        SetRandomPOI();
        LookAtPlayer();
        EndAction(false);
    }

    /// <summary>
    /// Claims the shared slot, then counts down frame time. Example: 2.5 s configured runs about
    /// 150 frames at 60 fps. If the slot is cleared or taken meanwhile, the loop exits and nothing
    /// is triggered.
    /// </summary>
    private IEnumerator StealIngredientIEnumerator(float _time)
    {
        npcControllerStealIngredient = npcController;
        while (_time > 0.0f && npcControllerStealIngredient == npcController)
        {
            _time -= Time.deltaTime;
            yield return null;
        }

        // Only the slot holder starts stealing: it leaves its point, stops, and raises the flag
        // that BTCondition_StealIngredient reads.
        if (npcControllerStealIngredient == npcController)
        {
            FreePOI();
            npcController.StopMoving();
            npcController.m_blackboard.SetValue("StealIngredient", true);
            OnStartStealingIngredient.Fire();
        }

        yield break;
    }

    /// <summary>
    /// EatIngredient is set immediately so OnUpdate's eating branch takes over on the next tick.
    /// The field countdown tells that branch whether to roam or eat. The loop only decrements while
    /// this NPC holds the slot, so otherwise the field keeps its starting value.
    /// </summary>
    private IEnumerator EatIngredientIn(float _time)
    {
        blackboard.SetValue("EatIngredient", true);
        eatIngredientIn = _time;
        while (eatIngredientIn > 0.0f && npcControllerStealIngredient == npcController)
        {
            eatIngredientIn -= Time.deltaTime;
            yield return null;
        }

        if (npcControllerStealIngredient == npcController)
        {
            FreePOI();
            npcController.StopMoving();
            SetEatIngredientPOI();
        }

        yield break;
    }

    private void SetRandomPOI()
    {
        // Carrying NPCs move at eating speed and the others at the random speed; the wait time
        // comes from config.
        SetPOI(POIController.Instance.GetRandomPOI(),
                blackboard.GetValue<GameObject>("CarriedObject") != null ? Mall.Instance.mallConfig.SpeedEatingIngredient : Mall.Instance.mallConfig.RandomSpeed,
                Mall.Instance.mallConfig.RandomStayPOI);
    }

    private void SetBackMallPOI()
    {
        // Each NPC gets its own back-in-scene point, chosen by its index in the Mall's controller
        // list.
        SetPOI(POIController.Instance.GetPOIBackMallScene(Mall.Instance.GetIndexNPCController(npcController)), Mall.Instance.mallConfig.SpeedGoBack, Mall.Instance.mallConfig.RandomStayBackInTheScene);
    }

    private void SetBackMallGameEndPOI()
    {
        // Sulky walk plays only when the game ended without a BackMall order; that flag also
        // chooses between the two return speeds. The wait time is zero.
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkSulky, !blackboard.GetValue<bool>("BackMall"));

        SetPOI(POIController.Instance.GetPOIBackMallScene(Mall.Instance.GetIndexNPCController(npcController)),
               blackboard.GetValue<bool>("BackMall") ? Mall.Instance.mallConfig.SpeedGoBack : Mall.Instance.mallConfig.SpeedGoBackEndGame, 0.0f);
    }

    private void SetBackMallGameEndFirstVisitPOI()
    {
        npcController.m_animator.SetBool(npcController.m_animConfig.PARAM_WalkSulky, !blackboard.GetValue<bool>("BackMall"));

        // A completed game-end point hands the NPC on to its NextPOI; in any other case the
        // closest first-visit point to the NPC is used.
        POI_Mall _nextPOI = poi != null && poi as POI_MallGameEnd && poi.isComplete ? (poi as POI_MallGameEnd).NextPOI : POIController.Instance.GetClosestGameEndFirstVisitPOI(npcController.transform.position, 3);

        SetPOI(_nextPOI, blackboard.GetValue<bool>("BackMall") ? Mall.Instance.mallConfig.SpeedGoBack : Mall.Instance.mallConfig.SpeedGoBackEndGame, 0.0f);
    }

    private void SetEatIngredientPOI()
    {
        SetPOI(POIController.Instance.GetEatIngredientPOI(),Mall.Instance.mallConfig.SpeedEatingIngredient, 100.0f);
    }

    private void SetPOI(POI_Mall _poi, float _speed, float _waitTime)
    {
        // The previous point is released before the new one is taken, so the NPC holds at most
        // one. _poi is used without a null check.
        FreePOI();
        poi = _poi;
        poi.SetNPCController(npcController, _speed, _waitTime);
    }

    private void FreePOI()
    {
        if (poi != null)
        {
            // Roaming points go back to the controller's random pool, and leaving a back point
            // removes the NPC's hit immunity.
            if (poi as POI_MallRoaming)
            {
                POIController.Instance.FreeRandomPOI(poi);
            }
            else if (poi as POI_MallBack)
            {
                npcController.mb_immuneHit = false;
            }

            poi.ReleaseNPCController();
            poi = null;
        }
    }

    private void LookAtPlayer()
    {
        Transform _playerTransform = Camera.main.transform;
        // Within 6 units of the main camera, the camera becomes the look target; otherwise the
        // target is cleared. At 4 units it looks, and at 7 it does not.
        npcController.m_blackboard.SetValue("LookAtTarget", Vector3.Distance(npcController.transform.position, _playerTransform.position) <= 6.0f ? _playerTransform : null);
    }
}

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_StealIngredient : ActionTask
{
    protected override void OnExecute()
    {
        // Stores the transform of the ingredient from GetIngredientFromStanag as the target and
        // succeeds at once. The chameleon variant below does the same with
        // GetIngredientFromChameleon.
        blackboard.SetValue("TargetObject" , Mall.Instance.GetIngredientFromStanag().transform);
        EndAction();
    }
}

[ParadoxNotion.Design.Category("Rabbid")]
public class BTAction_StealIngredientChameleon : ActionTask
{
    protected override void OnExecute()
    {
        blackboard.SetValue("TargetObject", Mall.Instance.GetIngredientFromChameleon().transform);
        EndAction();
    }
}
