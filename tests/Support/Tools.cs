/*
 * Builds the test fixtures by hand: props, the hand's tools, waypoints, the armchair with its
 * inventory ring and vaults, and the hub map with the rig. Tool<T> is the shared base for every
 * gun: it adds the tag, layer, collider, renderer and a "Canon" child, which each gun then wires
 * to its own fields. Armchair reuses SuckerGun, TeleportGun and WorldShrinker with _prefab set, so
 * they serve as slot prefabs. LoadMap puts that armchair on the rig's hand inside a scene builder.
 * SwipeDown and PointAt then drive the controller frame by frame.
 */
using System;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;
using MallMiniGame;

// The hand's tools, the armchair, waypoints and props as their prefabs hold them, and the hub map with the rig.
public static class Tools
{
	/// <summary>
	/// Layer numbers kept as ints, both for GameObject.layer and for the shifts that build the
	/// layer masks below.
	/// </summary>
	public static readonly int s_interactive = (int)Constant.Layer.Interactive;
	public static readonly int s_ui = (int)Constant.Layer.UI3D;

	// The hub map: the rig (its hand spawns the armchair), the level's controller and tutorials, what _build adds.
	// Runs its first half second: the armchair's ring hides after 0.4 s.
	public static GVRHalfHand LoadMap(Action<GVRHalfHand> _build = null)
	{
		// The builder runs when "Labo" loads, so everything in it exists only after LoadScene; the
		// rig comes first because the hand it holds is needed for the armchair and the inventory
		// manager.
		Engine.RegisterScene("Labo", () =>
		{
			GVRHalfHand hand = Scenes.BuildRig().GetComponentInChildren<GVRHalfHand>();
			hand.m_armchairRef = Armchair();
			// The inventory's slots are the items of the armchair's three InventoryInteractiveItem
			// children, in the order GetComponentsInChildren returns them; the swap button has no
			// such component, so it adds no slot.
			hand.transform.root.GetComponentInChildren<InventoryManager>().m_Slots = Array.ConvertAll(
				hand.m_armchairRef.GetComponentsInChildren<InventoryInteractiveItem>(), _slot => _slot.m_inventoryItem);
			// An empty tutorial list gives the manager nothing to start.
			new GameObject("TutorialManager").AddComponent<TutorialManager>().tutorials = new TutorialAsset[0];
			GameObject level = new GameObject("SceneController");
			level.AddComponent<Blackboard>();
			level.AddComponent<SceneController>();
			// _build runs last, so it can change or add to the rig, armchair, tutorials and
			// controller built above.
			_build?.Invoke(hand);
		});
		SceneManager.LoadScene("Labo");
		Engine.RunSeconds(0.5f);
		// Returns the GVRHalfHand singleton as it stands after the half second, not the local hand
		// captured inside the builder.
		return GVRHalfHand.Instance;
	}

	// A finger swept down the touchpad (the swipe that opens the armchair's inventory).
	public static void SwipeDown()
	{
		// Touch at y 0.2 for one frame, then at y 0.8 for the next: the swipe is the change
		// between two steps.
		GvrController.SetTouch(new Vector2(0.5f, 0.2f));
		Engine.Step();
		GvrController.SetTouch(new Vector2(0.5f, 0.8f));
		Engine.Step();
		// Releasing and running half a second lets the armchair's open animation and any reaction
		// to the swipe finish before the test checks.
		GvrController.ReleaseTouch();
		Engine.RunSeconds(0.5f);
	}

	// Turns the controller until the remote's ray hits _target or a child of it.
	public static bool PointAt(GameObject _target, int _maxFrames = 30)
	{
		// Each frame re-aims, steps once, then reads the remote raycast; with _maxFrames 0 it
		// returns false without stepping.
		for (int i = 0; i < _maxFrames; i++)
		{
			PlayerInput.Aim(_target);
			Engine.Step();
			Collider hit = RaycastManager.Instance.GetRemoteRaycastHit().collider;
			// IsChildOf is also true for the target itself, so a hit on the target's own collider
			// counts as well as one on a child.
			if (hit != null && hit.transform.IsChildOf(_target.transform))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A new material on every call, so no two objects share one; this keeps the laser item's
	/// highlight and normal materials distinct.
	/// </summary>
	static Material NewMaterial() => new Material(Shader.Find("Standard"));

	// A prop at rest (kinematic until a hand lets it go).
	public static GameObject Prop(string _name, Vector3 _position, int _layer = -1)
	{
		GameObject go = new GameObject(_name);
		go.transform.position = _position;
		// Any negative _layer, the default -1 included, puts the prop on the interactive layer.
		go.layer = _layer < 0 ? s_interactive : _layer;
		go.AddComponent<SphereCollider>().radius = 0.1f;
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
		return go;
	}

	// A prop that leaves a copy from its pool when taken (no contact solver here: no gravity on the shelf)
	public static GameObject EndlessProp(string _name, Vector3 _position)
	{
		// The pool's prefab gets its own collider and gravity-free rigidbody, so copies taken from
		// the pool behave like the original prop.
		GameObject copy = Engine.CreatePrefab(_name);
		copy.AddComponent<SphereCollider>().radius = 0.1f;
		copy.AddComponent<Rigidbody>().useGravity = false;
		GameObject go = Prop(_name, _position);
		go.GetComponent<Rigidbody>().useGravity = false;
		PoolItem endless = go.AddComponent<PoolItem>();
		// Each endless prop gets its own pool on a new holder object, named after the prop, with
		// two copies to allocate.
		endless.m_itemPool = Pool(new GameObject(_name + "Pool"), copy);
		endless.m_nbAlloc = 2;
		return go;
	}

	public static PoolManager Pool(GameObject _holder, GameObject _prefab)
	{
		// The manager lives on _holder, so the pool moves and dies with that object.
		PoolManager pool = _holder.AddComponent<PoolManager>();
		pool.m_prefab = _prefab;
		return pool;
	}

	// A UI laser on the remote (passing over the hand and the props) and an item for it.
	public static ControllerInteractiveItem Laser(GameObject _remote, Vector3 _target)
	{
		ControllerRaycaster laser = Scenes.Child("Laser", _remote).AddComponent<ControllerRaycaster>();
		Scenes.Set(laser, "m_RayLength", 20f);
		// Shift binds tighter than |, so the mask is the ignore-raycast bit OR the interactive
		// bit; the UI layer stays outside it, which is why the target below, on the UI layer, can
		// be hit.
		Scenes.Set(laser, "m_ExclusionLayers", (LayerMask)(1 << (int)Constant.Layer.IgnoreRaycast | 1 << s_interactive));
		GameObject go = Prop("LaserTarget", _target, s_ui);
		ControllerInteractiveItem item = go.AddComponent<ControllerInteractiveItem>();
		item.m_Renderer = go.GetComponent<Renderer>();
		// The renderer's current material is recorded as the normal one, and the highlight is a
		// separate new material, so switching between them is visible.
		item.m_Normal = item.m_Renderer.sharedMaterial;
		item.m_HighLight = NewMaterial();
		return item;
	}

	static T Tool<T>(string _name, InventoryTools _type, Vector3 _position, bool _prefab = false) where T : usableItem
	{
		// With _prefab the object comes from Engine.CreatePrefab, for the armchair's slot prefabs;
		// otherwise it is a plain scene object at _position.
		GameObject go = _prefab ? Engine.CreatePrefab(_name) : new GameObject(_name);
		go.transform.position = _position;
		go.tag = Constant.toolTag;
		go.layer = s_interactive;
		go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.15f, 0.3f);
		go.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
		T tool = go.AddComponent<T>();
		tool.m_toolType = _type;
		tool.m_useLineRenderer = tool.m_useReticule = true;
		// The "Canon" child sits 0.2 forward on the tool; Canon() below finds it by this name, so
		// the two names must match.
		Scenes.Child("Canon", go, new Vector3(0f, 0f, 0.2f));
		return tool;
	}

	static Transform Canon(Component _tool) => _tool.transform.Find("Canon");

	public static itemSuckerGun SuckerGun(Vector3 _position, bool _prefab = false)
	{
		itemSuckerGun gun = Tool<itemSuckerGun>("itemSuckerGun", InventoryTools.ToolSuckerGun, _position, _prefab);
		gun.m_canonObject = Canon(gun).gameObject;
		gun.wwiseIdShoot = "Play_SuckerGun_Shoot";
		gun.wwiseIdRefill = "Play_SuckerGun_Refill";
		gun.m_nbPreAlloc = 3;
		// The plunger pool hangs under a child of the gun, with the Plunger prefab and three
		// copies pre-allocated.
		gun.m_plungerPool = Pool(Scenes.Child("PlungerPool", gun.gameObject), Plunger());
		return gun;
	}

	public static GameObject Plunger()
	{
		GameObject go = Engine.CreatePrefab("Plunger");
		// The plunger lies on the ignore-raycast layer, and its stick mask is built from that same
		// layer, so plungers do not stick to each other.
		go.layer = (int)Constant.Layer.IgnoreRaycast;
		CapsuleCollider shape = go.AddComponent<CapsuleCollider>();
		// Direction 2 aligns the capsule with the local z axis, the axis the canon points along.
		shape.radius = 0.03f; shape.height = 0.15f; shape.direction = 2;
		PlungerBehavior plunger = go.AddComponent<PlungerBehavior>();
		Scenes.Set(plunger, "m_rigidbody", go.AddComponent<Rigidbody>());
		plunger.m_jointPos = Scenes.Child("Joint", go, new Vector3(0f, 0f, 0.1f)).transform;
		plunger.m_stickIgnoreLayer = 1 << go.layer;
		plunger.wwiseIdPlug = "Play_Plunger_Plug"; plunger.wwiseIdHit = "Play_Plunger_Hit"; plunger.wwiseIdMallHit = "Play_Plunger_Mall_Hit";
		return go;
	}

	public static itemTeleportGun TeleportGun(Vector3 _position, bool _prefab = false)
	{
		itemTeleportGun gun = Tool<itemTeleportGun>("itemTeleportGun", InventoryTools.ToolTeleporter, _position, _prefab);
		// The grab item tilts the gun 10 degrees on x when it is held.
		gun.gameObject.AddComponent<GrabItem>().m_angleGrabx = 10f;
		gun.m_canonTransform = Canon(gun);
		gun.m_lineRenderer = gun.gameObject.AddComponent<LineRenderer>();
		gun.m_eventTeleportVortex = "Play_Teleport_Vortex"; gun.m_eventTeleportStopVortex = "Stop_Teleport_Vortex";
		gun.m_eventTeleportValidate = "Play_Teleport_Validate";
		return gun;
	}

	// A waypoint and the groups it shows and hides when the player arrives (Here) or leaves (Away).
	public static TeleportWaypoint Waypoint(string _name, Vector3 _position)
	{
		GameObject go = new GameObject(_name);
		go.tag = "Waypoint";
		go.transform.position = _position;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
		go.AddComponent<VRInteractiveItem>();
		TeleportWaypoint waypoint = go.AddComponent<TeleportWaypoint>();
		// Each group is a one-element array holding a new child named after the group, so a test
		// can check which of the four children is active.
		Func<string, GameObject[]> group = _name => new[] { Scenes.Child(_name, go) };
		waypoint.m_TeleportHere_Activation = group("HereOn");
		waypoint.m_TeleportHere_Desactivation = group("HereOff");
		waypoint.m_TeleportAway_Activation = group("AwayOn");
		waypoint.m_TeleportAway_Desactivation = group("AwayOff");
		// Empty arrays rather than nulls, so code that walks these lists finds nothing to do.
		waypoint.m_bestFrontPos = waypoint.m_bestFrontPos_LeftHanded = waypoint.m_giantPlayerPos = new Transform[0];
		waypoint.m_linkedWaypoints = new GameObject[0];
		waypoint.m_rotationClue = Scenes.Child("RotationClue", go);
		waypoint.m_rotationMesh = new[] { waypoint.m_rotationClue.AddComponent<MeshRenderer>() };
		waypoint.m_halo = Scenes.Child("Halo", go).AddComponent<ParticleSystem>();
		waypoint.m_activeHalo = Scenes.Child("ActiveHalo", go).AddComponent<ParticleSystem>();
		waypoint.m_lineRenderer = go.AddComponent<LineRenderer>();
		// Only the middle axis is flagged, so the waypoint's rotation applies to one axis.
		waypoint.m_rotationAxisApplied = new[] { false, true, false };
		waypoint.m_eventTeleportPoint = "Play_Teleport_Point";
		return waypoint;
	}

	public static itemWorldShrinker WorldShrinker(Vector3 _position, bool _prefab = false)
	{
		itemWorldShrinker shrinker = Tool<itemWorldShrinker>("itemWorldShrinker", InventoryTools.ToolShrinker, _position, _prefab);
		shrinker.m_canonTransform = Canon(shrinker);
		shrinker.gameObject.AddComponent<LineRenderer>();
		// Three sizes, each with a uniform scale: 0.2 for small, 1 for normal, 5 for giant.
		shrinker.m_shrinkerSizeconfigArray = new[]
		{
			Size("Small", GiantEvent.shrinkSize.small, 0.2f),
			Size("Normal", GiantEvent.shrinkSize.normal, 1f),
			Size("Giant", GiantEvent.shrinkSize.giant, 5f),
		};
		// The shrinker's mask is every layer but the UI layer, so its ray passes through the size
		// spheres it shows.
		Scenes.Set(shrinker, "m_layerShrinker", (LayerMask)~(1 << s_ui));
		shrinker.m_offsetPositionUI = new Vector3(0f, 1.3f, 0.6f);
		return shrinker;
	}

	static ShrinkerSizeConfig Size(string _name, GiantEvent.shrinkSize _size, float _scale)
	{
		ShrinkerSizeConfig config = ScriptableObject.CreateInstance<ShrinkerSizeConfig>();
		config.m_size = _size;
		config.m_scale = Vector3.one * _scale;
		// Each size gets its own prefab sphere, "SphereSmall", "SphereNormal" or "SphereGiant", on
		// the UI layer with a 0.08 collider.
		config.m_UIGameObject = Engine.CreatePrefab("Sphere" + _name);
		config.m_UIGameObject.layer = s_ui;
		config.m_UIGameObject.AddComponent<SphereCollider>().radius = 0.08f;
		config.m_UIGameObject.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
		return config;
	}

	// ---- gravity gun (no tool of its own in the save: it counts as a sucker gun)

	public static itemGravityGun GravityGun(Vector3 _position)
	{
		// The gravity gun is not a prefab and is not in the armchair, so tests place it
		// themselves.
		itemGravityGun gun = Tool<itemGravityGun>("itemGravityGun", InventoryTools.ToolSuckerGun, _position);
		gun.gameObject.AddComponent<GrabItem>();
		gun.gameObject.AddComponent<LineRenderer>();
		gun.m_canonTransform = Canon(gun);
		// holds out of the hand's reach (1 m), where the hand would hide the gun to take the object itself
		gun.m_grabbedObjectOffset = 1.5f;
		return gun;
	}

	// ---- chameleon gun (its tongue and projectiles belong to the mall)

	public static itemChameleonGun ChameleonGun(Vector3 _position)
	{
		// Built on the shared tool base, then given everything its animation, tongue, shot, drop
		// and sound parts read through Scenes.Set.
		itemChameleonGun gun = Tool<itemChameleonGun>("itemChameleonGun", InventoryTools.ToolChameleon, _position);
		GameObject go = gun.gameObject;
		Animation animation = go.AddComponent<Animation>();
		gun.anim = go.AddComponent<ChameleonAnimation>();
		Scenes.Set(gun.anim, "m_Animation", animation);
		// Nine states, each a 0.5 s clip added to the Animation under the state's name and wrapped
		// in an animation data object stored in the field of the same name.
		foreach (string state in new[] { "idleAnimation", "throwTongueAnimation", "grabAnimation", "swallowAnimationStart", "swallowAnimationIdle", "stunnedAnimation", "throwObjectAnimation", "cornShootAnimation", "bigShootAnimation" })
		{
			AnimationClip clip = new AnimationClip { name = state, length = 0.5f };
			animation.AddClip(clip, clip.name);
			ChameleonAnimation.ChameleonAnimationData data = new ChameleonAnimation.ChameleonAnimationData();
			Scenes.Set(data, "animationClip", clip);
			Scenes.Set(gun.anim, state, data);
		}
		foreach (string name in new[] { "throwTongue", "swallow", "throwObject" })
		{
			ChameleonAnimation.ChameleonAnimationEvent animationEvent = new ChameleonAnimation.ChameleonAnimationEvent();
			// The function name is the event name capitalized plus "Event": "throwTongue" becomes
			// "ThrowTongueEvent" and is stored in "throwTongueEvent"; at 0.2 s it falls inside the
			// 0.5 s clips.
			Scenes.Set(animationEvent, "functionName", char.ToUpper(name[0]) + name.Substring(1) + "Event");
			Scenes.Set(animationEvent, "time", 0.2f);
			Scenes.Set(gun.anim, name + "Event", animationEvent);
		}
		ChameleonMaterialController skin = go.AddComponent<ChameleonMaterialController>();
		// The skin controller takes the renderer's material set up by Tool<T>.
		Scenes.Set(skin, "chameleonMaterial", go.GetComponent<Renderer>().sharedMaterial);
		ChameleonThrowTongue tongue = go.AddComponent<ChameleonThrowTongue>();
		Scenes.Set(tongue, "tongueStart", Canon(gun));
		Scenes.Set(tongue, "tongueEnd", Scenes.Child("TongueEnd", go).transform);
		// The tongue starts at the canon, ends at a child of the gun, and holds a catch point
		// under the canon.
		Scenes.Set(tongue, "catchPosition", Scenes.Child("CatchPosition", Canon(gun).gameObject).transform);
		Scenes.Set(tongue, "tongueSpeed", 20f); Scenes.Set(tongue, "tonngueBackSpeed", 20f);
		tongue.materialController = skin;
		// its (empty) list of catch offsets, as the scene serializes it
		System.Reflection.FieldInfo offsets = typeof(ChameleonThrowTongue).GetField("catchedObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		// The element type is read from the field itself, so the empty array matches whatever
		// element type the field declares.
		offsets.SetValue(tongue, System.Array.CreateInstance(offsets.FieldType.GetElementType(), 0));
		ChameleonShoot shoot = go.AddComponent<ChameleonShoot>();
		Scenes.Set(shoot, "materialController", skin);
		ChameleonSFX sfx = go.AddComponent<ChameleonSFX>();
		sfx.wwiseThrowTongueID = 201;
		Scenes.Set(gun, "chameleonThrowTongue", tongue); Scenes.Set(gun, "chameleonShoot", shoot);
		Scenes.Set(gun, "chameleonDrop", go.AddComponent<ChameleonDrop>()); Scenes.Set(gun, "chameleonSFX", sfx);
		// The tongue reaches at most 4 units.
		Scenes.Set(gun, "maxTongueDistance", 4f);
		return gun;
	}

	// ---- prototypes (Sources/Runtime/InventoryItems): the guns turn their own pivot, the teleporter rides in front of the hand

	public static T Prototype<T>(GameObject _parent) where T : MonoBehaviour
	{
		// The child is named after the type; only Teleporter sits 0.1 forward of _parent, every
		// other type sits on it.
		GameObject go = Scenes.Child(typeof(T).Name, _parent, typeof(T) == typeof(Teleporter) ? new Vector3(0f, 0f, 0.1f) : Vector3.zero);
		go.AddComponent<LineRenderer>();
		T tool = go.AddComponent<T>();
		// Only the gravity and sucker prototypes get a pivot 1.2 above _parent, a 0.5 arm, an
		// ignore-raycast mask and the rig's reticle, found with true so inactive objects count
		// too.
		if (tool is GravityGun || tool is SuckerGun)
		{
			Scenes.Set(tool, "m_remotePivot", Scenes.Child(typeof(T).Name + "Pivot", _parent, new Vector3(0f, 1.2f, 0f)));
			Scenes.Set(tool, "m_armLenght", 0.5f);
			Scenes.Set(tool, "m_ExclusionLayers", (LayerMask)(1 << (int)Constant.Layer.IgnoreRaycast));
			Scenes.Set(tool, "m_remoteReticule", _parent.transform.root.GetComponentInChildren<ReticleDisplay>(true));
		}
		return tool;
	}

	// ---- the armchair: the inventory ring (slots: sucker gun or Lab, teleport gun or Surgery, shrinker or Stadium; the
	// swap button) and the PEZ vaults (Stanag)

	public static GameObject Armchair()
	{
		GameObject go = Engine.CreatePrefab("Armchair");
		Armchair chair = go.AddComponent<Armchair>();
		chair.m_SpeakerRef = Engine.CreatePrefab("Speaker");
		chair.m_stanagRef = Stanag();
		// Two positions on either side of the chair for the vaults.
		chair.m_PEZPosition = new[] { new Vector3(-0.5f, 1f, 0.5f), new Vector3(0.5f, 1f, 0.5f) };
		chair.m_armchairMeshRenderer = go.AddComponent<MeshRenderer>();
		chair.m_wwiseChairOpenID = 101; chair.m_wwiseChairCloseID = 102; chair.m_wwiseChairSwitchID = 103;
		chair.m_wwiseChairSelectID = 104; chair.m_wwiseChairValidateID = 105; chair.m_wwiseChairWrongID = 106;
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddLayer("Additive", 1f);
		// Six base states; each hash field is "m_animHash" plus the state's name, for example
		// "m_animHashOpenedHub", hashed with Animator.StringToHash.
		foreach (string state in new[] { "Closed", "Open", "Opened", "OpenedHub", "Close", "CloseHub" })
		{
			controller.AddState(state, 1f, true);
			Scenes.Set(chair, "m_animHash" + state, Animator.StringToHash(state));
		}
		// The "Additive" state goes in layer 1, the layer added above, not in the base layer.
		controller.AddState("Additive", 1f, true, 1);
		Scenes.Set(chair, "m_animHashAdditive", Animator.StringToHash("Additive"));
		Animator animator = go.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;
		Scenes.Set(chair, "m_animator", animator);

		GameObject ring = Scenes.Child("InventoryRing", go);
		// Slots sit at x -0.3, 0 and 0.3 on the ring, each with a prefab tool built at the origin
		// and the map it opens.
		Slot(ring, chair, -0.3f, InventoryTools.ToolSuckerGun, SuckerGun(Vector3.zero, true), Levels.Lab);
		Slot(ring, chair, 0f, InventoryTools.ToolTeleporter, TeleportGun(Vector3.zero, true), Levels.Surgery);
		Slot(ring, chair, 0.3f, InventoryTools.ToolShrinker, WorldShrinker(Vector3.zero, true), Levels.Stadium);
		// The swap button sits 0.5 below the slots, which are at height 1.3.
		GameObject swap = UI("Swap", go, new Vector3(0f, 0.8f, 1f));
		SwapInteractivebuton button = swap.AddComponent<SwapInteractivebuton>();
		Scenes.Set(button, "m_chair", chair);
		Scenes.Set(button, "m_meshRenderer", swap.GetComponent<MeshRenderer>());
		Scenes.Set(button, "m_collider", swap.GetComponent<Collider>());
		// The swap button uses one NewUI transform for both its new and screen-holder UI.
		button.m_newUI = button.m_screenHolderUI = NewUI(go);
		return go;
	}

	static GameObject UI(string _name, GameObject _parent, Vector3 _position)
	{
		GameObject go = Scenes.Child(_name, _parent, _position);
		// Every ring element carries the inventory UI tag, the UI layer, a thin box collider and a
		// mesh named after the element.
		go.tag = Constant.inventoryUi;
		go.layer = s_ui;
		go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.05f);
		go.AddComponent<VRInteractiveItem>();
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = _name };
		go.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
		return go;
	}

	static Transform NewUI(GameObject _parent)
	{
		GameObject go = Scenes.Child("NewUI", _parent);
		// The NewLabel child gives the new-item UI something to show or hide.
		Scenes.Child("NewLabel", go);
		return go.transform;
	}

	static void Slot(GameObject _ring, Armchair _chair, float _x, InventoryTools _tool, usableItem _prefab, Levels _map)
	{
		// The name comes from the enum, for example "Slot_ToolSuckerGun".
		GameObject go = UI("Slot_" + _tool, _ring, new Vector3(_x, 1.3f, 1f));
		InventoryInteractiveItem slot = go.AddComponent<InventoryInteractiveItem>();
		slot.m_inventoryItem = ScriptableObject.CreateInstance<InventoryItem>();
		slot.m_inventoryItem.m_InventoryTool = _tool;
		slot.m_inventoryItem.m_RealGameObject = _prefab.gameObject;
		slot.m_locked = new Mesh { name = "Locked" }; slot.m_mapLocked = new Mesh { name = "MapLocked" };
		// Three meshes, named "Locked", "MapLocked" and "Map_" plus the map, for example
		// "Map_Lab", let a test tell which one the slot shows.
		slot.m_mapAvailable = new Mesh { name = "Map_" + _map };
		slot.m_mapMaterial = NewMaterial();
		// Each slot adds its own "Selected" and "NewUI" children to the ring, so the ring ends up
		// with three of each.
		slot.m_selectedUI = slot.m_screenHolderUI = Scenes.Child("Selected", _ring).transform;
		slot.m_newUI = NewUI(_ring);
		slot.m_levelToLoad = _map;
		Scenes.Set(slot, "m_chair", _chair);
		Scenes.Set(slot, "m_levelName", Scenes.Child("LevelName", go));
		// The scene name is the enum's text, for example "Lab" for Levels.Lab.
		Scenes.Set(slot, "m_sceneToLoadStr", _map.ToString());
		Scenes.Set(slot, "m_meshFilter", go.GetComponent<MeshFilter>());
		Scenes.Set(slot, "m_meshRenderer", go.GetComponent<MeshRenderer>());
		Scenes.Set(slot, "m_collider", go.GetComponent<Collider>());
	}

	// A vault the hand reaches into: a trigger on a kinematic body.
	static GameObject Stanag()
	{
		GameObject go = Engine.CreatePrefab("Stanag");
		// The vault lies on the player-interactive layer.
		go.layer = (int)Constant.Layer.PlayerInteractive;
		BoxCollider zone = go.AddComponent<BoxCollider>();
		zone.size = new Vector3(0.3f, 0.3f, 0.3f);
		zone.isTrigger = true;
		// The kinematic body keeps the vault fixed, while the trigger still reports when the hand
		// enters it.
		go.AddComponent<Rigidbody>().isKinematic = true;
		// Two materials on the renderer, plus a separate offline material.
		go.AddComponent<MeshRenderer>().sharedMaterials = new[] { NewMaterial(), NewMaterial() };
		Stanag stanag = go.AddComponent<Stanag>();
		stanag.m_FXRotate = Scenes.Child("FXRotate", go, new Vector3(0f, 0.1f, 0f));
		stanag.m_FXDrop = Scenes.Child("FXDrop", go);
		stanag.m_FXDrop.AddComponent<ParticleSystem>();
		stanag.m_FXGrab = Scenes.Child("FXGrab", go);
		stanag.m_FXGrab.AddComponent<ParticleSystem>();
		stanag.m_offlineMaterial = NewMaterial();
		stanag.m_eventPut = "Play_Stanag_Put"; stanag.m_eventTake = "Play_Stanag_Take";
		stanag.m_eventLoop = "Play_Stanag_Loop"; stanag.m_eventLoopStop = "Stop_Stanag_Loop";
		return go;
	}
}
