using System;
using System.Collections.Generic;
using System.Reflection;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Cave scene as the level holds it: the bomb and its timer, the gift and its waypoint, the world shrinker the rabbid
// fetches and shows off, the platform the giant player puts the rabbid on, the bomb it then eats. Seen from the player's
// start (0, 0, 0), facing +z:
//   Gift waypoint (-3, 0, 5) - Locked (-5, 0, 9) | Entrance (2, 0, 7) | Final (0, 0, 12) | bomb (-2, 0, 10) on its bridge,
//   platform (-4, 0, 10) | the shrinker (3.5, 0, 6), its grab POI beside it, the demo POI (2, 0, 9) | the rabbid (4, 0, 3).
// Cave.Load(true) loads it with the rabbid's tree (Tree()), Cave.Load() with a rabbid that stands still. Said() lists the
// tutorials said: each cave tutorial is one line whose Wwise id is c_line + its id.
public static class Cave
{
	/// <summary>
	/// each cave tutorial's Wwise id is c_line + its enum value (value 12 gives 50012), and Said()
	/// subtracts it back; ids at or below c_line are never read as tutorials
	/// </summary>
	public const uint c_line = 50000u;

	public static CaveManager Manager;
	public static NPC_Controller Rabbid;
	public static itemWorldShrinker Shrinker;
	public static itemTeleportGun Gun;
	public static TeleportWaypoint Gift, Locked, Entrance, Final;
	public static GPE_Gift GiftBox;
	public static POI_GrabShrinker GrabPOI;
	public static POI_Demo_Shrinker DemoPOI;
	public static POI_Labo_EatBomb BombPOI;
	public static POI_MoveToPos NearBomb, ToPlayer;
	public static Transform Bomb;
	public static CavePlatformCheck Platform;

	public static void Load(bool _ai = false)
	{
		// a fresh game process: the statics a previous run left behind
		CaveManager.m_backFromCave = false;
		GPE_Gift.s_giftJustEnabled = false;
		GPE_Gift.s_giftReminderPlayed = null;
		// fields looked up by name: if one is renamed GetField returns null and the SetValue call
		// throws
		typeof(POI_Demo_Shrinker).GetField("m_firstDemoDone", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		// nulling the static event drops every handler a previous scene subscribed
		typeof(itemTeleportGun).GetField("OnTeleportToWaypointEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

		Engine.RegisterScene("Cave", () =>
		{
			Rabbids.BuildLevelBase();
			// _ai is captured, so the tree is built at scene build time and only for Load(true)
			Build(_ai ? Tree() : null);
		});
		SceneManager.LoadScene("Cave");
		Engine.RunSeconds(0.5f);
	}

	// The rabbid's tree: held by the giant player it goes along; else it finds a point of interest, uses it, takes
	// what it points at.
	static BTNode Tree()
	{
		BTAction_GrabObject grab = new BTAction_GrabObject();
		// binds the grab's target to the blackboard variable TargetObject rather than to a fixed
		// object
		grab.m_targetObject.name = "TargetObject";
		// the selector runs the search branch only when the giant-player action fails; the
		// sequencer stops at its first failing step, so nothing is grabbed unless a POI was found
		// and activated
		return new Selector(new ActionNode(new BTAction_GiantPlayer()),
			new Sequencer(new ActionNode(new BTAction_FindPOI()), new ActionNode(new BTAction_ActivatePOI()), new ActionNode(grab)));
	}

	static void Build(BTNode _tree)
	{
		// the hand's armchair: a giant or small player leaves it where it stands
		GVRHalfHand hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>();
		hand.m_armchairRef = Tools.Armchair();
		TutorialManager tutorials = UnityEngine.Object.FindObjectOfType<TutorialManager>();
		List<TutorialAsset> lines = new List<TutorialAsset>();
		foreach (tutorialID id in Enum.GetValues(typeof(tutorialID)))
		{
			// only the Tuto_Cave ids get a line; the other tutorials have no asset in this scene
			if (!id.ToString().StartsWith("Tuto_Cave"))
				continue;
			TutorialAsset line = ScriptableObject.CreateInstance<TutorialAsset>();
			line.m_tutoID = id;
			line.m_wwiseGUID = c_line + (uint)id;
			lines.Add(line);
		}
		// replaces the manager's whole list, so only these lines can be played
		tutorials.tutorials = lines.ToArray();

		// the rabbid's own clips: the shrinker demo (grow or shrink, its marker half-way), asking for and eating the bomb
		Rabbids.AddState("ShrinkerGrow", 1f, Rabbids.Frames(Rabbids.Frame(15, "MRK_StartShrink")));
		Rabbids.AddState("ShrinkerTiny", 1f, Rabbids.Frames(Rabbids.Frame(15, "MRK_StartShrink")));
		Rabbids.AddState("ShrinkerTransformed", 1f);
		Rabbids.AddState("EatBombAsk", 2f);
		// these marker names must match those hashed into BombPOI below, in this order: start
		// reducing, eat, end
		Rabbids.AddState("EatBomb", 3f, Rabbids.Frames(Rabbids.Frame(15, "MRK_Start_ReducingBomb"), Rabbids.Frame(45, "MRK_EatBomb"), Rabbids.Frame(80, "MRK_EatBomb_End")));
		// the landing after a fall ends with its reception marker
		NPC_AnimConfig.OverrideControllers controllers = Rabbids.AnimConfig.m_overrideControllers;
		// all three controllers get the marker, whichever one the rabbid is running on when it
		// lands
		foreach (RuntimeAnimatorController controller in new[] { controllers.Default, controllers.Carrying, controllers.Code })
			controller.GetState("FallReception").AddBehaviour(Rabbids.Events(default(EventValue), Rabbids.Enter("MRK_Reception_Stop")));
		// spawned only after its clips and markers are added
		Rabbid = Rabbids.Spawn(new Vector3(4f, 0f, 3f), _tree);

		// waypoints: the gift's shows the locked one, which the gift opens
		TeleportWaypoint start = Tools.Waypoint("Start", Vector3.zero);
		Gift = Tools.Waypoint("GiftWaypoint", new Vector3(-3f, 0f, 5f));
		Locked = Tools.Waypoint("LockedWaypoint", new Vector3(-5f, 0f, 9f));
		Entrance = Tools.Waypoint("CaveEntrance", new Vector3(2f, 0f, 7f));
		Final = Tools.Waypoint("FinalWaypoint", new Vector3(0f, 0f, 12f));
		// start does not link to Locked: that one is reached only through the gift waypoint
		start.m_linkedWaypoints = new[] { Gift.gameObject, Entrance.gameObject, Final.gameObject };
		Gift.m_linkedWaypoints = new[] { start.gameObject, Locked.gameObject, Final.gameObject };
		foreach (TeleportWaypoint waypoint in new[] { Locked, Entrance, Final })
			waypoint.m_linkedWaypoints = new[] { start.gameObject, Gift.gameObject };
		hand.m_initWaypoint = start.gameObject;
		hand.m_initTeleportWaypoint = start;
		Gun = Tools.TeleportGun(new Vector3(-0.4f, 1f, 1f));

		GameObject bridge = new GameObject("BombBridge");
		bridge.transform.position = new Vector3(-2f, 0f, 10f);
		// parented to the bridge so the bomb moves with it; the manager is given the bridge, not
		// the bomb
		GameObject bomb = Tools.Prop("Bomb", bridge.transform.position + new Vector3(0f, 0.2f, 0f));
		bomb.transform.parent = bridge.transform;
		Bomb = bomb.transform;

		Shrinker = Tools.WorldShrinker(new Vector3(3.5f, 0.1f, 6f));
		Shrinker.m_userIsPlayer = false;	// the rabbid's until the player takes it

		GrabPOI = POI<POI_GrabShrinker>("GrabShrinkerPOI", new Vector3(3.5f, 0f, 5.5f));
		GrabPOI.mb_enabled = false;
		GrabPOI.m_npcController = Rabbid;
		GrabPOI.m_shrinker = Shrinker.transform;
		GrabPOI.m_caveEntrance = Entrance;
		DemoPOI = POI<POI_Demo_Shrinker>("DemoShrinkerPOI", new Vector3(2f, 0f, 9f));
		GrabPOI.m_shrinkPOI = new NPC_PointOfInterest[] { DemoPOI };
		DemoPOI.m_growthCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		DemoPOI.m_shrinkCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		DemoPOI.m_transformedDuration = 1f;
		Scenes.Set(DemoPOI, "m_animsHash", Hashes("ShrinkerGrow", "ShrinkerTiny", "ShrinkerTransformed"));
		Scenes.Set(DemoPOI, "m_mrkStartShrinkHash", Rabbids.Mark("MRK_StartShrink"));
		Scenes.Set(DemoPOI, "m_stopShrinkHash", Animator.StringToHash("StopShrink"));
		NPC_PointOfInterest wait = POI<NPC_PointOfInterest>("WaitPOI", new Vector3(-2f, 0f, 6f));
		wait.mb_enabled = false;

		NearBomb = POI<POI_MoveToPos>("MoveNearBombPOI", new Vector3(-1.5f, 0f, 9.3f));
		NearBomb.gameObject.SetActive(false);
		ToPlayer = POI<POI_MoveToPos>("MoveToPlayerPOI", new Vector3(0f, 0f, 11f));
		ToPlayer.gameObject.SetActive(false);
		NPC_PointOfInterest laugh = POI<NPC_PointOfInterest>("LaughPOI", new Vector3(-1f, 0f, 9f));
		laugh.gameObject.SetActive(false);

		GameObject bombPOI = new GameObject("EatBombPOI");
		// inactive before AddComponent, so the POI's Awake and OnEnable wait until its fields are
		// set
		bombPOI.SetActive(false);
		bombPOI.transform.position = new Vector3(-2f, 0f, 9.5f);
		BombPOI = bombPOI.AddComponent<POI_Labo_EatBomb>();
		BombPOI.m_priority = NPC_PointOfInterest.Priority.HighPriority;
		BombPOI.m_cooldown = 0f;
		BombPOI.m_npc = Rabbid;
		BombPOI.m_bombTransform = Bomb;
		BombPOI.m_expectedWaypoint = Final;
		BombPOI.m_moveToPlayer = ToPlayer;
		BombPOI.m_moveNearBomb = NearBomb;
		BombPOI.m_laughPOI = laugh;
		BombPOI.m_bombScale = AnimationCurve.Linear(0f, 1f, 1f, 0.2f);	// a second's shrink, within the 8 s ScaleBomb is given
		Scenes.Set(BombPOI, "m_sceneToLoadStr", "Labo");
		Scenes.Set(BombPOI, "m_animsHash", Hashes("EatBomb", "EatBombAsk"));
		Scenes.Set(BombPOI, "m_MRKeatHash", Rabbids.Mark("MRK_EatBomb"));
		Scenes.Set(BombPOI, "m_MRK_Start_ReducingBombHash", Rabbids.Mark("MRK_Start_ReducingBomb"));
		Scenes.Set(BombPOI, "m_MRKeatEnd", Rabbids.Mark("MRK_EatBomb_End"));

		GameObject platform = new GameObject("RabbidPlatform");
		platform.transform.position = new Vector3(-4f, 0f, 10f);
		BoxCollider zone = platform.AddComponent<BoxCollider>();
		// with the centre at 0.5 the 1 m tall box spans y 0 to 1, and x -4.75 to -3.25, z 9.25 to
		// 10.75 around the platform
		zone.size = new Vector3(1.5f, 1f, 1.5f);
		zone.center = new Vector3(0f, 0.5f, 0f);
		zone.isTrigger = true;
		Platform = platform.AddComponent<CavePlatformCheck>();
		Platform.m_npc = Rabbid;
		// the rabbid must have a child named BodyCollider, or Find returns null and .gameObject
		// throws
		Platform.m_collider = Rabbid.transform.Find("BodyCollider").gameObject;
		Platform.m_bombPOI = BombPOI;
		Scenes.Set(Platform, "m_MRK_Recept_Stop_Hash", Rabbids.AnimConfig.MRK_Reception_Stop);

		GiftBox = GiftObject(new Vector3(-3f, 0.8f, 5.6f));

		GameObject go = new GameObject("CaveManager");
		// the manager is built inactive and enabled only at the end, so its Awake and OnEnable see
		// every field set
		go.SetActive(false);
		Manager = go.AddComponent<CaveManager>();
		Manager.m_rabbid = Rabbid;
		Manager.m_defaultConfig = Rabbids.Config;
		// a copy, so changing the code config leaves the default config as it is
		Manager.m_codeConfig = UnityEngine.Object.Instantiate(Rabbids.Config);
		Manager.m_shrinkerObject = Shrinker.gameObject;
		Manager.m_itemShrinker = Shrinker;
		// the timer texts and the bomb trigger are children of the bridge and move with the bomb
		Manager.m_timerTextMeshes = new[] { Scenes.Child("TimerLeft", bridge).AddComponent<TextMesh>(), Scenes.Child("TimerRight", bridge).AddComponent<TextMesh>() };
		Manager.m_waitPOI = wait;
		Manager.m_giftWaypoint = Gift.gameObject;
		Manager.m_giftObject = GiftBox.gameObject;
		Manager.m_lockedWaypoint = Locked.gameObject;
		Manager.m_finalWaypoint = Final.gameObject;
		Manager.m_codeRabbid = Rabbid;
		Manager.m_grabShrinkerPOI = GrabPOI;
		Manager.m_bomb = bridge;
		Manager.m_bombTrigger = Scenes.Child("BombTrigger", bridge);
		Manager.m_labSwitch = new GameObject("LabSwitch").AddComponent<GPE_Switch>();
		Manager.m_moveNearBomb = NearBomb;
		go.SetActive(true);
	}

	static T POI<T>(string _name, Vector3 _position) where T : NPC_PointOfInterest
	{
		GameObject go = new GameObject(_name);
		go.transform.position = _position;
		return go.AddComponent<T>();
	}

	static int[] Hashes(params string[] _states)
	{
		return Array.ConvertAll(_states, Animator.StringToHash);
	}

	// The cave's gift: the hand takes it, it flies before the player and vanishes.
	static GPE_Gift GiftObject(Vector3 _position)
	{
		GameObject go = Tools.Prop("Gift", _position);
		GPE_Gift gift = go.AddComponent<GPE_Gift>();
		gift.m_levelOfTheGift = Levels.BatCave;
		gift.m_teaserGiftTutoID = tutorialID.tutoNone;
		gift.m_pickedGiftTutoID = tutorialID.tutoNone;
		gift.m_animation = go.AddComponent<Animation>();
		gift.m_fxAnim = new AnimationClip { name = "GiftFX", length = 0.5f };
		gift.m_animation.AddClip(gift.m_fxAnim, gift.m_fxAnim.name);
		gift.m_renderer = go.GetComponent<Renderer>();
		gift.m_fxMaterial = new Material(Shader.Find("Standard"));
		gift.m_fx = go.AddComponent<ParticleSystem>();
		gift.m_moveInFrontCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// rotation, y offset and scale stay flat; only the move in front of the player animates
		gift.m_rotationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		gift.m_scaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		gift.m_yTranslationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		return gift;
	}

	// The tutorials said so far, in order.
	public static List<tutorialID> Said()
	{
		List<tutorialID> said = new List<tutorialID>();
		foreach (AkSoundEngine.PostedEvent posted in AkSoundEngine.PostedEvents)
		{
			// strictly greater: an event id of exactly 50000 is not listed
			if (posted.EventId > c_line)
				said.Add((tutorialID)(posted.EventId - c_line));
		}
		return said;
	}

	// Takes the teleport gun, aims at _waypoint, holds and lets go: the player blinks there.
	public static void TeleportTo(TeleportWaypoint _waypoint)
	{
		// grabs only when the gun is not already held, then leaves 20 frames for the grab to
		// finish
		if (GVRHalfHand.Instance.m_grabbedObject != Gun.gameObject)
		{
			GVRHalfHand.Instance.GrabObject(Gun.gameObject);
			Engine.RunFrames(20);
		}
		if (!Tools.PointAt(_waypoint.gameObject))
			throw new InvalidOperationException("the gun never aims at " + _waypoint.name);
		// a 0.2 s press, then 0.3 s for the teleport to play out before the caller goes on
		GvrController.Press(GvrController.Button.Click);
		Engine.RunSeconds(0.2f);
		GvrController.Release(GvrController.Button.Click);
		Engine.RunSeconds(0.3f);
	}

	// Takes _shrinker, holds the click until its spheres show, aims at the one of _size and lets go.
	public static void ChooseSize(itemWorldShrinker _shrinker, string _size)
	{
		if (GVRHalfHand.Instance.m_grabbedObject != _shrinker.gameObject)
		{
			GVRHalfHand.Instance.GrabObject(_shrinker.gameObject);
			Engine.RunFrames(20);
		}
		GvrController.Press(GvrController.Button.Click);
		// the click is held 0.6 s so the spheres have been spawned before they are looked up
		Engine.RunSeconds(0.6f);
		// Unity names instantiated copies with a (Clone) suffix; GameObject.Find returns null when
		// none is active
		if (!Tools.PointAt(GameObject.Find("Sphere" + _size + "(Clone)")))
			throw new InvalidOperationException("the shrinker's " + _size + " sphere is never aimed at");
		GvrController.Release(GvrController.Button.Click);
		Engine.RunSeconds(0.3f);
	}
}
