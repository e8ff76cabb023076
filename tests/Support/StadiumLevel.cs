using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRStandardAssets.Utils;

// The Stadium level as its scene holds it (StadiumLevel.Load(...) registers and loads the scene "Stadium" on the rabbid
// level base, with the stadium's tutorials). The player (origin, facing +z) stands at the organ; the instruments lie on
// it; the screen (tv) is far ahead. Rabbids: the intro rabbid (also the one that brings the food, Category2) on the
// left, the podium rabbid (Category1, eating a hot dog) on the right, the code rabbid (RabbidCode, hidden) comes at the end.
// Ids set as the editor would: Wwise ids below, animation hashes = state names, marks = Rabbids.Mark(name).
public static class StadiumLevel
{
	public const uint c_victory = 501, c_organHymn = 502, c_anthem = 511, c_glitch = 401;
	public static readonly tutorialID[] s_tutorials = {
		tutorialID.Tuto_Stadium_GEN_43, tutorialID.Tuto_Stadium_GEN_44, tutorialID.Tuto_Stadium_GEN_65, tutorialID.Tuto_Stadium_GEN_90,
		tutorialID.Tuto_Stadium_GEN_159, tutorialID.Tuto_Stadium_GEN_209, tutorialID.Tuto_Stadium_GEN_210, tutorialID.Tuto_Stadium_GEN_214,
		tutorialID.Tuto_Stadium_GEN_215, tutorialID.Tuto_Stadium_SYN_91, tutorialID.Tuto_Common_SYN_155, tutorialID.Tuto_Common_SYN_156,
		tutorialID.Tuto_Common_SYN_157 };

	// a tutorial's line (what the synthetic voice posts)
	public static uint Line(tutorialID _id)
	{
		// A tutorial's line id is 9000 plus its tutorialID value, so tests can match posted ids
		// against Line(id).
		return 9000u + (uint)_id;
	}

	public static NPC_Controller Fan;
	public static GameObject Food;
	static Action s_afterLoad;

	// Registers and loads the scene "Stadium"; runs its first frame, then what the scene's objects do at their start.
	public static void Load(Action _build)
	{
		// Cleared, so actions queued by an earlier Load do not run again; the builder refills it
		// while the scene loads.
		s_afterLoad = null;
		Engine.RegisterScene("Stadium", () =>
		{
			Rabbids.BuildLevelBase();
			// Replaces the empty list BuildLevelBase gave the manager, one asset per tutorial with
			// its line id.
			UnityEngine.Object.FindObjectOfType<TutorialManager>().tutorials = Array.ConvertAll(s_tutorials, _id =>
			{
				TutorialAsset tuto = ScriptableObject.CreateInstance<TutorialAsset>();
				tuto.m_tutoID = _id;
				tuto.m_wwiseGUID = Line(_id);
				return tuto;
			});
			_build();
		});
		SceneManager.LoadScene("Stadium");
		Engine.Step();
		if (s_afterLoad != null)
			s_afterLoad();
	}

	static T Poi<T>(string _name, Vector3 _position, NPC_Category _category, bool _enabled = true) where T : NPC_PointOfInterest
	{
		GameObject go = new GameObject(_name);
		// Inactive until its category and enabled flag are set, so the POI wakes with them.
		go.SetActive(false);
		go.transform.position = _position;
		T poi = go.AddComponent<T>();
		poi.m_category = _category;
		poi.mb_enabled = _enabled;
		go.SetActive(true);
		return poi;
	}

	static NPC_Controller Rabbid(Vector3 _position, NPC_Category _category)
	{
		NPC_Controller rabbid = Rabbids.Spawn(_position, new BTAction_FindPOI(), new BTAction_ActivatePOI());
		rabbid.m_category = _category;
		return rabbid;
	}

	// ---- the whole level

	public static Stadium Level()
	{
		// These states join the controllers BuildLevelBase made, before any rabbid is spawned
		// below.
		Rabbids.AddState("StadiumShowScreen", 1f, Rabbids.Events(Rabbids.Enter("MRK_Stadium_ShowScreen")));
		Rabbids.AddState("StadiumToPlayer", 1f, Rabbids.Frames(Rabbids.Frame(5, "MRK_Stadium_ShowPlayer"), Rabbids.Frame(15, "MRK_Stadium_EnableOrgan")));
		Rabbids.AddState("PodiumEat", 1f, Rabbids.Frames(Rabbids.Frame(20, "MRK_Podium_EatStop")));
		Rabbids.AddState("PodiumCup", 1f, Rabbids.Frames(Rabbids.Frame(20, "MRK_Podium_CupStop")));

		GameObject go = new GameObject("Stadium");
		go.SetActive(false);
		Stadium stadium = go.AddComponent<Stadium>();
		stadium.m_tv = new GameObject("TV");
		stadium.m_tv.transform.position = new Vector3(0f, 3f, 12f);
		stadium.m_fxTV = Scenes.Child("FX_TV", stadium.m_tv).AddComponent<ParticleSystem>();
		// Each flag is a child of the TV named after its field without "m_", hidden until the
		// stadium shows it.
		foreach (string flag in new[] { "m_frFullFlag", "m_frSmallFlag", "m_frFullFlagVar1", "m_frSmallFlagVar1", "m_frFullFlagVar2", "m_frSmallFlagVar2" })
		{
			GameObject shown = Scenes.Child(flag.Substring(2), stadium.m_tv);
			shown.SetActive(false);
			typeof(Stadium).GetField(flag).SetValue(stadium, shown);
		}
		stadium.m_wwiseVictoryID = c_victory;
		stadium.m_wwiseOrganHymnID = c_organHymn;
		// The variants take the next ids: 503 and 504, as the anthem's take 512 and 513.
		stadium.m_wwiseOrganHymnIDVar1 = c_organHymn + 1;
		stadium.m_wwiseOrganHymnIDVar2 = c_organHymn + 2;
		stadium.m_badSoundTempState = CrowdState.MakeFun;
		stadium.m_goodSoundTempState = CrowdState.Jubilation;
		stadium.m_endState = CrowdState.OlaOn;
		stadium.m_organHymnTempState = CrowdState.Happy;
		stadium.m_organHymnTempStateDuration = 2f;
		stadium.m_podiumIterationDelay = 0.5f;
		stadium.m_endDelay = 1f;
		stadium.m_crowdManager = Crowd();

		// the intro rabbid shows the screen, then the player; later it brings the food back, waits and dances
		NPC_Controller intro = Rabbid(new Vector3(-2f, 0f, 4f), NPC_Category.Category2);
		// The same rabbid serves both roles.
		stadium.m_introRabbid = stadium.m_bringRabbid = intro;
		// At the intro rabbid's own spot and disabled, unlike the screen POI, which names it as
		// its next POI.
		stadium.m_introPlayer = Poi<POI_IntroStadiumPlayer>("POI_IntroPlayer", intro.transform.position, NPC_Category.Category2, false);
		stadium.m_introPlayer.m_stadium = stadium;
		stadium.m_introPlayer.m_delay = 0.5f;
		stadium.m_introPlayer.m_screen = stadium.m_tv.transform;
		Scenes.Set(stadium.m_introPlayer, "m_toPlayerHash", Animator.StringToHash("StadiumToPlayer"));
		stadium.m_introScreen = Poi<POI_IntroStadium>("POI_IntroScreen", intro.transform.position, NPC_Category.Category2);
		stadium.m_introScreen.m_stadium = stadium;
		stadium.m_introScreen.m_delay = 0.5f;
		stadium.m_introScreen.m_nextPOI = stadium.m_introPlayer;
		stadium.m_introScreen.m_npcController = intro;
		Scenes.Set(stadium.m_introScreen, "m_idleToShowHash", Animator.StringToHash("StadiumShowScreen"));
		Scenes.Set(stadium.m_introScreen, "m_wwiseEventIntroID", c_anthem);
		Scenes.Set(stadium.m_introScreen, "m_wwiseEventIntroIDVar1", c_anthem + 1);
		Scenes.Set(stadium.m_introScreen, "m_wwiseEventIntroIDVar2", c_anthem + 2);
		stadium.m_bringer = Poi<POI_BringObject>("POI_Bring", new Vector3(-2f, 0f, 3f), NPC_Category.Category2, false);
		stadium.m_waitPOI = Poi<NPC_PointOfInterest>("POI_Wait", new Vector3(-3f, 0f, 4f), NPC_Category.Category2, false);
		stadium.m_dance = Poi<POI_StadiumDance>("POI_StadiumDance", new Vector3(-2f, 0f, 5f), NPC_Category.Category2, false);

		// the podium rabbid waits with its hot dog until the podium calls it
		NPC_Controller fan = Fan = Rabbid(new Vector3(3f, 0f, 4f), NPC_Category.Category1);
		Food = Tools.Prop("HotDog", fan.m_animRefs.m_snapBone.position);
		// Deferred until after the scene's first frame, when the fan's own start has run; the hot
		// dog already sits at its hand bone.
		s_afterLoad += () => fan.GrabStart(Food, Food.transform);
		stadium.m_waitCat1POIs = new NPC_PointOfInterest[] { Poi<NPC_PointOfInterest>("POI_WaitCat1", fan.transform.position, NPC_Category.Category1) };
		POI_Podium podium = Poi<POI_Podium>("POI_Podium", new Vector3(3f, 0f, 6f), NPC_Category.Category1, false);
		podium.m_bringer = stadium.m_bringer;
		podium.m_stadium = stadium;
		podium.m_cupAnimRandom = 0f;
		// Minimum equals maximum, so the eating time is always 1 s; with cupAnimRandom at 0 the
		// timing does not vary between runs.
		podium.m_minTimeEat = podium.m_maxTimeEat = 1f;
		podium.m_respawnObjectTime = 1f;
		Scenes.Set(podium, "m_eventSystem", podium.gameObject.AddComponent<GameplayEventSystem>());
		Scenes.Set(podium, "m_eatAnimHash", Animator.StringToHash("PodiumEat"));
		Scenes.Set(podium, "m_cupAnimHash", Animator.StringToHash("PodiumCup"));
		Scenes.Set(podium, "m_eatStopHash", Rabbids.Mark("MRK_Podium_EatStop"));
		Scenes.Set(podium, "m_cupStopHash", Rabbids.Mark("MRK_Podium_CupStop"));
		stadium.m_podiums = new[] { podium };
		stadium.m_dancePOIs = new[] { Poi<POI_Dance>("POI_Dance", new Vector3(5f, 0f, 6f), NPC_Category.Category1, false) };

		// the code rabbid and the chameleon it will carry; the code lies out of the hand's reach
		stadium.m_chameleon = Tools.ChameleonGun(new Vector3(2f, 0.5f, 8f));
		stadium.m_chameleon.m_userIsPlayer = false;
		stadium.m_codeRabbid = Rabbid(new Vector3(2f, 0f, 3f), NPC_Category.RabbidCode);
		// Hidden from the start; the stadium brings it in at the end.
		stadium.m_codeRabbid.gameObject.SetActive(false);
		stadium.m_despawn = Poi<POI_Despawn>("POI_Despawn", new Vector3(4f, 0f, 3f), NPC_Category.Category3, false);
		// No demo POIs unless a test makes one with Demo.
		stadium.m_demoPOIs = new POI_Demo_Chameleon[0];
		stadium.m_code = Code(new Vector3(1f, 1.5f, 3f));
		stadium.m_codeItem = stadium.m_code.GetComponent<VRInteractiveItem>();

		// A single key with a moo box; the sheet is three presses of key 1, used for the anthem
		// and both variants.
		stadium.m_organ = Organ(stadium.m_introPlayer, new[] { InstrumentItem.InstrumentId.BoiteAMeuhMeuh }, new uint[] { 1, 1, 1 });
		// Activated last, once every reference above is set.
		go.SetActive(true);
		return stadium;
	}

	static GameObject Code(Vector3 _position)
	{
		GameObject go = Tools.Prop("BlackBox", _position);
		go.tag = Constant.codeTag;
		go.AddComponent<VRInteractiveItem>();
		GPE_BlackBox box = go.AddComponent<GPE_BlackBox>();
		box.m_animation = go.AddComponent<Animation>();
		box.m_fxAnim = new AnimationClip { name = "BlackBoxFX", length = 1f };
		box.m_animation.AddClip(box.m_fxAnim, box.m_fxAnim.name);
		box.m_fx = go.AddComponent<ParticleSystem>();
		box.m_renderer = go.GetComponent<Renderer>();
		box.m_fxMaterial = new Material(Shader.Find("Standard"));
		// Moving in front and scale ramp from 0 to 1; rotation and the y translation stay at 0.
		box.m_moveInFrontCurve = box.m_scaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		box.m_rotationCurve = box.m_yTranslationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		return go;
	}

	// ---- the chameleon demo: a rabbid aims (trigger ToolAim, its mark MRK_ShootChameleon), carries (DemoCarry), looks
	// at the player with it (DemoWatch), puts it down (DemoPutBack); the bottle its tongue catches lies at _bottle

	public static POI_Demo_Chameleon Demo(itemChameleonGun _chameleon, Vector3 _position, Vector3 _bottle)
	{
		Rabbids.AddState("ToolAim", 1f, Rabbids.Frames(Rabbids.Frame(15, "MRK_ShootChameleon")));
		NPC_AnimConfig.OverrideControllers controllers = Rabbids.AnimConfig.m_overrideControllers;
		// The trigger transition is added on all three controllers, so the aim starts whichever
		// one the rabbid is using.
		foreach (RuntimeAnimatorController controller in new[] { controllers.Default, controllers.Carrying, controllers.Code })
			controller.AddAnyStateTransition("ToolAim").AddCondition(AnimatorConditionMode.If, 0f, "ToolAim");
		string[] anims = { "DemoPutBack", "DemoCarry", "DemoWatch" };
		foreach (string anim in anims)
			Rabbids.AddState(anim, 1f);

		GameObject bottle = Tools.Prop("Bottle", _bottle);
		POI_Demo_Chameleon demo = Poi<POI_Demo_Chameleon>("POI_DemoChameleon", _position, NPC_Category.RabbidCode);
		demo.m_target = bottle.transform;
		demo.m_targetRigidbody = bottle.GetComponent<Rigidbody>();
		demo.m_chameleon = _chameleon;
		demo.m_carryDelay = 0.5f;
		demo.m_offset = 0.05f;
		demo.m_shootChameleonMRKHash = Rabbids.Mark("MRK_ShootChameleon");
		// The hashes follow the order of anims: DemoPutBack, DemoCarry, DemoWatch.
		Scenes.Set(demo, "m_animsHash", Array.ConvertAll(anims, Animator.StringToHash));
		return demo;
	}

	// ---- the crowd: its moods (Wwise id, shader wave), the ola, the four spatialized ambiences

	public static CrowdManager Crowd()
	{
		GameObject go = new GameObject("Crowd");
		CrowdManager crowd = go.AddComponent<CrowdManager>();
		crowd.m_crowdMaterial = new Material(Shader.Find("Standard"));
		crowd.m_crowdSoundSource = go;
		crowd.m_lerpFrameCount = 4f;
		crowd.m_normal = Mood(301u, 1f);
		crowd.m_jubilation = Mood(302u, 3f);
		crowd.m_dead = Mood(303u, 0f);
		crowd.m_makeFun = Mood(306u, 2f);
		crowd.m_happy = Mood(307u, 4f);
		crowd.m_olaOn = new CrowdManager.OlaDescription { m_wwiseEventID = 304u, m_olaValue = 1f };
		crowd.m_olaOff = new CrowdManager.OlaDescription { m_wwiseEventID = 305u, m_olaValue = 0f };
		crowd.m_back = Scenes.Child("Back", go, new Vector3(0f, 0f, -20f)).AddComponent<AkAmbient>();
		crowd.m_front = Scenes.Child("Front", go, new Vector3(0f, 0f, 20f)).AddComponent<AkAmbient>();
		crowd.m_left = Scenes.Child("Left", go, new Vector3(-20f, 0f, 0f)).AddComponent<AkAmbient>();
		crowd.m_right = Scenes.Child("Right", go, new Vector3(20f, 0f, 0f)).AddComponent<AkAmbient>();
		return crowd;
	}

	// a mood: its event, and (jubilation only) the front and back ambiences id*10+1, +2
	static CrowdManager.CrowdDescription Mood(uint _id, float _amplitude)
	{
		CrowdManager.SpatializedSounds sounds = new CrowdManager.SpatializedSounds();
		// Only jubilation gets front and back ids; every other mood keeps both at 0.
		if (_id == 302u)
		{
			sounds.m_wwiseIDCrowdBack = 3021;
			sounds.m_wwiseIDCrowdFront = 3022;
		}
		// From amplitude a, speed is a+10 and desync a+20: jubilation (3) gets 3, 13 and 23 on all
		// four components.
		return new CrowdManager.CrowdDescription { m_wwiseEventID = _id, m_amplitude = Vector4.one * _amplitude, m_speed = Vector4.one * (_amplitude + 10f), m_desync = Vector4.one * (_amplitude + 20f), m_sounds = sounds };
	}

	// ---- the organ game: the organ (disabled until the intro rabbid shows the player), its score, its instruments

	// _keys: the instrument of each keyboard key; _sheet: the keys of the anthem (1-based), same for its variants.
	// The instruments for the keys are made on the organ from left to right: Dwarf a bell, Toucan a twister, the others
	// moo boxes. Under the organ, its zone sends back the toys that fall there.
	public static OrganicOrgan Organ(POI_IntroStadiumPlayer _intro, InstrumentItem.InstrumentId[] _keys, uint[] _sheet)
	{
		GameObject go = new GameObject("Organ");
		go.SetActive(false);
		// The zone's centre lies 0.7 below the organ, at y 0.1, and its height is 0.2, so it spans
		// y 0 to 0.2 just above the floor under the organ.
		go.transform.position = new Vector3(0f, 0.8f, 0.7f);
		BoxCollider zone = go.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.center = new Vector3(0f, -0.7f, 0f);
		zone.size = new Vector3(1.5f, 0.2f, 1f);
		OrganicOrgan organ = go.AddComponent<OrganicOrgan>();
		// Disabled here; the intro player POI passed in is what it waits on.
		organ.enabled = false;
		organ.m_playerIntroPOI = _intro;
		organ.m_arrayOfKeyboard = _keys;
		// The anthem and both variants share one array instance, so a change to one changes all
		// three.
		organ.m_musiqueKeyboard = organ.m_musiqueKeyboardVar1 = organ.m_musiqueKeyboardVar2 = _sheet;
		organ.m_arrayOfInstruments = new InstrumentItem[_keys.Length];
		organ.m_InstrumentOnTheKeyboard = new ItemMusic[_keys.Length];
		for (int i = 0; i < _keys.Length; i++)
		{
			InstrumentItem item = ScriptableObject.CreateInstance<InstrumentItem>();
			item.m_InstrumentId = _keys[i];
			item.m_InstrumentCard = Engine.CreatePrefab("Card_" + _keys[i]);
			organ.m_arrayOfInstruments[i] = item;
			// Key i lies at x -0.4 + 0.3i: keys 0, 1 and 2 sit at -0.4, -0.1 and 0.2, at height 1.
			organ.m_InstrumentOnTheKeyboard[i] = Instrument(_keys[i], new Vector3(-0.4f + 0.3f * i, 1f, 0.6f));
		}
		// Far ahead, near the TV at z 12.
		organ.m_CardTransform = Scenes.Child("Card", go, new Vector3(0f, 2f, 11f)).transform;
		organ.m_CardGood = Scenes.Child("CardGood", go);
		organ.m_CardGood.SetActive(false);
		Scenes.Set(organ, "m_scorePoints", Score());
		Scenes.Set(organ, "m_wwiseScreenGlitchID", c_glitch);
		go.SetActive(true);
		return organ;
	}

	public static UI_ScorePoints Score()
	{
		GameObject go = new GameObject("ScorePoints");
		go.SetActive(false);
		UI_ScorePoints score = go.AddComponent<UI_ScorePoints>();
		score.m_pointTemplate = Scenes.Child("Point", go).AddComponent<Image>();
		GameObject medals = Scenes.Child("Medal", go);
		score.m_UI_Medal = medals.AddComponent<UI_Medal>();
		score.m_UI_Medal.m_medals = new[] { Scenes.Child("Bronze", medals), Scenes.Child("Silver", medals), Scenes.Child("Gold", medals) };
		Array.ForEach(score.m_UI_Medal.m_medals, _medal => _medal.SetActive(false));
		go.SetActive(true);
		return score;
	}

	// An instrument on the organ: a toy the hand takes, that comes back to its place (RespawnItem). It rests where it
	// is put (no gravity: the engine stand-in has no solver to hold it on the organ) and slows down when thrown.
	public static ItemMusic Instrument(InstrumentItem.InstrumentId _id, Vector3 _position)
	{
		GameObject go = new GameObject("Instrument_" + _id);
		go.SetActive(false);
		go.transform.position = _position;
		go.tag = Constant.toyTag;
		go.layer = Tools.s_interactive;
		go.AddComponent<SphereCollider>().radius = 0.1f;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		body.drag = 5f;
		ItemMusic item;
		// Dwarf gets a bell and Toucan a twister; every other id gets a moo box.
		if (_id == InstrumentItem.InstrumentId.Dwarf)
		{
			ItemBell bell = go.AddComponent<ItemBell>();
			bell.wwiseIdGeneric = "Play_Bell_Generic";
			item = bell;
		}
		else if (_id == InstrumentItem.InstrumentId.Toucan)
		{
			ItemMoveTurn turn = go.AddComponent<ItemMoveTurn>();
			turn.wwiseIdGeneric = "Play_Toucan_Generic";
			turn.m_headRotate = Scenes.Child("Head", go).transform;
			Animation animation = go.AddComponent<Animation>();
			foreach (string clip in new[] { "m_animIdle", "m_animGrab", "m_animTurn", "m_animBack", "m_animGrabStart", "m_animIdleVar1", "m_animIdleVar2" })
			{
				// The clip takes the field name after "m_anim": m_animGrabStart becomes
				// "ToucanGrabStart".
				AnimationClip anim = new AnimationClip { name = "Toucan" + clip.Substring(6), length = 0.5f };
				animation.AddClip(anim, anim.name);
				typeof(ItemMoveTurn).GetField(clip).SetValue(turn, anim);
			}
			Scenes.Set(turn, "m_animation", animation);
			item = turn;
		}
		else
		{
			ItemBoiteAMeuh box = go.AddComponent<ItemBoiteAMeuh>();
			box.wwiseIdBreath = "Play_Meuh_Breath";
			item = box;
		}
		item.m_instrumentId = _id;
		item.m_noteSound = "Play_Note_" + _id;
		go.AddComponent<RespawnItem>().m_smokeFXPrefab = Rabbids.FX("FX_Smoke");
		go.SetActive(true);
		return item;
	}

	// The whack: a hammer lying at _position; grabbed, the mole comes up out of its hole (_hole, on the organ), and
	// squeaks when the hammer's head (its trigger) hits it.
	public static ItemMoveHit Whack(Vector3 _position, Vector3 _hole)
	{
		GameObject go = new GameObject("Whack");
		go.SetActive(false);
		go.transform.position = _position;
		go.tag = Constant.toyTag;
		go.layer = Tools.s_interactive;
		go.AddComponent<SphereCollider>().radius = 0.05f;
		// The hammer's head is a trigger on the same object as its grab sphere, both centred on
		// the hammer.
		BoxCollider head = go.AddComponent<BoxCollider>();
		head.isTrigger = true;
		head.size = Vector3.one * 0.1f;
		go.AddComponent<Rigidbody>().isKinematic = true;
		ItemMoveHit whack = go.AddComponent<ItemMoveHit>();
		whack.m_instrumentId = InstrumentItem.InstrumentId.Cat;
		whack.wwiseIdYell = "Play_Whack_Yell";
		whack.m_hole = new GameObject("Hole").transform;
		whack.m_hole.position = _hole;
		whack.m_hittingTarget = new GameObject("Mole");
		whack.m_hittingTarget.AddComponent<SphereCollider>().radius = 0.03f;
		whack.m_hittingTarget.AddComponent<Rigidbody>().isKinematic = true;
		// Hidden until the hammer is grabbed.
		whack.m_hittingTarget.SetActive(false);
		go.SetActive(true);
		return whack;
	}
}
