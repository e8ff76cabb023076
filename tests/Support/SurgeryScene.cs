using System;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The Surgery map as its scene holds it: the player lies on the surgical table (the map's first waypoint, at the origin,
// facing +z), the level manager (Surgery) with its ECG monitor, score row, surgical sheet, good and bad items and FX, and
// the rabbids: the intro rabbid asleep on its wait point (it later wakes for the intro, then plays at the centre of the
// sheet), a second one asleep until enough good answers (it plays on the left), the code rabbid (inactive until the
// game is won) with its pliers demo by the code, the exits, and a clock on the wall.
//   SurgeryScene s = SurgeryScene.Load(_s => _s.m_surgery.m_goodAnswerToWin = 3);   loads "Surgery", runs its first frame
//   s.PlayIntro();  s.AnswerNext();      the player looks at the intro rabbid; answers the next question right
//   SurgeryScene.LookAt(rabbid);  SurgeryScene.Answer(true);      turns head and remote to a rabbid; nods (or shakes)
// The surgery rabbids' config does not connect them to the player by look (their POIs need the player's look),
// the code rabbid's does (it gives the pliers to the player who looks at it). Their points of interest are of their
// category (Category1), so that the code rabbid only takes its own.
public class SurgeryScene
{
	public const string c_scene = "Surgery";

	public Surgery m_surgery;
	public NPC_Controller m_introRabbid, m_leftRabbid, m_codeRabbid;
	public POI_SurgeryBasic m_introWait, m_leftWait;
	public POI_SurgeryIntro m_lookAtMe, m_turnOnECG;
	public POI_SurgeryMiniGame m_center, m_left;
	public POI_Demo_GrabTool m_codePOI;
	public POI_Despawn m_exit, m_codeExit;
	public FX_ECG_Screen m_ecg;
	public ItemClock m_clock;
	public UI_ScorePoints m_score;
	public Animator m_sheet;
	public GameObject m_plier, m_code;
	public Texture m_black, m_green;

	// the level's own animation states (their hashes as the editor bakes them)
	public static readonly int s_turnOnECG = Animator.StringToHash("TurnOnECG");
	/// <summary>
	/// The order of these hashes sets the demo's steps: grab, watch, then throw. AddAnimations adds
	/// a state of each name to every controller, so each hash finds a state.
	/// </summary>
	public static readonly int[] s_demo = { Animator.StringToHash("Tool_Grab"), Animator.StringToHash("Tool_Watch"), Animator.StringToHash("Tool_Throw") };

	public static SurgeryScene Load(Action<SurgeryScene> _configure = null)
	{
		SurgeryScene scene = new SurgeryScene();
		// The build runs through the engine's scene hook, so it happens when "Surgery" loads.
		// _configure runs right after Build, so it sees every part already made.
		Engine.RegisterScene(c_scene, () =>
		{
			scene.Build();
			if (_configure != null)
				_configure(scene);
		});
		SceneManager.LoadScene(c_scene);
		// One step runs the scene's first frame, so the caller gets a scene that has already
		// started.
		Engine.Step();
		return scene;
	}

	void Build()
	{
		// The hand and the TutorialManager found below must come from the level base; otherwise
		// FindObjectOfType returns null and the next assignment throws.
		Rabbids.BuildLevelBase();
		// This must run before any rabbid spawns, since it adds states to the shared override
		// controllers.
		AddAnimations();
		GVRHalfHand hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>();
		hand.m_armchairRef = Tools.Armchair();
		// The table is the map's first waypoint, at the origin. It is the hand's start and current
		// waypoint at once.
		TeleportWaypoint table = Tools.Waypoint("SurgicalTable", Vector3.zero);
		hand.m_initWaypoint = table.gameObject;
		hand.m_initTeleportWaypoint = table;
		hand.m_curWaypoint = table;
		UnityEngine.Object.FindObjectOfType<TutorialManager>().tutorials = Tutorials();

		// The manager stays inactive while it is wired, so Surgery's Awake and OnEnable only run
		// at the end of Build, once every field is set.
		GameObject manager = new GameObject("Surgery");
		manager.SetActive(false);
		m_surgery = manager.AddComponent<Surgery>();
		m_surgery.m_SearchingDuration = 1f;
		m_surgery.RBD_Anim_Hit_Default = Rabbids.AnimConfig.ANIM_HitPlunger;
		m_surgery.RBD_Anim_Hit_Sleeping = Rabbids.AnimConfig.ANIM_HitPlunger;
		m_surgery.RBD_Anim_Hit_ShowingItem = Rabbids.AnimConfig.ANIM_HitPlunger;
		m_surgery.RBD_Anim_ChameleonStealObj = Rabbids.AnimConfig.ANIM_HitPlunger;

		// These are kept in fields so a test can compare the screen's texture with them.
		m_black = new Texture2D(1, 1) { name = "ECG_Black" };
		m_green = new Texture2D(1, 1) { name = "ECG_Green" };
		GameObject monitor = Scenes.Child("ECG_Screen", manager, new Vector3(1.5f, 1.5f, 1.5f));
		monitor.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		m_ecg = monitor.AddComponent<FX_ECG_Screen>();
		m_ecg.m_blackTexture = m_black;
		m_ecg.m_greenTexture = m_green;
		m_ecg.m_errorTextureSequence = new Texture[] { new Texture2D(1, 1) { name = "ECG_Error0" }, new Texture2D(1, 1) { name = "ECG_Error1" } };
		m_surgery.m_ECG_Screen = m_ecg;

		GameObject row = Scenes.Child("ScorePoints", manager, new Vector3(0f, 2f, 2f));
		// The row is inactive while its template and medal are set, then shown again, so
		// UI_ScorePoints wakes with both in place.
		row.SetActive(false);
		m_score = row.AddComponent<UI_ScorePoints>();
		m_score.m_pointTemplate = Scenes.Child("Point", row).AddComponent<Image>();
		m_score.m_UI_Medal = Scenes.Child("Medal", row).AddComponent<UI_Medal>();
		// The medals go from lowest to highest: bronze, silver, gold.
		m_score.m_UI_Medal.m_medals = new[] { Scenes.Child("Bronze", row), Scenes.Child("Silver", row), Scenes.Child("Gold", row) };
		row.SetActive(true);
		Scenes.Set(m_surgery, "m_scorePoints", m_score);

		m_surgery.m_SurgicalSheet = Scenes.Child("SurgicalSheet", manager, new Vector3(0f, 0.5f, 1.4f));
		m_sheet = m_surgery.m_SurgicalSheet.AddComponent<Animator>();
		RuntimeAnimatorController sheetController = new RuntimeAnimatorController { name = "SurgicalSheet" };
		// "Still" is the base layer's state. Each shake gets its own layer, holding one looping
		// state of the same name.
		sheetController.AddState("Still", 1f, true);
		foreach (string layer in new[] { "ShakeCenter", "ShakeRight", "ShakeLeft" })
			sheetController.AddState(layer, 1f, true, sheetController.AddLayer(layer));
		m_sheet.runtimeAnimatorController = sheetController;

		// The number is both the item's x position and its sound. For example, Heart (11) sits at
		// (11, 0, -5), behind the table, with sounds 1011 outside and 2011 inside.
		m_surgery.m_goodItems = new[] { Item("Heart", 11u), Item("Brain", 12u) };
		m_surgery.m_badItems = new[] { Item("Fish", 21u), Item("Sock", 22u) };
		m_surgery.m_FX_smoke = new[] { FX("FX_Smoke0"), FX("FX_Smoke1"), FX("FX_Smoke2") };
		m_surgery.m_FX_appear = new[] { FX("FX_Appear0"), FX("FX_Appear1"), FX("FX_Appear2") };
		m_surgery.m_FX_disappear = new[] { FX("FX_Disappear0"), FX("FX_Disappear1"), FX("FX_Disappear2") };

		NPC_Config sleepy = ScriptableObject.CreateInstance<NPC_Config>();
		sleepy.m_maxSpeed = Rabbids.Config.m_maxSpeed;
		// A zero limit keeps these rabbids from connecting to the player by look.
		sleepy.m_lookAtConnectionLimit = 0f;

		// the intro rabbid: asleep, wakes to be looked at, turns the monitor on, then plays at the centre
		m_introRabbid = SurgeryRabbid("IntroRabbid", new Vector3(0.5f, 0f, 2.6f), sleepy);
		// The wait point is the rabbid's own spot and it does not move there, so the rabbid sleeps
		// where it was spawned.
		m_introWait = Poi<POI_SurgeryBasic>("POI_IntroWait", m_introRabbid.transform.position);
		m_introWait.mb_moveToPOI = false;
		m_introWait.m_npcController = m_introRabbid;
		m_center = Poi<POI_SurgeryMiniGame>("POI_SurgeryCenter", Vector3.zero);
		m_center.m_surgicalSheetLayer = Surgery.eSurgicalSheetLayers.SurgicalSheetCenter;
		// The centre game starts disabled. The intro chain reaches it through
		// m_turnOnECG.m_nextPOI.
		m_center.mb_enabled = false;
		m_turnOnECG = Poi<POI_SurgeryIntro>("POI_IntroECG", new Vector3(0f, 0f, 1.68f));
		m_turnOnECG.m_SurgeryIntroStep = POI_SurgeryIntro.eSurgeryIntroStep.SurgeryIntroStep_TurnOnECG;
		m_turnOnECG.AnimToPlay_Hash = s_turnOnECG;
		m_turnOnECG.mb_moveToPOI = false;
		m_turnOnECG.mb_enabled = false;
		m_turnOnECG.mb_repeatable = false;
		m_turnOnECG.m_nextPOI = m_center;
		// The chain is built from its end, so each m_nextPOI exists when it is assigned: look at
		// me, then turn on the ECG, then the centre.
		m_lookAtMe = Poi<POI_SurgeryIntro>("POI_IntroLookAtMe", new Vector3(0f, 0f, 1.68f));
		m_lookAtMe.m_keepDistance = 0.2f;
		m_lookAtMe.m_RabbidVRItemForcedRadius = 0.6f;	// the player's remote, 1.3 m away, is out of it
		m_lookAtMe.mb_enabled = false;
		m_lookAtMe.mb_repeatable = false;
		m_lookAtMe.m_nextPOI = m_turnOnECG;
		m_surgery.m_SurgeryIntro = new Surgery.SurgeryIntro { m_rabbid = m_introRabbid, m_POI_Wait = m_introWait, m_POI_Intro = m_lookAtMe, m_POI_Surgery = m_center };

		// the left rabbid: asleep until the first good answer
		m_leftRabbid = SurgeryRabbid("LeftRabbid", new Vector3(-2f, 0f, 2.2f), sleepy);
		m_leftWait = Poi<POI_SurgeryBasic>("POI_LeftWait", m_leftRabbid.transform.position);
		m_leftWait.mb_moveToPOI = false;
		m_leftWait.m_npcController = m_leftRabbid;
		m_left = Poi<POI_SurgeryMiniGame>("POI_SurgeryLeft", Vector3.zero);
		m_left.m_surgicalSheetLayer = Surgery.eSurgicalSheetLayers.SurgicalSheetLeft;
		// The left rabbid plays its game turned 40 degrees the other way from the centre one.
		m_left.m_POI_SurgicalSheetAngle = -40f;
		m_left.mb_enabled = false;
		// The left rabbid joins after one good answer, on a first visit or a revisit.
		m_surgery.m_SurgeryRabbid = new[] { new Surgery.SurgeryRabbid { m_rabbid = m_leftRabbid, m_POI_Wait = m_leftWait, m_POI_Surgery = m_left, m_NbGoodAnswerToPlay = 1, m_RevisitNbGoodAnswerToPlay = 1 } };

		// the ways out: the players leave by the door once they have danced, the code rabbid by another once it has
		// given its pliers
		m_exit = Poi<POI_Despawn>("POI_Exit", new Vector3(3f, 0f, 3f));
		// Rabbids that leave by these points do not respawn.
		m_exit.mb_respawn = false;
		m_exit.mb_enabled = false;
		m_center.m_Despawn_POI = m_exit;
		m_left.m_Despawn_POI = m_exit;
		m_codeExit = Poi<POI_Despawn>("POI_CodeExit", new Vector3(3f, 0f, -1f));
		m_codeExit.mb_respawn = false;
		m_codeExit.mb_enabled = false;
		m_codeExit.m_category = NPC_Category.Category3;
		Scenes.Set(m_surgery, "m_otherRabbidDespawnPOI", m_codeExit);

		// the code, and the code rabbid that shows how its pliers take it, then gives them to the player
		m_code = Tools.Prop("Code", new Vector3(0.5f, 0.9f, 1.1f));
		m_code.tag = Constant.codeTag;
		m_plier = Tools.Prop("Plier", new Vector3(1.5f, 0.1f, 2.5f), (int)Constant.Layer.IgnoreRaycast);
		m_plier.tag = Constant.toolTag;
		Scenes.Pliers(m_plier);
		// The tip is 0.2 m ahead along the pliers. The demo brings it to the code.
		GameObject tip = Scenes.Child("Tip", m_plier, new Vector3(0f, 0f, 0.2f));
		m_surgery.m_plier = m_plier;
		Scenes.Set(m_surgery, "m_code", m_code);
		// The selector tries to give first. It gives only when ConnectedToGive passes, at 0.5 to
		// 2.5 m. Otherwise the rabbid seeks and plays its POI. Both "GiveTarget" parameters name
		// the same blackboard variable, so the give reads the target that the ask set.
		m_codeRabbid = Rabbids.Spawn(new Vector3(2.5f, 0f, 2.5f), new Selector(
			new Sequencer(new ConditionNode(new ConnectedToGive()), new ActionNode(new BTAction_AskGive { m_giveTarget = Board<Transform>("GiveTarget") }),
				new ActionNode(new BTAction_Give { m_giveDistanceMin = 0.5f, m_giveDistanceMax = 2.5f, m_giveTargetRoot = Board<Transform>("GiveTarget"), m_giveTargetHand = Board<Transform>("GiveTargetHand") })),
			new Sequencer(new ActionNode(new BTAction_FindPOI()), new ActionNode(new BTAction_ActivatePOI()))));
		m_codeRabbid.name = "CodeRabbid";
		m_codeRabbid.m_category = NPC_Category.RabbidCode;
		// The code rabbid stays inactive until the game is won. Surgery holds it through its
		// field.
		m_codeRabbid.gameObject.SetActive(false);
		Scenes.Set(m_surgery, "m_codeRabbid", m_codeRabbid);
		m_codePOI = Poi<POI_Demo_GrabTool>("POI_CodeDemo", new Vector3(1.1f, 0f, 1.1f));
		m_codePOI.m_disablePhysicOnRespawn = true;
		m_codePOI.m_category = NPC_Category.RabbidCode;
		m_codePOI.m_target = m_code.transform;
		m_codePOI.m_targetRigidbody = m_code.GetComponent<Rigidbody>();
		m_codePOI.m_tool = m_plier.transform;
		m_codePOI.m_toolTargetPos = tip.transform;
		// Both curves stay at 0, so the demo's jump neither rises nor moves forward.
		m_codePOI.m_jumpPosYAnim = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		m_codePOI.m_jumpPosZAnim = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		Scenes.Set(m_codePOI, "m_animsHash", s_demo);
		Scenes.Set(m_codePOI, "m_MRK_GrabObjStop_Hash", Rabbids.Mark("MRK_Tool_GrabObj_Stop"));
		Scenes.Set(m_surgery, "m_codePOIs", new[] { m_codePOI });
		// A recognizer is added only when the level base has none, so there is always exactly one.
		if (UnityEngine.Object.FindObjectOfType<HandWaveRecognizer>() == null)
			new GameObject("HandWaveRecognizer").AddComponent<HandWaveRecognizer>();

		// the clock on the wall
		GameObject clock = new GameObject("Clock");
		clock.transform.position = new Vector3(-2f, 2f, 3f);
		Animation clockAnimation = clock.AddComponent<Animation>();
		m_clock = clock.AddComponent<ItemClock>();
		m_clock.m_animIdle = new AnimationClip { name = "Clock_Idle", length = 1f, wrapMode = WrapMode.Loop };
		m_clock.m_animRing = new AnimationClip { name = "Clock_Ring", length = 1.5f };
		// Each clip is added under its own name, which is the name ItemClock plays it by.
		clockAnimation.AddClip(m_clock.m_animIdle, m_clock.m_animIdle.name);
		clockAnimation.AddClip(m_clock.m_animRing, m_clock.m_animRing.name);
		Scenes.Set(m_clock, "m_animation", clockAnimation);

		// Activating the manager wakes Surgery and every child, all fully wired.
		manager.SetActive(true);
	}

	// ---- the player

	// Nods (yes) or shakes (no) the head for a second, as the player answers.
	public static void Answer(bool _yes)
	{
		Transform head = Camera.main.transform;
		Quaternion looking = head.localRotation;
		for (float t = 0f; t < 1f; t += Time.deltaTime)
		{
			// This is a 15-degree swing with a 0.4 s period, about 2.5 swings in a second. At t =
			// 0.1 it gives sin(pi/2) * 15 = 15 degrees. It pitches for yes and yaws for no.
			float angle = 15f * Mathf.Sin(t * 2f * Mathf.PI / 0.4f);
			head.localRotation = looking * Quaternion.Euler(_yes ? angle : 0f, _yes ? 0f : angle, 0f);
			Engine.Step();
		}
		// The head returns to where it looked before, whatever t stopped at.
		head.localRotation = looking;
	}

	// The intro as the player plays it: the rabbid that comes to the table is looked at until it takes its place.
	public void PlayIntro()
	{
		// The waits are capped at 15 s for the rabbid to come and 10 s for it to take its place.
		Engine.RunUntil(() => m_lookAtMe.IsActive(), 15f);
		LookAt(m_introRabbid);
		Engine.RunUntil(() => m_center.IsActive(), 10f);
	}

	// Waits for a rabbid to ask, looks at it and answers right (yes to a good item, no to a bad one).
	public NPC_Controller AnswerNext()
	{
		NPC_Controller rabbid = null;
		// rabbid is set inside the condition. The || stops before LookAt when the wait timed out,
		// so LookAt never gets null.
		if (!Engine.RunUntil(() => (rabbid = Asking()) != null, 15f) || !LookAt(rabbid))
			return null;
		// Anything that is not a good item, null included, is answered no.
		Answer(IsGood(rabbid.m_blackboard.GetValue<GameObject>("CarriedObject")));
		return rabbid;
	}

	// Turns the head to the rabbid and points the remote at the top of its head (over its body); false if the
	// remote's ray never gets there.
	public static bool LookAt(NPC_Controller _rabbid)
	{
		Transform head = _rabbid.m_rabbidHead.transform;
		Transform camera = Camera.main.transform;
		// The camera aims at the head's pivot, and the remote aims at "Top", 0.15 m above it.
		camera.rotation = Quaternion.LookRotation(head.position - camera.position);
		Transform top = head.Find("Top");
		// "Top" is made on the first call and found again on later ones.
		if (top == null)
			top = Scenes.Child("Top", head.gameObject, new Vector3(0f, 0.15f, 0f)).transform;
		for (int i = 0; i < 30; i++)
		{
			Quaternion before = GvrController.Orientation;
			PlayerInput.Aim(top.gameObject);
			// Each frame the remote turns only halfway to the aim, so the ray sweeps over up to 30
			// frames rather than jumping.
			GvrController.SetOrientation(Quaternion.Slerp(before, GvrController.Orientation, 0.5f));
			Engine.Step();
			// Only the head's own collider counts as a hit; a body hit keeps the loop going.
			if (RaycastManager.Instance.GetRemoteRaycastHit().collider == _rabbid.m_rabbidHead)
				return true;
		}
		return false;
	}

	// The rabbid whose surgery POI waits for an answer, null if none.
	public NPC_Controller Asking()
	{
		// The centre is checked before the left, so it wins if both wait.
		foreach (POI_SurgeryMiniGame poi in new[] { m_center, m_left })
		{
			// The POI's state alone is not enough. The rabbid's blackboard must also say it waits
			// for the answer.
			if (poi.m_npcController != null && poi.m_state == POI_SurgeryMiniGame.POI_Surgery_State.WaitAnswer
				&& poi.m_npcController.m_blackboard.GetValue<bool>("IsWaitingAnswer"))
				return poi.m_npcController;
		}
		return null;
	}

	public bool IsGood(GameObject _item)
	{
		// This compares by reference against the item objects made in Build.
		return Array.IndexOf(m_surgery.m_goodItems, _item) >= 0;
	}

	// ---- the parts

	// The code rabbid's graph checks it is connected to the player and has something to give (the check the graph
	// asset makes with NodeCanvas's blackboard conditions).
	class ConnectedToGive : ConditionTask
	{
		protected override bool OnCheck()
		{
			return blackboard.GetValue<bool>("Connected") && blackboard.GetValue<Transform>("GiveTarget") != null;
		}
	}

	static BBParameter<T> Board<T>(string _name) where T : class
	{
		// A parameter with a name and no value reads the blackboard variable of that name.
		BBParameter<T> parameter = new BBParameter<T>();
		parameter.name = _name;
		return parameter;
	}

	static NPC_Controller SurgeryRabbid(string _name, Vector3 _position, NPC_Config _config)
	{
		NPC_Controller rabbid = Rabbids.Spawn(_position, new BTAction_FindPOI(), new BTAction_ActivatePOI());
		rabbid.name = _name;
		rabbid.m_config = _config;
		// y is 0, so the rabbid faces the table at the origin, level. A spawn at the origin itself
		// would give a zero look vector.
		rabbid.transform.rotation = Quaternion.LookRotation(-_position);
		return rabbid;
	}

	// a point of interest of the surgery rabbids (the code rabbid has its own)
	static T Poi<T>(string _name, Vector3 _position) where T : NPC_PointOfInterest
	{
		GameObject go = new GameObject(_name);
		go.transform.position = _position;
		T poi = go.AddComponent<T>();
		// Every POI starts as Category1. Callers set another category after this where one is
		// needed.
		poi.m_category = NPC_Category.Category1;
		return poi;
	}

	// a puff of smoke of the scene (the FX pool's prefab shape: a particle system per level of detail)
	static GameObject FX(string _name)
	{
		// This returns a copy, so the shared prefab from Rabbids.FX is never changed.
		return UnityEngine.Object.Instantiate(Rabbids.FX(_name));
	}

	static GameObject Item(string _name, uint _sound)
	{
		GameObject item = Tools.Prop(_name, new Vector3(_sound, 0f, -5f));
		Scenes.Child("Sparkles", item).AddComponent<ParticleSystem>();
		SFX_SurgeryProps props = item.AddComponent<SFX_SurgeryProps>();
		props.m_wwiseOutsideID = 1000u + _sound;
		props.m_wwiseInsideID = 2000u + _sound;
		return item;
	}

	static TutorialAsset[] Tutorials()
	{
		List<TutorialAsset> tutorials = new List<TutorialAsset>();
		foreach (tutorialID id in Enum.GetValues(typeof(tutorialID)))
		{
			// Only surgery tutorials are kept. Their sound follows TutoSound.
			if (!id.ToString().StartsWith("Tuto_Surgery"))
				continue;
			TutorialAsset tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
			tutorial.m_tutoID = id;
			tutorial.m_wwiseGUID = TutoSound(id);
			tutorials.Add(tutorial);
		}
		return tutorials.ToArray();
	}

	// the Wwise id of a tutorial's first line
	public static uint TutoSound(tutorialID _id)
	{
		// For example, an id of value 3 gives 50003.
		return 50000u + (uint)_id;
	}

	// The surgery animations of the rabbids' controllers: search under the sheet, show the item, ask, put it in or
	// swallow it, dance; the intro's monitor switch; the pliers demo.
	static void AddAnimations()
	{
		NPC_AnimConfig.OverrideControllers controllers = Rabbids.AnimConfig.m_overrideControllers;
		// The states go into all three controllers, so they exist whichever controller a rabbid
		// holds.
		foreach (RuntimeAnimatorController c in new[] { controllers.Default, controllers.Carrying, controllers.Code })
		{
			c.AddState("SurgerySearch", 1f, true).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_Surgery_UnderSheet_Start"), Rabbids.Enter("MRK_Surgery_UnderSheet_Stop")));
			c.AddState("SurgeryShow", 1f).AddBehaviour(Rabbids.Frames(Rabbids.Frame(5, "MRK_Surgery_TakeObjOutside"), Rabbids.Frame(15, "MRK_Surgery_IsShowingItem")));
			c.AddState("SurgeryAsk", 1f, true).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_Surgery_IsWaitingAnswer")));
			c.AddState("SurgeryPutInside", 1f).AddBehaviour(Rabbids.Frames(Rabbids.Frame(10, "MRK_Surgery_PutObjInside"), Rabbids.Frame(25, "MRK_Surgery_Stop")));
			c.AddState("SurgerySwallow", 1f).AddBehaviour(Rabbids.Frames(Rabbids.Frame(10, "MRK_Surgery_SwallowObj"), Rabbids.Frame(25, "MRK_Surgery_Stop")));
			c.AddState("SurgeryDance", 1f, true).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_IsDancing")));
			// These transitions follow bool parameters of the same names. Yes leads to putting the
			// item inside, No to swallowing it, and both return to Idle at their end.
			c.AddTransition("Idle", "SurgerySearch").AddCondition(AnimatorConditionMode.If, 0f, "SurgerySearch");
			c.AddTransition("SurgerySearch", "SurgeryShow").AddCondition(AnimatorConditionMode.If, 0f, "SurgeryShow");
			c.AddTransition("SurgerySearch", "Idle").AddCondition(AnimatorConditionMode.IfNot, 0f, "SurgerySearch");
			c.AddTransition("SurgeryShow", "SurgeryAsk").AddCondition(AnimatorConditionMode.If, 0f, "SurgeryAsk");
			c.AddTransition("SurgeryAsk", "SurgeryPutInside").AddCondition(AnimatorConditionMode.If, 0f, "Yes");
			c.AddTransition("SurgeryAsk", "SurgerySwallow").AddCondition(AnimatorConditionMode.If, 0f, "No");
			c.AddTransition("SurgeryPutInside", "Idle").SetExitTime(1f);
			c.AddTransition("SurgerySwallow", "Idle").SetExitTime(1f);
			// The dance can start from any state.
			c.AddAnyStateTransition("SurgeryDance").AddCondition(AnimatorConditionMode.If, 0f, "StartDance");
			c.AddTransition("SurgeryDance", "Idle").AddCondition(AnimatorConditionMode.If, 0f, "StopDance");

			// This state is named so that its hash is s_turnOnECG.
			c.AddState("TurnOnECG", 1f);
			c.AddTransition("TurnOnECG", "Idle").SetExitTime(1f);
			c.AddState("Tool_Grab", 1f).AddBehaviour(Rabbids.Frames(Rabbids.Frame(10, "MRK_Tool_GrabObj")));
			c.AddState("Tool_Watch", 2f, true);
			c.AddState("Tool_Throw", 1f).AddBehaviour(Rabbids.Frames(Rabbids.Frame(10, "MRK_Tool_GrabObj_Stop")));
			c.AddTransition("Tool_Throw", "Idle").SetExitTime(1f);
		}
	}
}
