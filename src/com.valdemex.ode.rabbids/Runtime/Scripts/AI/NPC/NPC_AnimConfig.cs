/*
 * Animation data asset for NPCs: long lists of integer identifiers grouped by the ANIM_, MRK_ and
 * PARAM_ prefixes, two float lengths, a set of three runtime animator controllers and additive
 * animation data. The identifier and length fields are hidden from the Inspector but still
 * serialized, so values written into them by script persist in the asset. The controller set and
 * additive animations are visible and assigned by hand. Consumers read the fields directly;
 * nothing here computes or validates them.
 */
using System;
using UnityEngine;

/// <summary>
/// CreateAssetMenu adds a Utils entry to the Assets &gt; Create menu that makes a new asset named
/// NPC_AnimConfig by default; objects referencing the same asset all read the same values.
/// </summary>
[CreateAssetMenu(fileName = "NPC_AnimConfig", menuName = "Utils/NPC_AnimConfig")]
public class NPC_AnimConfig : ScriptableObject
{
    /// <summary>
    /// Serializable lets this nested class be saved inside the asset and drawn as a foldout in the
    /// Inspector; without it m_overrideControllers would not be saved.
    /// </summary>
    [Serializable]
    public class OverrideControllers
    {
        /// <summary>
        /// RuntimeAnimatorController is the base type of both Animator Controllers and Animator
        /// Override Controllers, so either kind fits these three slots; an unassigned slot is null.
        /// </summary>
        public RuntimeAnimatorController Default;
        public RuntimeAnimatorController Carrying;
        public RuntimeAnimatorController Code;
    }

    // Build Script to set
    [HideInInspector]
    public int ANIM_Idle;
    [HideInInspector]
    public int ANIM_Give;
    [HideInInspector]
    public int ANIM_TakeObject;
    [HideInInspector]
    public int ANIM_TakeObjectGround;
    [HideInInspector]
    public int ANIM_TakeObjectUp;
    [HideInInspector]
    public int ANIM_TakeTool;
    [HideInInspector]
    public int ANIM_HitExplode;
    [HideInInspector]
    public int ANIM_HitFire;
    [HideInInspector]
    public int ANIM_HitChameleon;
    [HideInInspector]
    public int ANIM_HitPlunger;
    [HideInInspector]
    public int ANIM_HitBurst;
    [HideInInspector]
    public int ANIM_HitEject;
    [HideInInspector]
    public int ANIM_Throw;
    [HideInInspector]
    public int ANIM_Mad;
    [HideInInspector]
    public int ANIM_HelloLeft;
    [HideInInspector]
    public int ANIM_HelloRight;
    [HideInInspector]
    public int ANIM_TurnLeft;
    [HideInInspector]
    public int ANIM_TurnRight;
    [HideInInspector]
    public int ANIM_ThrowObj;
    [HideInInspector]
    public int ANIM_SwallowObj;
    [HideInInspector]
    public int ANIM_Impressed;
    [HideInInspector]
    public int ANIM_ImpressedVar1;
    [HideInInspector]
    public int ANIM_ImpressedVar2;
    [HideInInspector]
    public int ANIM_Fall;
    [HideInInspector]
    public int ANIM_FallReception;
    [HideInInspector]
    public int ANIM_Thrown;
    [HideInInspector]
    public int ANIM_GiveYes;
    [HideInInspector]
    public int ANIM_GiveNo;
    [HideInInspector]
    public int ANIM_Yes;
    [HideInInspector]
    public int ANIM_No;
    [HideInInspector]
    public int ANIM_Laugh;

    /// <summary>
    /// Unity serializes fields by name, so renaming any of these identifiers drops the value stored
    /// in existing assets unless it is written again or the old name is kept through
    /// FormerlySerializedAs.
    /// </summary>
    [HideInInspector] public int MRK_Run_Start;
    [HideInInspector] public int MRK_Run_Stop;
    [HideInInspector] public int MRK_Grab_Start;
    [HideInInspector] public int MRK_Grab_Stop;
    [HideInInspector] public int MRK_Throw_Stop;
    [HideInInspector] public int MRK_Give;
    [HideInInspector] public int MRK_Give_Stop;
    [HideInInspector] public int MRK_Connected_Start;
    [HideInInspector] public int MRK_Idle_Start;
    [HideInInspector] public int MRK_LookAt_Start;
    [HideInInspector] public int MRK_LookAt_Stop;
    [HideInInspector] public int MRK_LookAtHead_Start;
    [HideInInspector] public int MRK_LookAtHead_Stop;
    [HideInInspector] public int MRK_Dance_Stop;
    [HideInInspector] public int MRK_Hit_Start;
    [HideInInspector] public int MRK_Hit_Stop;
    [HideInInspector] public int MRK_Throw_Frame;
    [HideInInspector] public int MRK_Mad_Stop;
    [HideInInspector] public int MRK_Stadium_ShowScreen;
    [HideInInspector] public int MRK_Stadium_ShowPlayer;
    [HideInInspector] public int MRK_Stadium_EnableOrgan;
    [HideInInspector] public int MRK_Navigation_Start;
    [HideInInspector] public int MRK_Navigation_Stop;
    [HideInInspector] public int MRK_Surgery_Stop;
    [HideInInspector] public int MRK_Surgery_IsWaitingAnswer;
    [HideInInspector] public int MRK_Surgery_UnspawnItem;
    [HideInInspector] public int MRK_Surgery_SwallowObj;
    [HideInInspector] public int MRK_Surgery_PutObjInside;
    [HideInInspector] public int MRK_Surgery_TakeObjOutside;
    [HideInInspector] public int MRK_Surgery_UnderSheet_Start;
    [HideInInspector] public int MRK_Surgery_UnderSheet_Stop;
    [HideInInspector] public int MRK_Surgery_IsShowingItem;
    [HideInInspector] public int MRK_Crawl_Start;
    [HideInInspector] public int MRK_Crawl_Stop;
    [HideInInspector] public int MRK_Crawl_Backward_Start;
    [HideInInspector] public int MRK_Crawl_Backward_Stop;
    [HideInInspector] public int MRK_Swallow_Stop;
    [HideInInspector] public int MRK_Tool_GrabObj;
    [HideInInspector] public int MRK_Tool_Shoot;
    [HideInInspector] public int MRK_Tool_ShootEnd;
    [HideInInspector] public int MRK_WaitAnswer_Stop;
    [HideInInspector] public int MRK_Laugh_Stop;
    [HideInInspector] public int MRK_IsDancing;
    [HideInInspector] public int MRK_Jump_Stop;
    [HideInInspector] public int MRK_Reception_Stop;
    [HideInInspector] public int MRK_Sprint_Start;
    [HideInInspector] public int MRK_Sprint_Stop;


    // ANIM PARAM OF STATETREE
    [HideInInspector] public int PARAM_Moving;
    [HideInInspector] public int PARAM_Speed;
    [HideInInspector] public int PARAM_TargetSpeed;
    [HideInInspector] public int PARAM_Give;
    [HideInInspector] public int PARAM_Yes;
    [HideInInspector] public int PARAM_No;
    [HideInInspector] public int PARAM_SurgeryAsk;
    [HideInInspector] public int PARAM_SurgeryMinGame;
    [HideInInspector] public int PARAM_SurgerySearch;
    [HideInInspector] public int PARAM_SurgeryShow;
    /// <summary>
    /// Starting and stopping are separate fields here, as with StartDance and StopDance or
    /// StartGiantGrab and StopGiantGrab, so each side holds its own value.
    /// </summary>
    [HideInInspector] public int PARAM_StartDance;
    [HideInInspector] public int PARAM_StopDance;
    [HideInInspector] public int PARAM_DanceIndex;
    [HideInInspector] public int PARAM_StopGiant;
    [HideInInspector] public int PARAM_StartGiantGrab;
    [HideInInspector] public int PARAM_StopGiantGrab;
    [HideInInspector] public int PARAM_Whirligig;
    [HideInInspector] public int PARAM_ToolAim;
    [HideInInspector] public int PARAM_SurgeryPlayerHere;
    [HideInInspector] public int PARAM_SurgeryIsGoodItem;
    [HideInInspector] public int PARAM_SurgeryWin;
    [HideInInspector] public int PARAM_WalkLaugh;
    [HideInInspector] public int PARAM_WalkSulky;
    [HideInInspector] public int PARAM_DontJumpOnStart;
    [HideInInspector] public int PARAM_SurgeryRabbidIsOnPOI;
    [HideInInspector] public int PARAM_SurgeryRabbidIsOnSleepPos;
    [HideInInspector] public int PARAM_SurgeryRabbidHitSleeping;
    [HideInInspector] public int PARAM_SurgeryHasItem;
    [HideInInspector] public int PARAM_GiveTimeout;
    [HideInInspector] public int PARAM_AskGive;
    [HideInInspector] public int PARAM_StartMove;
    [HideInInspector] public int PARAM_StartJump;
    [HideInInspector] public int PARAM_JumpDown;
    [HideInInspector] public int PARAM_JumpUp;
    [HideInInspector] public int PARAM_StopSingBwaah;
    [HideInInspector] public int PARAM_GiveToIdleObj;
    [HideInInspector] public int PARAM_DropCarriedObj;
    [HideInInspector] public int PARAM_ExitJump;
    [HideInInspector] public int PARAM_DestinationReached;
    [HideInInspector] public int PARAM_GiantPlayer;

    // ENDANIM PARAM OF STATETREE

    [HideInInspector]
    public float LENGTH_Tool_WatchTool;
    [HideInInspector]
    public float LENGTH_Tool_TeleportDisappear;

    /// <summary>
    /// Not hidden, so the controllers are picked per asset in the Inspector; on an asset loaded by
    /// Unity this instance exists even when its slots are empty.
    /// </summary>
    public OverrideControllers m_overrideControllers;
    /// <summary>
    /// Also visible in the Inspector and assigned per asset.
    /// </summary>
    public RabbidAdditiveAnimations m_additiveAnims;
}
