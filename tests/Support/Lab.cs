/*
 * Builds the hub and Office scenes out of code for tests, and loads them the way the game does.
 * Register restores the recorded statics and hands BuildLabo and BuildOffice to Engine as the
 * builders of "Labo" and "Office"; Go then loads a scene and waits until it is active. Both
 * builders start from Level, add components to inactive objects, fill their fields (private ones
 * through Scenes.Set) and activate each object last, so Awake and OnEnable see filled fields. The
 * built objects stay reachable through the public static fields, and the helpers such as Switch,
 * Toy and OtherToys can also be called from tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;

// The hub ("Labo") and the Office scenes, on Rabbids.BuildLevelBase. Each tutorial has one line (Wwise id 5000 + id),
// each video a URL and a Wwise id (6000 + rank).
public static class Lab
{
	/// <summary>
	/// BuildLabo fills Sequencer, Manager, Rabbid, Gun, CodeButton, PowerSwitch, CaveSwitch and
	/// Key; BuildOffice fills Office and Accident. Nothing here clears them, so each one keeps the
	/// object from the last build that set it.
	/// </summary>
	public static LaboSequencer Sequencer;
	public static LaboManager Manager;
	public static NPC_Controller Rabbid;
	/// <summary>
	/// Set inside LabManager, so every call of LabManager replaces it, whichever scene it is called
	/// for.
	/// </summary>
	public static itemSuckerGun Gun;
	public static GPE_Switch CodeButton, PowerSwitch, CaveSwitch;
	public static GameObject Key;
	public static officeSequencer Office;
	public static AccidentManager Accident;

	/// <summary>
	/// Maps each writable static field of the four lab types to the value it held when
	/// ReadFirstValues ran; ResetStatics writes these values back.
	/// </summary>
	static readonly Dictionary<FieldInfo, object> s_firstValues = new Dictionary<FieldInfo, object>();

	// The lab's statics as a game process starts with them.
	[ModuleInitializer]
	internal static void ReadFirstValues()
	{
		// Literal and init-only fields are skipped, so only writable statics are recorded. Reading
		// a static field first runs its type's static constructor, so the value recorded is the
		// one after the type's initializers. Statics of any other type are not covered.
		foreach (Type type in new[] { typeof(LaboSequencer), typeof(GPE_Gift), typeof(InventoryInteractiveItem), typeof(CaveManager) })
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					s_firstValues[field] = field.GetValue(null);
	}

	// A fresh game process.
	public static void ResetStatics()
	{
		// Values go back by reference: a recorded object is put back as the same instance that was
		// recorded.
		foreach (KeyValuePair<FieldInfo, object> first in s_firstValues)
			first.Key.SetValue(null, first.Value);
	}

	/// <summary>
	/// Statics are reset before the builders are handed over, so a test that calls Register starts
	/// from the values recorded at module load.
	/// </summary>
	public static void Register()
	{
		ResetStatics();
		Engine.RegisterScene("Labo", BuildLabo);
		Engine.RegisterScene("Office", BuildOffice);
	}

	// Loads the scene as the game does (leaving one saves).
	public static void Go(string _scene)
	{
		// While no loadingManager exists the scene goes straight through SceneManager; once one
		// does, it loads the scene with true as its second argument.
		if (loadingManager.Instance == null)
			SceneManager.LoadScene(_scene);
		else
			loadingManager.Instance.LoadScene(_scene, true);
		// RunUntil steps the engine until the active scene has the requested name, with a 5 second
		// limit; the extra Step then advances one more frame past the switch.
		Engine.RunUntil(() => SceneManager.GetActiveScene().name == _scene, 5f);
		Engine.Step();
	}

	// The level base, the tutorials, the armchair (once: it lives on with the rig).
	public static void Level()
	{
		// Every tutorialID value gets an asset whose Wwise id is 5000 plus the enum value (a value
		// of 12 gives 5012), and it is marked as general speaking when the enum name contains GEN.
		Rabbids.BuildLevelBase();
		List<TutorialAsset> tutorials = new List<TutorialAsset>();
		foreach (tutorialID id in Enum.GetValues(typeof(tutorialID)))
		{
			TutorialAsset tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
			tutorial.m_tutoID = id;
			tutorial.m_wwiseGUID = 5000u + (uint)id;
			tutorial.m_IsGeneralSpeaking = id.ToString().Contains("GEN");
			// Assets for tutoNone and for any value below it are still created but are left out of
			// the manager's array.
			if (id > tutorialID.tutoNone)
				tutorials.Add(tutorial);
		}
		UnityEngine.Object.FindObjectOfType<TutorialManager>().tutorials = tutorials.ToArray();
		GVRHalfHand hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>();
		// When the hand already has a chair from an earlier build, the chair, the inventory slots
		// and the tutorial UI are all left untouched.
		if (hand.m_armchairRef == null)
		{
			hand.m_armchairRef = Tools.Armchair();
			hand.m_armchairRef.GetComponent<MeshRenderer>().sharedMaterials = new[] { Mat("Chair"), Mat("ChairOutline") };
			// The slots are the m_inventoryItem of each InventoryInteractiveItem found under the
			// chair, in the order GetComponentsInChildren returns them.
			hand.transform.root.GetComponentInChildren<InventoryManager>().m_Slots = Array.ConvertAll(hand.m_armchairRef.GetComponentsInChildren<InventoryInteractiveItem>(), _slot => _slot.m_inventoryItem);
			hand.m_InventoryTutoUI = Scenes.Child("InventoryTuto", hand.gameObject);
		}
	}

	// The rabbids' aim with a tool (trigger ToolAim, MRK_Tool_Shoot), their look at it.
	public static void ToolAimState()
	{
		// ToolAim lasts 1 s and carries an MRK_Tool_Shoot event at frame 10; WatchTool lasts 2 s
		// and gets no transition here.
		Rabbids.AddState("ToolAim", 1f, Rabbids.Frames(Rabbids.Frame(10, "MRK_Tool_Shoot")));
		Rabbids.AddState("WatchTool", 2f);
		NPC_AnimConfig.OverrideControllers controllers = Rabbids.AnimConfig.m_overrideControllers;
		// The transition is added to each of the three override controllers, so the ToolAim
		// trigger reaches the state from any state in all of them.
		foreach (RuntimeAnimatorController controller in new[] { controllers.Default, controllers.Carrying, controllers.Code })
			controller.AddAnyStateTransition("ToolAim").AddCondition(AnimatorConditionMode.If, 0f, "ToolAim");
	}

	/// <summary>
	/// Besides building the manager, this sets the static Gun. The demo POIs and toys start as
	/// empty arrays, and BuildLabo later replaces m_toys.
	/// </summary>
	public static LaboManager LabManager(itemSuckerGun _gun, NPC_Controller _codeRabbid)
	{
		LaboManager lab = new GameObject("LaboManager").AddComponent<LaboManager>();
		lab.m_suckerGun = Gun = _gun;
		lab.m_codeRabbid = _codeRabbid;
		lab.m_normalConfig = ScriptableObject.CreateInstance<NPC_Config>();
		lab.m_demoPOIs = new POI_Demo_SuckerGun[0];
		lab.m_toys = new Toy[0];
		return lab;
	}

	/// <summary>
	/// Each call makes a new material on the Standard shader; only the name tells these materials
	/// apart.
	/// </summary>
	public static Material Mat(string _name)
	{
		return new Material(Shader.Find("Standard")) { name = _name };
	}

	/// <summary>
	/// The child is returned deactivated, so components added to it wait for its activation before
	/// Awake runs.
	/// </summary>
	static GameObject Inactive(string _name, GameObject _parent)
	{
		GameObject go = Scenes.Child(_name, _parent);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Playing is left to the caller; the default clip is a new, empty 1 s clip with the given
	/// name.
	/// </summary>
	static Animation Anim(GameObject _go, string _clip)
	{
		Animation anim = _go.AddComponent<Animation>();
		anim.playAutomatically = false;
		anim.clip = new AnimationClip { name = _clip, length = 1f };
		return anim;
	}

	// A switch: clicked, hit by a plunger, or unlocked by a key put in its box.
	public static GPE_Switch Switch(string _name, GameObject _parent, Vector3 _position, bool _click, bool _plunger = false, GameObject _key = null)
	{
		// Built inactive and switched on at the end, once every field is set.
		GameObject go = Scenes.Child(_name, _parent, _position);
		go.SetActive(false);
		// the hand puts its tool away before a Switch-layer one
		go.layer = _plunger ? 0 : (int)Constant.Layer.Switch;
		// A 0.4 m cube is the switch's hit box; a key switch also gets a trigger sphere further
		// down.
		go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		GPE_Switch sw = go.AddComponent<GPE_Switch>();
		sw.m_renderer = go.AddComponent<MeshRenderer>();
		// Two materials: the first is named after the switch, the second after its screen.
		sw.m_renderer.sharedMaterials = new[] { Mat(_name), Mat(_name + "Screen") };
		sw.m_highlightShader = Shader.Find("Outline");
		sw.m_switchSound = "Play_Switch";
		sw.m_interactWithPlunger = _plunger;
		sw.m_interactWithPlayerHand = _click;
		// Only clickable switches get a VRInteractiveItem; it goes into a private field, hence
		// Scenes.Set.
		if (_click)
			Scenes.Set(sw, "m_VRInteractiveItem", go.AddComponent<VRInteractiveItem>());
		// With a key, a trigger sphere of 0.3 m radius is added beside the 0.4 m box, and the key
		// object is stored on the switch.
		if (_key != null)
		{
			sw.m_key = _key;
			sw.m_keyTriggerSwitch = true;
			SphereCollider box = go.AddComponent<SphereCollider>();
			box.isTrigger = true;
			box.radius = 0.3f;
		}
		// The Animation holds a 1 s clip named On, while m_switchAnimOn is a separate 0.3 s clip
		// that has the same name.
		Scenes.Set(sw, "m_animComponent", Anim(go, "On"));
		Scenes.Set(sw, "m_switchAnimOn", new AnimationClip { name = "On", length = 0.3f });
		go.SetActive(true);
		return sw;
	}

	/// <summary>
	/// Walks the owner's public instance fields in the order GetFields returns them. A field whose
	/// name ends in videoUrl gets that name with _videoUrl replaced by .mp4 (intro_videoUrl becomes
	/// intro.mp4). A field ending in wwiseEventID gets the next id counting up from 6000.
	/// </summary>
	static GameObject Videos(object _owner, GameObject _root)
	{
		uint id = 6000u;
		foreach (FieldInfo field in _owner.GetType().GetFields())
		{
			if (field.Name.EndsWith("videoUrl"))
				field.SetValue(_owner, field.Name.Replace("_videoUrl", ".mp4"));
			else if (field.Name.EndsWith("wwiseEventID"))
				field.SetValue(_owner, id++);
		}
		// The player is an inactive child of the scene root, holding the video texture and the
		// auto-play component.
		GameObject player = Inactive("VideoPlayer", _root);
		player.AddComponent<GvrVideoPlayerTexture>();
		player.AddComponent<GVRSample.AutoPlayVideo>();
		return player;
	}

	// A gift, gift pack or code: a prop, its FX, its curves (to the player, the toy grows).
	static T Collectible<T>(string _name, Vector3 _position, uint _sound) where T : Component
	{
		// Left inactive for the caller, who sets its own fields and then activates it.
		GameObject go = Tools.Prop(_name, _position);
		go.SetActive(false);
		T item = go.AddComponent<T>();
		Scenes.Set(item, "m_fxMaterial", Mat(_name + "FX"));
		Scenes.Set(item, "m_renderer", go.GetComponent<Renderer>());
		Scenes.Set(item, "m_fx", go.AddComponent<ParticleSystem>());
		Scenes.Set(item, "m_fxWwiseID", _sound);
		// Each public AnimationCurve runs linearly over 0..1: m_scaleCurve goes from 1 to 1, a
		// name containing rotation or yTrans ends at 0, and any other curve goes from 0 to 1.
		foreach (FieldInfo field in typeof(T).GetFields())
			if (field.FieldType == typeof(AnimationCurve))
				field.SetValue(item, AnimationCurve.Linear(0f, field.Name == "m_scaleCurve" ? 1f : 0f, 1f, field.Name.Contains("rotation") || field.Name.Contains("yTrans") ? 0f : 1f));
		return item;
	}

	public static GPE_Gift Gift(Levels _level, Vector3 _position)
	{
		// The FX sound id is 7000 plus the level's value, so a level of value 2 posts 7002.
		GPE_Gift gift = Collectible<GPE_Gift>("Gift" + _level, _position, 7000u + (uint)_level);
		gift.tag = Constant.giftTag;
		gift.transform.rotation = Quaternion.Euler(0f, 40f, 0f);
		gift.m_levelOfTheGift = _level;
		gift.m_teaserGiftTutoID = tutorialID.Tuto_Common_SYN_191;
		gift.m_pickedGiftTutoID = tutorialID.Tuto_Common_SYN_213;
		// m_fxAnim is the very clip that Anim gave the new Animation component.
		gift.m_animation = Anim(gift.gameObject, "GiftFX");
		gift.m_fxAnim = gift.m_animation.clip;
		gift.gameObject.SetActive(true);
		return gift;
	}

	public static GPE_BlackBox Code(Vector3 _position)
	{
		// Sound id 7200. Unlike a gift, the Animation's default clip is a looping idle, and the FX
		// clip is added under the name CodeFX.
		GPE_BlackBox code = Collectible<GPE_BlackBox>("Code", _position, 7200u);
		code.tag = Constant.codeTag;
		code.m_animation = code.gameObject.AddComponent<Animation>();
		code.m_animation.clip = new AnimationClip { name = "CodeIdle", length = 1f, wrapMode = WrapMode.Loop };
		code.m_fxAnim = new AnimationClip { name = "CodeFX", length = 1f };
		code.m_animation.AddClip(code.m_fxAnim, "CodeFX");
		code.m_rigidBody = code.GetComponent<Rigidbody>();
		code.m_animDuration = 3f;
		code.gameObject.SetActive(true);
		return code;
	}

	public static T Toy<T>(Vector3 _position, NPC_Controller _npc) where T : Toy_POI
	{
		// The prop stays inactive until the caller activates it; OtherToys does this after setting
		// each toy's fields.
		GameObject go = Tools.Prop(typeof(T).Name, _position);
		go.SetActive(false);
		go.tag = Constant.toyTag;
		T toy = go.AddComponent<T>();
		toy.m_rigidBody = go.GetComponent<Rigidbody>();
		// The prop's Rigidbody is set neither kinematic nor gravity-driven, and the rotator spins
		// the toy at 30 degrees per second about y.
		toy.m_rigidBody.isKinematic = toy.m_rigidBody.useGravity = false;
		toy.m_rotator = go.AddComponent<UnityStandardAssets.Utility.AutoMoveAndRotate>();
		toy.m_rotator.rotateDegreesPerSecond.value = new Vector3(0f, 30f, 0f);
		// The slot is a separate root object with two materials; SlotOn is held apart as the
		// active material.
		toy.m_slot = new GameObject(go.name + "Slot").AddComponent<MeshRenderer>();
		toy.m_slot.sharedMaterials = new[] { Mat("Slot"), Mat("SlotOff") };
		toy.m_activeMaterial = Mat("SlotOn");
		toy.m_respawner = go.AddComponent<ToyRespawn>();
		// Only toys derived from Toy_POI_WithWaiter use _npc, and they get a disabled wait POI;
		// for any other toy _npc is ignored.
		Toy_POI_WithWaiter waiter = toy as Toy_POI_WithWaiter;
		if (waiter != null)
		{
			waiter.m_npc = _npc;
			waiter.m_waitPOI = new GameObject(go.name + "Wait").AddComponent<NPC_PointOfInterest>();
			waiter.m_waitPOI.mb_enabled = false;
		}
		return toy;
	}


	// The rabbids' toy states (before Spawn): dance (StartDance, StopDance: MRK_Dance_Stop), Bwaah, slaps.
	public static void ToyStates()
	{
		// Bwaah, Slap and SlapMirror are 1 s states with no transitions added here; DanceStop has
		// its marker at frame 10.
		foreach (string state in new[] { "Bwaah", "Slap", "SlapMirror" })
			Rabbids.AddState(state, 1f);
		Rabbids.AddState("DanceStop", 1f, Rabbids.Frames(Rabbids.Frame(10, "MRK_Dance_Stop")));
		// Unlike ToolAimState, these go on Rabbids.Controller, not on the override controllers.
		RuntimeAnimatorController c = Rabbids.Controller;
		c.AddState("Dance", 1f, true);
		c.AddParameter("Laugh", AnimatorControllerParameterType.Trigger);
		c.AddAnyStateTransition("Dance").AddCondition(AnimatorConditionMode.If, 0f, "StartDance");
		c.AddTransition("Dance", "DanceStop").AddCondition(AnimatorConditionMode.If, 0f, "StopDance");
	}

	// The frisbee, hand, radio and stick as the Labo holds them (places off), for _npc.
	public static (POI_Toy_Frisbee, POI_Toy_Hand, POI_Toy_Radio, POI_Toy_Stick) OtherToys(NPC_Controller _npc)
	{
		// The four toys stand at y 0.8 at x ±1 and z 0.5 or -1. The radio and the stick take the
		// same spots as the toys BuildLabo makes for the manager.
		POI_Toy_Frisbee frisbee = Toy<POI_Toy_Frisbee>(new Vector3(-1f, 0.8f, 0.5f), _npc);
		// Over 0..10 the impulse equals the force, so a force of 4 gives an impulse of 4.
		frisbee.m_impulseByForce = AnimationCurve.Linear(0f, 0f, 10f, 10f);
		frisbee.m_minLaunchingForce = 1f;
		Scenes.Set(frisbee, "m_impactSfx", "Play_Frisbee_Impact");
		POI_Toy_Hand hand = Toy<POI_Toy_Hand>(new Vector3(1f, 0.8f, 0.5f), _npc);
		hand.m_rootBone = Scenes.Child("Root", hand.gameObject).transform;
		// The rabbid collider is the first CapsuleCollider found under _npc.
		hand.m_rabbidCollider = _npc.GetComponentInChildren<CapsuleCollider>();
		hand.m_idleCollider = hand.gameObject.AddComponent<BoxCollider>();
		// The grabbed collider, 0.2 m on each side, starts disabled, while the idle one keeps its
		// default size.
		hand.m_grabbedCollider = hand.gameObject.AddComponent<BoxCollider>();
		hand.m_grabbedCollider.size = Vector3.one * 0.2f;
		hand.m_grabbedCollider.enabled = false;
		// These hashes match the Slap and SlapMirror states and the Laugh trigger that ToyStates
		// adds.
		hand.m_hitAnimID = Animator.StringToHash("Slap");
		hand.m_hitAnimMirrorID = Animator.StringToHash("SlapMirror");
		hand.m_laughParamID = Animator.StringToHash("Laugh");
		hand.m_hitSpeedByTime = new AnimationCurve();
		POI_Toy_Radio radio = Toy<POI_Toy_Radio>(new Vector3(-1f, 0.8f, -1f), _npc);
		radio.m_wwiseMusic = "Play_Radio";
		radio.m_wwiseMusicStop = "Stop_Radio";
		radio.m_raycastOffset = radio.m_changingDanceDelay = 1f;
		radio.mb_moveToPOI = false; // CheckNeedMoving moves it
		POI_Toy_Stick stick = Toy<POI_Toy_Stick>(new Vector3(1f, 0.8f, -1f), _npc);
		// The hash matches the Bwaah state added by ToyStates.
		Scenes.Set(stick, "m_bwaahAnimHash", Animator.StringToHash("Bwaah"));
		Scenes.Set(stick, "m_stopBwahID", 7300u);
		stick.m_highPos = 1.2f;
		stick.m_lowPos = 0.5f;
		// Each toy's POI is switched off before its object is activated.
		foreach (Toy_POI toy in new Toy_POI[] { frisbee, hand, radio, stick })
		{
			toy.mb_enabled = false;
			toy.gameObject.SetActive(true);
		}
		return (frisbee, hand, radio, stick);
	}

	static void BuildLabo()
	{
		// Level runs first so the rig, the hand and the tutorial manager exist. LabManager must
		// come before the sequencer, because the gun POI reads the static Gun it sets.
		Level();
		GameObject root = new GameObject("Labo");
		Rabbid = Rabbids.Spawn(new Vector3(-2f, 0f, 3f));
		Rabbid.m_category = NPC_Category.RabbidCode;
		Manager = LabManager(Tools.SuckerGun(new Vector3(-0.4f, 1f, 1f)), Rabbid);
		Key = Tools.Prop("CaveKey", new Vector3(0.6f, 1f, 1.1f));

		// The sequencer's object stays inactive until every field is filled and is activated on
		// the last line of the method.
		GameObject go = Inactive("LaboSequencer", root);
		LaboSequencer seq = Sequencer = go.AddComponent<LaboSequencer>();
		seq.m_rabbid = Rabbid.gameObject;
		seq.m_videoPlayer = Videos(seq, root);
		seq.m_screenVideo = Scenes.Child("Screen", root).AddComponent<MeshRenderer>();
		seq.m_suckerPOI = Scenes.Child("GrabToolPOI", Gun.gameObject).AddComponent<POI_Grab_Tool>();
		seq.m_suckerPOI.m_tool = Gun.transform;
		seq.m_suckerPOI.mb_enabled = false;
		seq.m_fakePEZ = Inactive("FakePEZ", root);
		seq.m_switchToOffice = Inactive("SwitchToOffice", root);
		seq.m_elevator = Inactive("Elevator", root);
		seq.m_caveDoor = Scenes.Child("CaveDoor", root);
		seq.m_caveKey = Key;
		seq.m_goToCaveAppearPOI = Inactive("GoToCavePOI", root).AddComponent<NPC_PointOfInterest>();

		GameObject screen = Scenes.Child("CodeScreen", root, new Vector3(0f, 2.5f, 5f));
		// Three text meshes, Code0 to Code2, sit on the screen at (0, 2.5, 5), with one background
		// renderer holding three materials.
		seq.m_codeTextMesh = new TextMesh[3];
		for (int i = 0; i < 3; i++)
			seq.m_codeTextMesh[i] = Scenes.Child("Code" + i, screen).AddComponent<TextMesh>();
		seq.m_codeBackground = screen.AddComponent<MeshRenderer>();
		seq.m_codeBackground.sharedMaterials = new[] { Mat("Screen0"), Mat("Screen1"), Mat("Screen2") };

		GameObject codeColumn = Scenes.Child("CodeRitual", root, new Vector3(0f, 0f, 2f));
		// The ColumnUp clip is moved into m_codeRitualAppear and cleared as the default clip, so
		// the column's Animation holds no default clip.
		seq.m_codeRitualAnimComponent = Anim(codeColumn, "ColumnUp");
		seq.m_codeRitualAppear = seq.m_codeRitualAnimComponent.clip;
		seq.m_codeRitualAnimComponent.clip = null;
		// The code button can't be clicked and reacts to the plunger only, which also puts it on
		// layer 0.
		seq.m_codeRitualButton = CodeButton = Switch("CodeButton", codeColumn, new Vector3(0f, 1.4f, 0f), false, true);
		seq.m_plungerTargetHitMaterial = Mat("TargetHit");
		// The duck column starts inactive at (1, 0, 0.5), and unlike the code column it keeps
		// DuckUp as its default clip.
		GameObject duckColumn = Inactive("DuckRitual", root);
		duckColumn.transform.position = new Vector3(1f, 0f, 0.5f);
		seq.m_duckRitualAnimComponent = Anim(duckColumn, "DuckUp");
		seq.m_duckRitualAppear = seq.m_duckRitualAnimComponent.clip;
		// The cave switch can't be clicked or hit by the plunger; the Key prop triggers it, and
		// the cave door's DoorOpen animation is its target.
		seq.m_caveSwitch = CaveSwitch = Switch("CaveSwitch", duckColumn, new Vector3(0f, 1.2f, 0f), false, false, Key);
		CaveSwitch.m_targetAnimComponent = Anim(seq.m_caveDoor, "DoorOpen");

		GameObject powerBox = Scenes.Child("PowerBox", root);
		// Switch returns an active object, so the power switch is hidden again right away.
		seq.m_switchPower = PowerSwitch = Switch("PowerSwitch", powerBox, new Vector3(-1.5f, 1.2f, 2f), true);
		PowerSwitch.gameObject.SetActive(false);
		seq.m_switchPowerBox = Anim(powerBox, "BoxOpen");
		seq.m_offlineChairMaterial = Mat("ChairOffline");
		seq.m_offlineChairRenderer = Scenes.Child("OfflineChair", root).AddComponent<MeshRenderer>();
		seq.m_offlineChairRenderer.sharedMaterial = Mat("OfflineChairOutline");

		Manager.m_elevatorTeleportWaypoint = Tools.Waypoint("ElevatorWaypoint", new Vector3(3f, 0f, -2f));
		// The radio unlocks at Lab and the stick at Stadium. Each gets a gift pack 2.5 m further
		// along z with sound 7100, so the radio at (-1, 0.8, -1) has its pack at (-1, 0.8, 1.5).
		Manager.m_toys = new[] { new Toy { m_unlockingLevel = Levels.Lab, m_toyPOI = Toy<POI_Toy_Radio>(new Vector3(-1f, 0.8f, -1f), Rabbid) },
			new Toy { m_unlockingLevel = Levels.Stadium, m_toyPOI = Toy<POI_Toy_Stick>(new Vector3(1f, 0.8f, -1f), Rabbid) } };
		foreach (Toy toy in Manager.m_toys)
		{
			GPE_GiftPack pack = Collectible<GPE_GiftPack>("GiftPack" + toy.m_unlockingLevel, toy.m_toyPOI.transform.position + new Vector3(0f, 0f, 2.5f), 7100u);
			pack.m_levelOfTheGift = toy.m_unlockingLevel;
			pack.m_toy = toy.m_toyPOI;
			pack.gameObject.SetActive(true);
		}
		go.SetActive(true);
	}


	static void BuildOffice()
	{
		// Level runs first, then the sequencer is filled while inactive. Both the sequencer and
		// the door's map loader are given "Labo" as the scene to load.
		Level();
		GameObject root = new GameObject("Office");
		GameObject go = Inactive("OfficeSequencer", root);
		officeSequencer office = Office = go.AddComponent<officeSequencer>();
		office.m_videoPlayer = Videos(office, root);
		office.m_videoScreen = Scenes.Child("Screen", root).AddComponent<MeshRenderer>();
		Scenes.Set(office, "m_sceneToLoadStr", "Labo");
		// The general screen stays inactive; it holds a 1 × 1 × 0.1 collider and the interactive
		// item that the sequencer watches.
		GameObject general = Inactive("GeneralScreen", root);
		general.transform.position = new Vector3(-1.5f, 1.8f, 3f);
		general.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		office.m_lookingGeneralItem = general.AddComponent<VRInteractiveItem>();
		office.m_switch = Switch("DoorButton", root, new Vector3(1f, 1.2f, 1.5f), true);
		// The map loader sits on the door button itself, is bound to that button, and waits 0.5 s.
		GPE_MapLoader loader = office.m_switch.gameObject.AddComponent<GPE_MapLoader>();
		Scenes.Set(loader, "m_sceneToLoadStr", "Labo");
		Scenes.Set(loader, "m_switch", office.m_switch);
		loader.m_delay = 0.5f;

		// The accident zone is a trigger box at (-2, 0.5, 2), and the gift hangs 0.5 m above it.
		GameObject zone = Inactive("Accident", root);
		zone.transform.position = new Vector3(-2f, 0.5f, 2f);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		AccidentManager accident = Accident = zone.AddComponent<AccidentManager>();
		accident.m_accidentAnim = Anim(zone, "Accident");
		GameObject gift = Scenes.Child("Gift", root, new Vector3(-2f, 1f, 2f));
		accident.m_giftAnim = Anim(gift, "GiftOut");
		accident.m_giftIdleAnim = Anim(Scenes.Child("GiftIdle", gift), "GiftIdle");
		// The gift's idle animation starts disabled, and its Rigidbody is set neither kinematic
		// nor gravity-driven.
		accident.m_giftIdleAnim.enabled = false;
		accident.m_giftRigidBody = gift.AddComponent<Rigidbody>();
		accident.m_giftRigidBody.isKinematic = accident.m_giftRigidBody.useGravity = false;
		// Each sound is the field name without its first two characters, after Play_, so
		// m_giftSound becomes Play_giftSound.
		foreach (string sound in new[] { "m_swirlSound", "m_bigAccident", "m_smallAccident", "m_giftReboundSound", "m_giftSound" })
			Scenes.Set(accident, sound, "Play_" + sound.Substring(2));
		accident.m_soundMinTriggerHeight = 0.8f;
		// The zone is activated before the sequencer, and each one only after its own fields are
		// set.
		zone.SetActive(true);
		go.SetActive(true);
	}
}
