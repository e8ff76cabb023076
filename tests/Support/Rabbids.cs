using System;
using System.Reflection;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using VRStandardAssets.Utils;

// Rabbids: a working rabbid as the game's prefab holds it, and the level objects rabbids need.
//   Rabbids.BuildLevelBase();     in a level's scene builder, first: the player rig (unless one lives on), SceneController,
//                                 NPC_PerfManager, FXPoolManager, TutorialManager, YesNoRecognizer, a floor (Environment, y 0)
//   Rabbids.LoadLevel(() => {});  or: register and load a scene of the level base plus what the action builds
//   Rabbids.AddState("Eat", 1f, Rabbids.Events(Rabbids.Enter("MRK_Eat_Start")));     a level's own state, before Spawn
//   NPC_Controller r = Rabbids.Spawn(pos, new BTAction_FindPOI(), new BTAction_ActivatePOI());  tree: Sequencer of tasks
//   NPC_Controller r = Rabbids.Spawn(pos, someBTNode);                                          or any tree
// NPC_PerfManager ticks the trees as frames run. Rabbids.AnimConfig's hashes are baked as the editor tool would: ANIM_X =
// state "X", PARAM_X = parameter "X", MRK_X = event "MRK_X" (Rabbids.Mark). Rabbids.Controller (the Default controller;
// Carrying and Code are copies) has a 1 s state per ANIM_ name going back to Idle, the look-at layers, and the clips'
// events: Idle MRK_Idle_Start, Run (trigger StartMove) MRK_Run_Start, Take* MRK_Grab_Start/Stop (frames 10, 20), Throw*
// and DropObject (trigger DropCarriedObj) MRK_Throw_Stop, Give (bool) MRK_Connected_Start. The player's gaze (the remote's
// ray, straight ahead) connects a rabbid looked at for 2 s (NPC_Config): keep rabbids off it unless that is wanted.
public static class Rabbids
{
	public static NPC_AnimConfig AnimConfig;
	public static RuntimeAnimatorController Controller;
	public static NPC_Config Config;
	public static Transform Spawner;

	static RuntimeAnimatorController[] s_controllers;
	static EyeConfiguration s_eyes;
	static int s_count;

	static readonly string[] s_additiveLayers = { "LookAtH", "LookAtV", "ChestH", "ChestV", "EarsH", "Tilt", "EyeH", "EyeConvergenceH", "EyeV", "EyeAnim" };
	static readonly string[] s_boolParams = { "Moving", "Give", "Yes", "No", "WalkLaugh", "WalkSulky", "DontJumpOnStart", "DestinationReached", "GiantPlayer" };

	public static int Mark(string _mrk)
	{
		return Animator.StringToHash(_mrk);
	}

	// ---- the level

	// Registers and loads a scene holding the level base and what _more builds; runs its first frame.
	public static void LoadLevel(Action _more = null)
	{
		Engine.RegisterScene("RabbidsLevel", () =>
		{
			BuildLevelBase();
			if (_more != null)
				_more();
		});
		UnityEngine.SceneManagement.SceneManager.LoadScene("RabbidsLevel");
		Engine.Step();
	}

	public static void BuildLevelBase()
	{
		// First, so nothing the level builds sees statics left by an earlier test.
		ResetStatics();
		GVRHalfHand hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>();
		// A rig kept across scene loads is reused; the hand is then looked up again on whichever
		// rig is used.
		GameObject rig = hand != null ? hand.transform.root.gameObject : Scenes.BuildRig();
		hand = rig.GetComponentInChildren<GVRHalfHand>();
		Transform player = rig.transform.Find("Player");

		GameObject scene = new GameObject("SceneController");
		Blackboard sceneBoard = scene.AddComponent<Blackboard>();
		sceneBoard.SetValue("PlayerPos", player);
		sceneBoard.SetValue("PlayerHand", hand.transform);
		Spawner = Scenes.Child("Spawner", scene, new Vector3(0f, 0f, 3f)).transform;
		scene.AddComponent<SceneController>().m_SpawnerList.Add(Spawner);

		NPC_PerfManager perf = new GameObject("NPC_PerfManager").AddComponent<NPC_PerfManager>();
		perf.m_frustrumMask = NPC_Controller.ComponentActivityMask.NavMeshAgent | NPC_Controller.ComponentActivityMask.Animator
			| NPC_Controller.ComponentActivityMask.Collider | NPC_Controller.ComponentActivityMask.VRInteractiveItem;
		perf.m_culledMask = NPC_Controller.ComponentActivityMask.NavMeshAgent | NPC_Controller.ComponentActivityMask.Animator;

		GameObject fxRoot = new GameObject("FXPoolManager");
		// Inactive until its prefabs are set, so the pool's Awake and OnEnable see them.
		fxRoot.SetActive(false);
		FXPoolManager fx = fxRoot.AddComponent<FXPoolManager>();
		fx.m_fxEnabled = true;
		// An empty array, not null: no FX are started.
		fx.m_startFXs = new GameObject[0];
		fx.m_respawnFX = FX("FX_Respawn");
		fx.m_technoAppearFX = FX("FX_TechnoAppear");
		fx.m_technoDisappearFX = FX("FX_TechnoDisappear");
		fxRoot.SetActive(true);

		GameObject tutoRoot = new GameObject("TutorialManager");
		tutoRoot.SetActive(false);
		TutorialManager tutorials = tutoRoot.AddComponent<TutorialManager>();
		tutorials.tutorials = new TutorialAsset[0];
		// the armchair's speaker is the synthetic voice's source (Armchair.Start sets it)
		Scenes.Set(tutorials, "m_syntheticSource", Scenes.Child("SyntheticSpeaker", rig));
		tutoRoot.SetActive(true);
		// Added only when none exists, since a rig that lives on already carries one.
		if (UnityEngine.Object.FindObjectOfType<YesNoRecognizer>() == null)
			Scenes.Child("YesNoRecognizer", rig).AddComponent<YesNoRecognizer>();

		GameObject floor = new GameObject("Floor");
		floor.layer = (int)Constant.Layer.Environment;
		BoxCollider ground = floor.AddComponent<BoxCollider>();
		// 200 by 200 with its centre 0.5 below, so its top face lies at y 0.
		ground.size = new Vector3(200f, 1f, 200f);
		ground.center = new Vector3(0f, -0.5f, 0f);

		BuildAnimation();
	}

	// A fresh game process: the statics a previous run (test) left behind.
	static void ResetStatics()
	{
		AIUtils.m_tutoPlaying = tutorialID.invalid;
		// These fields are private statics, so they are reached by reflection.
		typeof(AIUtils).GetField("m_tutoRegistered", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(AIUtils).GetField("m_videoTriggered", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		AnimControllerOverrideEvent.s_animControllerSwapped.Clear();
		// Rabbid names start again at Rabbid0.
		s_count = 0;
	}

	// An FX prefab as the FX pool holds them: each child is a level of detail with its particle system.
	public static GameObject FX(string _name)
	{
		GameObject prefab = Engine.CreatePrefab(_name);
		Scenes.Child("LOD0", prefab).AddComponent<ParticleSystem>().startLifetime = 0.2f;
		return prefab;
	}

	// ---- the rabbid

	public static NPC_Controller Spawn(Vector3 _position, params Task[] _tasks)
	{
		BTNode[] nodes = new BTNode[_tasks.Length];
		for (int i = 0; i < _tasks.Length; i++)
		{
			ActionTask action = _tasks[i] as ActionTask;
			// Any task that is not an ActionTask is cast to ConditionTask; another Task type
			// throws InvalidCastException.
			nodes[i] = action != null ? new ActionNode(action) : (BTNode)new ConditionNode((ConditionTask)_tasks[i]);
		}
		// With no tasks the root is null, and the rabbid gets no graph.
		return Spawn(_position, _tasks.Length > 0 ? new Sequencer(nodes) : null);
	}

	public static NPC_Controller Spawn(Vector3 _position, BTNode _root)
	{
		GameObject go = new GameObject("Rabbid" + (s_count++));
		// Inactive until every reference below is set, so NPC_Controller and the rest see a
		// complete rabbid when they wake.
		go.SetActive(false);
		go.tag = Constant.rabbidTag;
		go.transform.position = _position;

		GameObject root = Scenes.Child("Root", go);
		Transform head = Scenes.Child("Head", root, new Vector3(0f, 0.8f, 0f)).transform;
		Transform snapBone = Scenes.Child("Hand_R", root, new Vector3(0.25f, 0.5f, 0.2f)).transform;
		Transform handSnap = Scenes.Child("HandSnap", root).transform;
		GameObject blob = Scenes.Child("Blob", go);
		MeshRenderer blobRenderer = blob.AddComponent<MeshRenderer>();
		blobRenderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = "BlobShadow" };
		MeshRenderer skin = Scenes.Child("Body", root).AddComponent<MeshRenderer>();

		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		// the body's collider on a child tagged as a rabbid, as the prefab holds it (the hand's ray takes its parent)
		GameObject bodyCollider = Scenes.Child("BodyCollider", go);
		bodyCollider.tag = Constant.rabbidTag;
		CapsuleCollider capsule = bodyCollider.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0f, 0.5f, 0f);
		capsule.radius = 0.3f;
		capsule.height = 1f;
		NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
		agent.stoppingDistance = 0.1f;
		agent.radius = 0.3f;
		agent.enabled = false;	// SetDestination enables it, the obstacle stands while the rabbid stays
		NavMeshObstacle obstacle = go.AddComponent<NavMeshObstacle>();
		Animator animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = Controller;
		Blackboard board = go.AddComponent<Blackboard>();
		// The blackboard declares each variable the trees read, objects as null and flags as
		// false.
		foreach (string name in new[] { "LookAtTarget", "TargetObject", "PointOfInterest", "CarriedObject", "GiveTarget", "GiveTargetHand", "HitEvent", "ObjectToBring" })
			board.SetValue(name, null);
		foreach (string name in new[] { "Connected", "ShortConnection", "HitRabbid", "Flee", "Coucou", "GiantPlayer", "DropCarriedObject", "CarriedObjectStolen", "DropGivingObjectIfFail", "Mimic" })
			board.SetValue(name, false);
		BehaviourTreeOwner owner = go.AddComponent<BehaviourTreeOwner>();
		owner.graph = _root != null ? new BehaviourTree { root = _root } : null;
		LODGroup lod = go.AddComponent<LODGroup>();

		// A child of the rabbid, not of Head, placed at the head's local position; Root sits at
		// the rabbid's origin, so both land at the same spot.
		GameObject headObject = Scenes.Child("HeadCollider", go, head.localPosition);
		SphereCollider headCollider = headObject.AddComponent<SphereCollider>();
		headCollider.radius = 0.25f;
		VRInteractiveItem item = headObject.AddComponent<VRInteractiveItem>();

		NPC_Controller npc = go.AddComponent<NPC_Controller>();
		npc.m_animRefs = new NPC_AnimReferences { m_eventPositions = new[] { go.transform, head }, m_root = root.transform, m_headBone = head, m_snapBone = snapBone, m_handSnap = handSnap };
		npc.m_config = Config;
		npc.m_animConfig = AnimConfig;
		npc.m_category = NPC_Category.Category1;
		npc.m_LODGroup = lod;
		npc.m_VRInteractiveItem = item;
		npc.m_rigidBody = body;
		npc.m_navMeshAgent = agent;
		npc.m_navMeshObstacle = obstacle;
		npc.m_animator = animator;
		npc.m_transform = go.transform;
		npc.m_rabbidHead = headCollider;
		npc.m_blackboard = board;
		npc.m_skins = new Renderer[] { skin };
		Scenes.Set(npc, "m_colliderObject", headObject);
		// The rabbid serves as its own gameplay event system.
		Scenes.Set(npc, "m_gameplayEventSystem", npc);

		headObject.AddComponent<NPC_Collider>().m_NPCController = npc;

		NPC_LookAt lookAt = go.AddComponent<NPC_LookAt>();
		lookAt.m_config = s_eyes;
		lookAt.m_tiltByHeadWeight = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		lookAt.m_eyeByYDiff = AnimationCurve.Linear(-1f, 0f, 1f, 1f);
		Scenes.Set(lookAt, "m_blackboard", board);
		Scenes.Set(lookAt, "m_controller", npc);
		npc.m_lookAtComponent = lookAt;

		BlobShadow shadow = go.AddComponent<BlobShadow>();
		shadow.m_blob = blob;
		// One bit per layer: only the Environment layer, which the floor is on.
		shadow.m_mask = 1 << (int)Constant.Layer.Environment;
		Scenes.Set(shadow, "m_blobRenderer", blobRenderer);
		Scenes.Set(npc, "m_shadowComponent", shadow);

		go.SetActive(true);
		return npc;
	}

	// ---- the animation data: config, controllers, frame events

	static void BuildAnimation()
	{
		Config = ScriptableObject.CreateInstance<NPC_Config>();
		Config.m_maxSpeed = 6f;
		Config.m_lookAtConnectionLimit = 2f;

		s_eyes = ScriptableObject.CreateInstance<EyeConfiguration>();

		AnimConfig = ScriptableObject.CreateInstance<NPC_AnimConfig>();
		foreach (FieldInfo field in typeof(NPC_AnimConfig).GetFields())
		{
			if (field.FieldType != typeof(int))
				continue;
			string name = field.Name;
			// MRK_ fields hash their full name; the others drop everything up to the first
			// underscore, so ANIM_Run hashes "Run" and PARAM_StartMove hashes "StartMove". Only
			// int fields are set, so the LENGTH_ values are set by hand below.
			field.SetValue(AnimConfig, Animator.StringToHash(name.StartsWith("MRK_") ? name : name.Substring(name.IndexOf('_') + 1)));
		}
		AnimConfig.LENGTH_Tool_WatchTool = 2f;
		AnimConfig.LENGTH_Tool_TeleportDisappear = 1f;

		s_controllers = new[] { AnimController("Default"), AnimController("Carrying"), AnimController("Code") };
		Controller = s_controllers[0];
		AnimConfig.m_overrideControllers = new NPC_AnimConfig.OverrideControllers { Default = s_controllers[0], Carrying = s_controllers[1], Code = s_controllers[2] };

		RabbidAdditiveAnimations additive = new RabbidAdditiveAnimations();
		foreach (FieldInfo field in typeof(RabbidAdditiveAnimations).GetFields())
		{
			// The field name from its third character, the first letter upper-cased: a field
			// m_eyeV would give "EyeV". m_layer is its index in s_additiveLayers plus one, above
			// the base layer; a name not listed gives layer 0.
			string layer = field.Name.Substring(2, 1).ToUpper() + field.Name.Substring(3);
			// One frame at 30 frames per second.
			field.SetValue(additive, new AdditiveAnimation { m_hash = Animator.StringToHash(layer), m_layer = Array.IndexOf(s_additiveLayers, layer) + 1, m_secondFrame = 1f / 30f });
		}
		AnimConfig.m_additiveAnims = additive;
	}

	static RuntimeAnimatorController AnimController(string _name)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "Rabbid_" + _name };
		foreach (FieldInfo field in typeof(NPC_AnimConfig).GetFields())
		{
			if (!field.Name.StartsWith("PARAM_"))
				continue;
			string name = field.Name.Substring(6);
			// Bools are the listed names plus any Surgery name, floats are Speed and TargetSpeed,
			// DanceIndex is an int, and every other parameter is a trigger.
			AnimatorControllerParameterType type = Array.IndexOf(s_boolParams, name) >= 0 || name.StartsWith("Surgery") ? AnimatorControllerParameterType.Bool
				: name == "Speed" || name == "TargetSpeed" ? AnimatorControllerParameterType.Float
				: name == "DanceIndex" ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Trigger;
			// Of all the parameters, only DestinationReached starts true.
			controller.AddParameter(name, type).defaultBool = name == "DestinationReached";
		}

		controller.AddState("Idle", 2f, true).AddBehaviour(Events(Enter("MRK_Idle_Start")));
		controller.AddState("Run", 1f, true).AddBehaviour(Events(Enter("MRK_Navigation_Start", "MRK_Run_Start"), Enter("MRK_Navigation_Stop", "MRK_Run_Stop")));
		// Not to itself, so a StartMove fired while running does not restart Run.
		controller.AddAnyStateTransition("Run").AddCondition(AnimatorConditionMode.If, 0f, "StartMove").canTransitionToSelf = false;
		controller.AddTransition("Run", "Idle").AddCondition(AnimatorConditionMode.If, 0f, "DestinationReached");
		controller.AddState("Give", 1f, true).AddBehaviour(Events(Enter("MRK_Connected_Start"), Enter("MRK_Give_Stop")));
		controller.AddAnyStateTransition("Give").AddCondition(AnimatorConditionMode.If, 0f, "Give").canTransitionToSelf = false;
		controller.AddTransition("Give", "Idle").AddCondition(AnimatorConditionMode.IfNot, 0f, "Give");
		AddState(controller, "DropObject", 1f, Frames(Frame(15, "MRK_Throw_Stop")));
		controller.AddAnyStateTransition("DropObject").AddCondition(AnimatorConditionMode.If, 0f, "DropCarriedObj");

		foreach (FieldInfo field in typeof(NPC_AnimConfig).GetFields())
		{
			// Idle and Give are already added above with their own events, so they are skipped
			// here.
			if (!field.Name.StartsWith("ANIM_") || field.Name == "ANIM_Idle" || field.Name == "ANIM_Give")
				continue;
			string name = field.Name.Substring(5);
			AnimEventSender events = name.StartsWith("Take") ? Frames(Frame(10, "MRK_Grab_Start"), Frame(20, "MRK_Grab_Stop"))
				: name.StartsWith("Throw") ? Frames(Frame(10, "MRK_Throw_Frame"), Frame(20, "MRK_Throw_Stop"))
				: name.StartsWith("Hit") ? Events(Enter("MRK_Hit_Start"), default(EventValue), Frame(25, "MRK_Hit_Stop"))
				: null;
			AddState(controller, name, 1f, events);
		}

		for (int i = 0; i < s_additiveLayers.Length; i++)
		{
			// Layers are added in the order of s_additiveLayers, the order the additive
			// animations' m_layer numbers assume; each layer gets a single state of its own name.
			controller.AddState(s_additiveLayers[i], 1f, false, controller.AddLayer(s_additiveLayers[i]));
		}
		return controller;
	}

	// A state of the base layer (on every rabbid controller) that goes back to Idle when its clip ends.
	public static void AddState(string _name, float _length, StateMachineBehaviour _behaviour = null)
	{
		// s_controllers is only set by BuildLevelBase, so this must run after it and before the
		// rabbids that use the state are spawned.
		foreach (RuntimeAnimatorController controller in s_controllers)
			AddState(controller, _name, _length, _behaviour);
	}

	static void AddState(RuntimeAnimatorController _controller, string _name, float _length, StateMachineBehaviour _behaviour)
	{
		AnimatorState state = _controller.AddState(_name, _length);
		if (_behaviour != null)
			state.AddBehaviour(_behaviour);
		// Exit time 1: back to Idle once the clip has played through.
		_controller.AddTransition(_name, "Idle").SetExitTime(1f);
	}

	// An AnimEventSender as the clips' events were baked into it.
	public static AnimEventSender Events(EventValue _onEnter, EventValue _onExit = default(EventValue), params AnimEventSender.KeyPair[] _frames)
	{
		AnimEventSender sender = ScriptableObject.CreateInstance<AnimEventSender>();
		sender.m_onEnterEvents = _onEnter;
		sender.m_onFrameEvents = _frames;
		sender.m_onExitEvents = _onExit;
		return sender;
	}

	public static AnimEventSender Frames(params AnimEventSender.KeyPair[] _frames)
	{
		return Events(default(EventValue), default(EventValue), _frames);
	}

	public static EventValue Enter(string _mrk, string _animMrk = null)
	{
		// With no anim mark the anim event hash stays 0.
		return new EventValue { m_eventHash = Mark(_mrk), m_animEventHash = _animMrk != null ? Mark(_animMrk) : 0 };
	}

	public static AnimEventSender.KeyPair Frame(int _frame, string _mrk)
	{
		return new AnimEventSender.KeyPair { m_frame = _frame, m_eventValue = Enter(_mrk) };
	}
}
