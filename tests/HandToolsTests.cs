/*
 * Exercises the hand and its tools end to end as xUnit facts. Each fact builds a scene with
 * Tools.LoadMap or Rabbids.LoadLevel, whose callback places props before control returns. It then
 * drives the simulated controller or head, advances time with Engine.Step, RunFrames, RunSeconds
 * or RunUntil, and checks the resulting state. Posted reads the sound events recorded by
 * AkSoundEngine, Listens reads private event fields by reflection, and Take and ChooseSize bundle
 * input sequences the facts reuse. Every fact ends by asserting Engine.exceptions is empty, so an
 * exception collected by Engine during any frame fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;
using Xunit;

// The player's hand and tools, driven by the controller (the Google VR stand-in), in the hub map (Tools.LoadMap).
public class HandToolsTests
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so this runs before every fact. The remote is
	/// unlocked after Reset so it belongs to the starting save, and facts needing more tools unlock
	/// them on top of this.
	/// </summary>
	public HandToolsTests()
	{
		TestGame.Reset();
		SaveData.UnlockTool(InventoryTools.ToolRemote);
	}

	/// <summary>
	/// Compares by Euclidean distance rather than per component, so the default 0.01 is a 1 cm
	/// radius. For example (0.2, 1.2, 0) against (0.205, 1.2, 0.005) is about 0.007 apart and
	/// passes. The test is strictly less than, so a distance equal to the tolerance fails.
	/// </summary>
	static void Near(Vector3 _expected, Vector3 _actual, float _tolerance = 0.01f) =>
		Assert.True(Vector3.Distance(_expected, _actual) < _tolerance, "expected " + _expected + ", got " + _actual);

	/// <summary>
	/// Reads the private instance field behind the named event and reports whether any delegate in
	/// its invocation list targets the listener. A field with no subscribers holds null, which ?.
	/// and == true turn into false. The name must match a non-public instance field of the runtime
	/// type, or GetField returns null and GetValue throws.
	/// </summary>
	static bool Listens(object _source, string _event, object _listener) =>
		((Delegate)_source.GetType().GetField(_event, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_source))?.GetInvocationList().Any(_d => _d.Target == _listener) == true;

	/// <summary>
	/// Matches a recorded event by name or by id. Equals on boxed values also compares type, so an
	/// id must be passed as the same numeric type as EventId to match.
	/// </summary>
	static bool Posted(object _event) => AkSoundEngine.PostedEvents.Any(_e => Equals(_e.EventName, _event) || Equals(_e.EventId, _event));

	/// <summary>
	/// A false PointAt fails the fact before the click, so a tool out of the ray's reach is
	/// reported at the aim rather than as a wrong grab.
	/// </summary>
	static void Take(GameObject _tool)
	{
		Assert.True(Tools.PointAt(_tool));
		PlayerInput.Click();
		Assert.Same(_tool, GVRHalfHand.Instance.m_grabbedObject);
	}

	[Fact]
	public void HandFollowsTheArmModelThrowsWhatItGrabsAndTakesATool()
	{
		// Assigned inside the LoadMap callback, so these start as null and are set only once the
		// map has loaded.
		GameObject ball = null;
		itemSuckerGun gun = null;
		GVRHalfHand hand = Tools.LoadMap(_hand =>
		{
			ball = Tools.Prop("Ball", new Vector3(0.2f, 1.2f, 1.3f));
			gun = Tools.SuckerGun(new Vector3(-0.4f, 1f, 1f));
		});
		List<bool> grabs = new List<bool>();
		// Stores each GrabEvent's m_take flag in order, so a take followed by a release reads
		// true, false.
		ball.AddComponent<GameplayEventSystem>().RegisterListener<GrabEvent>(_e => grabs.Add(((GrabEvent)_e).m_take));
		Transform pivot = hand.HalfHandPivot.transform;

		// elbow 0.2 m on the hand's side, hand 0.6 m along the controller
		GvrController.SetOrientation(Quaternion.Euler(0f, 30f, 0f));
		// One step lets the arm model apply the orientation. With a 30° yaw the hand lies 0.6 m
		// from the pivot, about (0.2 + 0.3, 1.2, 0.52), since sin 30° × 0.6 = 0.3 and cos 30° ×
		// 0.6 ≈ 0.52.
		Engine.Step();
		Near(new Vector3(0.2f, 1.2f, 0f), pivot.position);
		Near(pivot.position + Quaternion.Euler(0f, 30f, 0f) * Vector3.forward * 0.6f, hand.transform.position);
		// Left-handed mirrors the elbow to x = -0.2. Right is restored so the rest of the fact
		// aims with the right arm.
		GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Left;
		Engine.Step();
		Near(new Vector3(-0.2f, 1.2f, 0f), pivot.position);
		GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Right;

		// the laser on, the ball within reach highlighted
		Assert.True(Tools.PointAt(ball));
		// The hand's LineRenderer is the laser, and the pointed ball's material now uses the
		// hand's selected shader.
		Assert.True(hand.GetComponent<LineRenderer>().enabled);
		Assert.Equal(hand.shaderSelected, ball.GetComponent<Renderer>().material.shader);

		// taken, brought to the hand, swung and thrown
		GvrController.Press(GvrController.Button.Click);
		// Held, not a single click: the 15 frames with the button down bring the ball 0.3 m in
		// front of the hand.
		Engine.RunFrames(15);
		Assert.Same(ball, hand.m_grabbedObject);
		Near(hand.transform.position + hand.transform.forward * 0.3f, ball.transform.position);
		// Yaw steps of 8°, 16°, 24° and 32° sweep the hand toward +x, since a positive yaw turns
		// forward toward +x. That gives the released ball an x velocity above 1.
		for (int i = 1; i <= 4; i++)
		{
			GvrController.SetOrientation(Quaternion.Euler(0f, 8f * i, 0f));
			Engine.Step();
		}
		GvrController.Release(GvrController.Button.Click);
		Engine.Step();
		// Back on the hand's own object, which is what the facts take as holding the remote.
		Assert.Same(hand.gameObject, hand.m_grabbedObject);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 1f);
		Assert.Equal(new[] { true, false }, grabs);

		// a tool on the desk: taken instead of the remote, unlocked in the save
		Take(gun.gameObject);
		// Taking a desk tool records it as unlocked in the save and hides the remote object.
		Assert.True(SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun));
		Assert.False(hand.m_ourRemoteObject.activeSelf);
		// switched off and on, it still hides its meshes
		gun.gameObject.SetActive(false);
		gun.gameObject.SetActive(true);
		gun.showItem(false);
		Assert.False(gun.GetComponent<MeshRenderer>().enabled);
		// another, never taken, destroyed: it no longer listens to the hand and keeps the saved playtime
		itemSuckerGun spare = Tools.SuckerGun(new Vector3(0.4f, 1f, 1f));
		// A step lets the spare run its first frame before it is destroyed.
		Engine.Step();
		// Playtime is set before the destruction, so the later equality shows destroying an
		// untaken copy leaves it at 5.
		SaveData.UpdateToolPlaytime(InventoryTools.ToolSuckerGun, 5f);
		UnityEngine.Object.Destroy(spare.gameObject);
		Engine.Step();
		Assert.False(Listens(hand, "OnInventoryOpen", spare));
		Assert.Equal(5f, SaveData.GetToolPlaytime(InventoryTools.ToolSuckerGun));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PointingRaisesTheEventsOfTheItemPointedAtAndPlacesTheReticle()
	{
		VRInteractiveItem button = null, poster = null;
		ControllerInteractiveItem target = null;
		GVRHalfHand hand = Tools.LoadMap(_hand =>
		{
			button = Tools.Prop("Button", new Vector3(0.8f, 1.2f, 2f)).AddComponent<VRInteractiveItem>();
			poster = Tools.Prop("Poster", new Vector3(0f, 1.6f, 3f)).AddComponent<VRInteractiveItem>();
			// Camera input means only the gaze ray can reach the poster, not the remote's.
			poster.m_raycastInput = RaycastManager.RaycastInput.Camera;
			// A laser item attached to the remote object, which is what the remote's ray interacts
			// with.
			target = Tools.Laser(_hand.m_ourRemoteObject, new Vector3(-0.8f, 1.2f, 2f));
		});
		List<string> events = new List<string>();
		foreach (string name in new[] { "Over", "Out", "Down", "Up", "Click", "Touch", "Release" })
		{
			// Subscribes through reflection so each of the seven events appends its own name. The
			// handler is an Action, so AddEventHandler throws if an event has another delegate
			// type.
			typeof(VRInteractiveItem).GetEvent("On" + name).AddEventHandler(button, (Action)(() => events.Add(name)));
		}
		poster.OnClick += () => events.Add("gaze click");
		target.OnClick += () => events.Add("laser click");

		// the remote's ray: the reticle on the button, interactive
		Assert.True(Tools.PointAt(button.gameObject));
		// Touching before the click puts Touch between Over and Down, and ReleaseTouch afterwards
		// produces Release.
		GvrController.SetTouch(new Vector2(0.5f, 0.5f));
		Engine.Step();
		PlayerInput.Click();
		GvrController.ReleaseTouch();
		Engine.Step();
		ReticleDisplay reticle = hand.m_reticleDisplay;
		// The reticle sits on the point the remote's ray hits.
		Near(RaycastManager.Instance.GetRemoteRaycastHit().point, reticle.transform.position);
		Assert.True(reticle.m_interactiveLook.activeSelf && !reticle.m_defaultLook.activeSelf);
		// the gaze's ray takes the camera's items only
		Assert.Same(poster, RaycastManager.Instance.GetCameraCurrentInteractiveItem());

		// the controller's laser lights its item up
		Assert.True(Tools.PointAt(target.gameObject));
		// Over the laser item, its renderer switches to the highlight material.
		Assert.True(target.IsOver && target.m_Renderer.sharedMaterial == target.m_HighLight);
		PlayerInput.Click();
		// Trace of the order: Over on aiming, Touch, then the click gives Down, Up, the poster's
		// gaze click and Click. ReleaseTouch gives Release, moving to the laser item gives Out,
		// and the second click fires the gaze click again plus the laser click.
		Assert.Equal(new[] { "Over", "Touch", "Down", "Up", "gaze click", "Click", "Release", "Out", "gaze click", "laser click" }, events);
		Assert.False(reticle.m_interactiveLook.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheArmchairKeepsWhatTheHandLeavesInAVaultAndASwipeOpensItToChooseAToolOrAMap()
	{
		// Unlocked before the map loads, so the inventory and map slots are built from this save.
		SaveData.UnlockTool(InventoryTools.ToolSuckerGun);
		SaveData.SetLevelUnlocked(Levels.Surgery);
		GameObject can = null;
		GVRHalfHand hand = Tools.LoadMap(_hand => can = Tools.Prop("Can", new Vector3(0.2f, 1.2f, 1.3f)));
		Armchair chair = hand.getArmchair();
		// No vaults until PEZ is unlocked. After SetPezUnlocked and one step m_stanag is filled,
		// and index 1 is the vault used here.
		Assert.Null(chair.m_stanag);
		SaveData.SetPezUnlocked();
		Engine.Step();
		Stanag vault = chair.m_stanag[1];
		List<GameObject> stored = new List<GameObject>();
		// The global listener casts to GrabEvent to read m_grabbedObj, so StanagGrabEvent must
		// derive from GrabEvent or the cast throws.
		EventManager.Instance.RegisterListener<StanagGrabEvent>(_e => stored.Add(((GrabEvent)_e).m_grabbedObj));

		// the PEZ vault: the can carried into it and let go, then taken back out
		Assert.True(Tools.PointAt(can));
		GvrController.Press(GvrController.Button.Click);
		Engine.RunFrames(10);
		// Aims from the arm pivot toward the vault, and the three frames carry the can there
		// before the release.
		GvrController.SetOrientation(Quaternion.LookRotation(vault.transform.position - hand.HalfHandPivot.transform.position));
		Engine.RunFrames(3);
		GvrController.Release(GvrController.Button.Click);
		Engine.RunFrames(10);
		Assert.Same(hand.gameObject, hand.m_grabbedObject);
		Assert.True(vault.IsIn(can) && Posted(vault.m_eventPut));
		Assert.Equal(new[] { can }, stored);
		// A stored can rests at the vault's rotating effect.
		Near(vault.m_FXRotate.transform.position, can.transform.position);
		// Pressing while the can is in the vault takes it out within a single step.
		GvrController.Press(GvrController.Button.Click);
		Engine.Step();
		Assert.True(Posted(vault.m_eventTake) && hand.m_grabbedObject == can);
		GvrController.SetOrientation(Quaternion.identity);
		Engine.RunFrames(10);
		GvrController.Release(GvrController.Button.Click);
		Engine.Step();
		// Carried forward and released outside, the can has left the vault and is no longer
		// kinematic.
		Assert.False(vault.IsIn(can) || can.GetComponent<Rigidbody>().isKinematic);

		// a swipe down opens the inventory
		Func<string, GameObject> slot = _tool => chair.transform.Find("InventoryRing/Slot_" + _tool).gameObject;
		// A slot's state is read from its mesh name, such as "Locked", "Map_Surgery" or
		// "MapLocked".
		Func<string, string> look = _tool => slot(_tool).GetComponent<MeshFilter>().sharedMesh.name;
		// Checks the current state of animator layer 0.
		Func<string, bool> chairIn = _state => chair.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(_state);
		Tools.SwipeDown();
		Assert.True(InventoryManager.Instance.isActive() && slot("ToolSuckerGun").activeInHierarchy);
		Assert.True(chairIn("Open") && Posted(chair.m_wwiseChairOpenID));

		// the teleporter is locked in the save: refused
		Assert.Equal("Locked", look("ToolTeleporter"));
		Assert.True(Tools.PointAt(slot("ToolTeleporter")));
		PlayerInput.Click();
		// A locked slot plays the wrong sound and leaves the inventory open.
		Assert.True(Posted(chair.m_wwiseChairWrongID) && InventoryManager.Instance.isActive());

		// the sucker gun is not: the hand takes the inventory's one
		Assert.True(Tools.PointAt(slot("ToolSuckerGun")));
		PlayerInput.Click();
		Assert.False(InventoryManager.Instance.isActive());
		// The hand holds the inventory's own instance of the tool, not a desk copy.
		Assert.Same(InventoryManager.Instance.getItem(InventoryTools.ToolSuckerGun), hand.m_grabbedObject);
		Assert.True(chairIn("Close"));

		// maps: from the hub, all but the hub's; an unlocked one loads its scene
		Tools.SwipeDown();
		Assert.True(Tools.PointAt(chair.transform.Find("Swap").gameObject));
		PlayerInput.Click();
		// After Swap, item selection is off and the tool slot's collider is disabled.
		Assert.False(hand.m_modeIsItemSelection || slot("ToolSuckerGun").GetComponent<Collider>().enabled);
		Assert.True(chairIn("Opened"));
		// In map mode the same slots show maps. The teleporter slot shows Surgery, unlocked at the
		// start, and the shrinker slot a locked map.
		Assert.Equal("Map_Surgery", look("ToolTeleporter"));
		Assert.Equal("MapLocked", look("ToolShrinker"));
		Assert.True(Tools.PointAt(slot("ToolTeleporter")));
		PlayerInput.Click();
		// Fails if the Surgery scene is not active within the 5 s limit.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Surgery", 5f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheTeleportGunTakesThePlayerToTheWaypointAimedAt()
	{
		TeleportWaypoint start = null, target = null;
		itemTeleportGun gun = null;
		GVRHalfHand hand = Tools.LoadMap(_hand =>
		{
			start = Tools.Waypoint("Start", Vector3.zero);
			target = Tools.Waypoint("Window", new Vector3(2f, 0f, 5f));
			// Linked both ways, so whichever waypoint the player stands on shows the other.
			start.m_linkedWaypoints = new[] { target.gameObject };
			target.m_linkedWaypoints = new[] { start.gameObject };
			_hand.m_initWaypoint = start.gameObject;
			_hand.m_initTeleportWaypoint = start;
			gun = Tools.TeleportGun(new Vector3(-0.4f, 1f, 1f));
		});
		// A linked waypoint is not targetable until the teleport gun is taken.
		Assert.False(target.GetComponent<Collider>().enabled);

		// taken: the linked waypoints show, the gun casts the ray
		Take(gun.gameObject);
		Assert.True(target.GetComponent<Collider>().enabled && target.m_halo.isPlaying);
		// With the gun held, the remote ray is cast from the gun's barrel transform.
		Assert.Same(gun.m_canonTransform, RaycastManager.Instance.m_remoteTransformOverride);

		// aimed and held (the waypoint turns), released: the player stands on it
		Assert.True(Tools.PointAt(target.gameObject));
		GvrController.Press(GvrController.Button.Click);
		// Held 0.2 s while aiming. The waypoint's teleport sound is posted on release, and the
		// move completes during the next 0.2 s.
		Engine.RunSeconds(0.2f);
		GvrController.Release(GvrController.Button.Click);
		Assert.True(Posted(target.m_eventTeleportPoint));
		Engine.RunSeconds(0.2f);
		// The hand's parent is the player, and it now stands on the target.
		Near(target.transform.position, hand.transform.parent.position);
		Assert.True(Posted(gun.m_eventTeleportValidate));
		Assert.Same(target, hand.m_curWaypoint);
		Assert.True(target.m_TeleportHere_Activation[0].activeSelf && !target.m_TeleportHere_Desactivation[0].activeSelf);
		Assert.True(start.m_TeleportAway_Activation[0].activeSelf && !start.m_TeleportAway_Desactivation[0].activeSelf);
		// Once the player is on the target, start becomes the linked and targetable waypoint, and
		// the target's own collider is off.
		Assert.True(start.GetComponent<Collider>().enabled && !target.GetComponent<Collider>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	// Holds the click until the spheres show, aims at one, lets go.
	static void ChooseSize(string _size)
	{
		GvrController.Press(GvrController.Button.Click);
		// 0.6 s held is enough for the size spheres, which are found by their instantiated name
		// "Sphere" + size + "(Clone)".
		Engine.RunSeconds(0.6f);
		Assert.True(Tools.PointAt(GameObject.Find("Sphere" + _size + "(Clone)")));
		GvrController.Release(GvrController.Button.Click);
		// 0.3 s lets the chosen size apply after the release.
		Engine.RunSeconds(0.3f);
	}

	[Fact]
	public void TheShrinkerMakesThePlayerSmallAndBackToNormal()
	{
		itemWorldShrinker shrinker = null;
		GVRHalfHand hand = Tools.LoadMap(_hand => shrinker = Tools.WorldShrinker(new Vector3(-0.4f, 1f, 1f)));
		Transform player = hand.transform.parent;
		Transform chair = hand.getArmchair().transform;
		List<GiantEvent.shrinkSize> sizes = new List<GiantEvent.shrinkSize>();
		// Records each size broadcast on the global EventManager, in order.
		EventManager.Instance.RegisterListener<GiantEvent>(_e => sizes.Add(((GiantEvent)_e).m_giantSize));
		Take(shrinker.gameObject);

		ChooseSize("Small");
		Assert.Equal(new[] { GiantEvent.shrinkSize.small }, sizes);
		// Small is a 0.2 scale with the player raised to y = 0.44.
		Near(Vector3.one * 0.2f, player.localScale);
		Assert.Equal(GiantEvent.shrinkSize.small, hand.m_playerShrinkSize);
		Assert.True(Posted("Play_Mutator_Tiny"));
		Near(new Vector3(0f, 0.44f, 0f), player.position);
		// While small, the armchair is detached from the player; at normal size it is parented
		// back under the player.
		Assert.Null(chair.parent);

		ChooseSize("Normal");
		Assert.Equal(GiantEvent.shrinkSize.normal, sizes.Last());
		Near(Vector3.one, player.localScale);
		Assert.Equal(GiantEvent.shrinkSize.normal, hand.m_playerShrinkSize);
		Near(Vector3.zero, player.position);
		Assert.Same(player, chair.parent);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ThePlungerGunShootsAPlungerFromItsPoolThatSticksToWhatItHits()
	{
		itemSuckerGun gun = null;
		GameObject wall = null;
		Tools.LoadMap(_hand =>
		{
			gun = Tools.SuckerGun(new Vector3(-0.4f, 1f, 1f));
			// A wall without rigid behaviour, given a broad 6 × 3 × 0.2 box so the shot cannot
			// miss.
			wall = Tools.Prop("Wall", new Vector3(0f, 1.5f, 5f), 0);
			wall.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 0.2f);
			// Hits are raised on the target's GameplayEventSystem, so the wall needs one to report
			// them.
			wall.AddComponent<GameplayEventSystem>();
		});
		List<HitEvent> hits = new List<HitEvent>();
		wall.GetComponent<GameplayEventSystem>().RegisterListener<HitEvent>(_e => hits.Add((HitEvent)_e));
		Take(gun.gameObject);

		Assert.True(Tools.PointAt(wall));
		PlayerInput.Click();
		Assert.True(Posted(gun.wwiseIdShoot));
		Engine.RunSeconds(1f);
		// SceneController keeps the most recently fired plunger.
		GameObject plunger = SceneController.Instance.m_lastPlunger;
		Assert.Same(wall.transform, plunger.transform.parent);
		Assert.True(Posted(plunger.GetComponent<PlungerBehavior>().wwiseIdPlug));
		// Single fails on zero or several hits, so exactly one plunger hit is required.
		HitEvent hit = hits.Single();
		Assert.True(hit.m_hitType == HitEvent.HitType.Plunger && hit.m_sender == plunger);
		// The plunger's joint sits where the hit was reported.
		Near(hit.m_hitPosition, plunger.GetComponent<PlungerBehavior>().m_jointPos.position);

		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheGravityGunPullsAnObjectWithItsBeamAndLaunchesIt()
	{
		itemGravityGun gun = null;
		GameObject crate = null;
		Tools.LoadMap(_hand =>
		{
			gun = Tools.GravityGun(new Vector3(-0.4f, 1f, 1f));
			crate = Tools.Prop("Crate", new Vector3(0.5f, 1f, 3f));
		});
		LineRenderer beam = gun.GetComponent<LineRenderer>();
		Take(gun.gameObject);
		// The beam is shown only while the gun is held and empty.
		Assert.True(beam.enabled);
		Assert.Same(gun.m_canonTransform, RaycastManager.Instance.m_remoteTransformOverride);

		// the beam pulls the crate to the end of the gun
		Assert.True(Tools.PointAt(crate));
		PlayerInput.Click();
		// Grabbed objects turn kinematic and the beam hides while the object is held.
		Assert.True(crate.GetComponent<Rigidbody>().isKinematic);
		Assert.False(beam.enabled);
		Engine.RunSeconds(0.6f);
		// After 0.6 s the crate is held 1.6 m in front of the gun, within 10 cm.
		Near(gun.transform.position + gun.transform.forward * 1.6f, crate.transform.position, 0.1f);

		// and launches it along the gun
		PlayerInput.Click();
		Engine.Step();
		Vector3 velocity = crate.GetComponent<Rigidbody>().velocity;
		// A dot above 0.98 keeps the launch within about 11.5° of the gun's forward, and the speed
		// must be 10 ± 0.5.
		Assert.True(Vector3.Dot(velocity.normalized, gun.transform.forward) > 0.98f && Mathf.Abs(velocity.magnitude - 10f) < 0.5f, "launched at " + velocity);
		Assert.True(beam.enabled);

		// destroyed, it no longer listens to the hand and the ray
		UnityEngine.Object.Destroy(gun.gameObject);
		Engine.Step();
		// OnInventoryOpen, OnInventoryClose and OnRemoteRaycasthit are the private event fields
		// the gun could subscribe to.
		Assert.False(Listens(GVRHalfHand.Instance, "OnInventoryOpen", gun) || Listens(GVRHalfHand.Instance, "OnInventoryClose", gun));
		Assert.False(Listens(RaycastManager.Instance, "OnRemoteRaycasthit", gun));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheChameleonGunIsTakenUsedAndPutBack()
	{
		// Unlocked so the armchair has another tool slot to swap to later.
		SaveData.UnlockTool(InventoryTools.ToolSuckerGun);
		itemChameleonGun gun = null;
		GVRHalfHand hand = Tools.LoadMap(_hand => gun = Tools.ChameleonGun(new Vector3(-0.4f, 1f, 1f)));
		// Kept to check the gun returns to its desk spot when put back.
		Vector3 onTheDesk = gun.transform.position;
		Take(gun.gameObject);
		Assert.True(SaveData.IsToolUnlocked(InventoryTools.ToolChameleon));
		// While the chameleon gun is held, the hand's laser line is off.
		Assert.False(hand.GetComponent<LineRenderer>().enabled);

		// used: it throws its tongue, which comes back empty
		MallMiniGame.ChameleonThrowTongue tongue = gun.GetComponent<MallMiniGame.ChameleonThrowTongue>();
		Animation animation = gun.GetComponent<Animation>();
		PlayerInput.Click();
		// The click starts the throw at once: the flag is set and the throw animation plays in the
		// same frame.
		Assert.True(tongue.tongueIsThrowing && animation.IsPlaying("throwTongueAnimation"));
		Engine.RunSeconds(1f);
		Assert.True(Posted(gun.GetComponent<MallMiniGame.ChameleonSFX>().wwiseThrowTongueID));
		// After a second the tongue is back and the idle animation plays.
		Assert.True(!tongue.tongueIsThrowing && animation.IsPlaying("idleAnimation"));

		// put back for another tool of the armchair
		Tools.SwipeDown();
		Assert.True(Tools.PointAt(hand.getArmchair().transform.Find("InventoryRing/Slot_ToolSuckerGun").gameObject));
		PlayerInput.Click();
		Assert.Equal("itemSuckerGun(Clone)", hand.m_grabbedObject.name);
		// A tool swapped out through the armchair is deactivated and returned to where it was
		// taken from.
		Assert.False(gun.gameObject.activeSelf);
		Near(onTheDesk, gun.transform.position);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// The elapsed time t advances by the frame's deltaTime, so the number of steps depends on
	/// Engine's frame time. At 1/60 s, one second is 60 steps.
	/// </summary>
	static void MoveHead(float _seconds, Func<float, Vector3> _angles)
	{
		for (float t = 0f; t < _seconds; t += Time.deltaTime)
		{
			Camera.main.transform.localRotation = Quaternion.Euler(_angles(t));
			Engine.Step();
		}
	}

	[Fact]
	public void AWaveSaysHelloToTheRabbidInFrontAndTheHeadNodsOrShakes()
	{
		NPC_Controller rabbid = null;
		Rabbids.LoadLevel(() =>
		{
			rabbid = Rabbids.Spawn(new Vector3(1f, 0f, 3f));
			new GameObject("HandWaveRecognizer").AddComponent<HandWaveRecognizer>();
		});
		// Five frames let the level's objects start before the wave is recognized.
		Engine.RunFrames(5);
		List<NPC_Controller> greeted = new List<NPC_Controller>();
		HandWaveRecognizer.Instance.OnCoucou += greeted.Add;

		// the remote up, waved left, right, left
		foreach (float yaw in new[] { -20f, 20f, -20f })
		{
			// A pitch of -60° raises the remote. The three alternating 20° yaws, three frames
			// apart, make the wave.
			GvrController.SetOrientation(Quaternion.Euler(-60f, yaw, 0f));
			Engine.RunFrames(3);
		}
		Assert.Equal(new[] { rabbid }, greeted);
		// The greeted rabbid's blackboard records the greeting under "Coucou".
		Assert.True(rabbid.m_blackboard.GetValue<bool>("Coucou"));
		Assert.True(Posted("Play_Sfx_Remote_Hello_Validate"));

		// a nod is a yes, a shake a no, a still head nothing; also after the recognizer is switched off and on
		int yes = 0, no = 0;
		YesNoRecognizer.Instance.OnYes += () => yes++;
		YesNoRecognizer.Instance.OnNo += () => no++;
		// A 15° swing with a 0.4 s period, so one second is 2.5 full nods or shakes.
		Func<float, float> swing = _t => 15f * Mathf.Sin(_t * 2f * Mathf.PI / 0.4f);
		// A pitch swing (x axis) is a nod.
		MoveHead(1f, _t => new Vector3(swing(_t), 0f, 0f));
		Assert.True(yes > 0 && no == 0, yes + " yes, " + no + " no");
		int nods = yes;
		// A still second separates gestures so the shake is not read as part of the nod.
		MoveHead(1f, _t => Vector3.zero);
		// A yaw swing (y axis) is a shake.
		MoveHead(1f, _t => new Vector3(0f, swing(_t), 0f));
		Assert.True(yes == nods && no > 0, yes + " yes, " + no + " no");
		int shakes = no;
		// Disabling and re-enabling the component must leave it still recognizing a nod.
		YesNoRecognizer.Instance.enabled = false;
		Engine.Step();
		YesNoRecognizer.Instance.enabled = true;
		MoveHead(1f, _t => Vector3.zero);
		MoveHead(1f, _t => new Vector3(swing(_t), 0f, 0f));
		Assert.True(yes > nods && no == shakes, yes + " yes, " + no + " no");
		// and after its object is switched off while its values are locked
		nods = yes;
		// ClearValues then deactivating the whole object must leave the recognizer able to detect
		// again once reactivated.
		YesNoRecognizer.Instance.ClearValues();
		YesNoRecognizer.Instance.gameObject.SetActive(false);
		Engine.Step();
		YesNoRecognizer.Instance.gameObject.SetActive(true);
		MoveHead(1f, _t => Vector3.zero);
		MoveHead(1f, _t => new Vector3(swing(_t), 0f, 0f));
		Assert.True(yes > nods, yes + " yes");
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NothingIsLostWhenTheHandStartsWithAToyAndTheVaultOrInventoryGetsAnExtraOrEmptyOne()
	{
		SaveData.UnlockTool(InventoryTools.ToolSuckerGun);
		GameObject ball = null, cup = null;
		GVRHalfHand hand = Tools.LoadMap(_hand =>
		{
			ball = Tools.Prop("Ball", new Vector3(0.2f, 1.2f, 1.3f));
			cup = Tools.Prop("Cup", new Vector3(-0.2f, 1.2f, 1.3f));
			// Set in the load callback, so the hand starts the map holding the ball.
			_hand.m_startingItem = ball;
		});

		// the map puts a ball in the hand, no tool: let go, the hand holds its remote
		Assert.Same(ball, hand.m_grabbedObject);
		// A click with the starting ball lets it go.
		PlayerInput.Click();
		Assert.Same(hand.gameObject, hand.m_grabbedObject);

		// a cup put in the vault while it shows the ball: the ball waits in reserve
		SaveData.SetPezUnlocked();
		Engine.Step();
		Stanag vault = hand.getArmchair().m_stanag[1];
		// The ball enters the zone and is captured. Leaving and entering again with no object
		// opens the vault for a second capture while the ball is shown.
		Assert.True(vault.enterZone(ball) && vault.captureItem(ball));
		vault.exitZone();
		vault.enterZone();
		Assert.True(vault.captureItem(cup));
		Assert.True(vault.IsIn(ball) && vault.IsIn(cup));
		// the cup taken, then gone from the hand: the vault goes on
		hand.GrabObject(cup);
		// The cup is taken into the hand, then destroyed while held. Two frames let the
		// destruction complete before the vault is checked.
		UnityEngine.Object.Destroy(cup);
		Engine.RunFrames(2);
		Assert.True(vault.IsIn(ball));

		// an empty slot first in the inventory: the sucker gun after it is still set up
		InventoryItem gunSlot = InventoryManager.Instance.m_Slots[0];
		// A null first slot ahead of the sucker gun's slot. setSurchargeConfig must skip it and
		// still make the gun's instance the hand's starting item.
		InventoryManager.Instance.m_Slots = new[] { null, gunSlot };
		InventoryManager.Instance.setSurchargeConfig(null, gunSlot);
		Assert.Equal("itemSuckerGun(Clone)", hand.m_startingItem.name);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnEndlessPropLeavesANewCopyWhereItWasTaken()
	{
		GameObject apple = null;
		Vector3 shelf = new Vector3(0.2f, 1.2f, 1.3f);
		GVRHalfHand hand = Tools.LoadMap(_hand => apple = Tools.EndlessProp("Apple", shelf));
		// Counts only Rigidbody objects named "Apple(Clone)", so the apple taken is not counted
		// among the copies.
		Func<GameObject[]> copies = () => UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(_b => _b.name == "Apple(Clone)").Select(_b => _b.gameObject).ToArray();
		Assert.Empty(copies());

		Assert.True(Tools.PointAt(apple));
		GvrController.Press(GvrController.Button.Click);
		Engine.RunFrames(10);
		Assert.Same(apple, hand.m_grabbedObject);
		// Exactly one copy appears, and it sits on the shelf where the apple was taken.
		Near(shelf, copies().Single().transform.position);
		Assert.True(Vector3.Distance(shelf, apple.transform.position) > 0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ThePrototypeToolsReactToTheController()
	{
		NPC_Controller rabbid = null;
		GameObject crate = null, wall = null, world = null;
		TeleportWaypoint start = null, target = null;
		GravityGun gravity = null;
		SuckerGun sucker = null;
		Teleporter teleporter = null;
		WorldShrinker shrinker = null;
		Rabbids.LoadLevel(() =>
		{
			// The player is the hand's parent, and the prototypes attach to it or to the hand.
			GameObject hand = UnityEngine.Object.FindObjectOfType<GVRHalfHand>().gameObject, player = hand.transform.parent.gameObject;
			rabbid = Rabbids.Spawn(new Vector3(-3f, 0f, 1f));
			crate = Tools.Prop("Crate", new Vector3(1.5f, 1.2f, 4f));
			wall = Tools.Prop("Wall", new Vector3(-2f, 1.2f, 3f), 0);
			// Prop gives the wall a SphereCollider, widened here to a 1 m radius as a target.
			wall.GetComponent<SphereCollider>().radius = 1f;
			world = new GameObject("World");
			start = Tools.Waypoint("Start", Vector3.zero);
			target = Tools.Waypoint("Window", new Vector3(-2f, 0f, 4f));
			start.m_linkedWaypoints = new[] { target.gameObject };
			gravity = Tools.Prototype<GravityGun>(player);
			gravity.m_npc = rabbid;
			sucker = Tools.Prototype<SuckerGun>(player);
			sucker.m_plungerPool = Tools.Pool(sucker.gameObject, Tools.Plunger());
			teleporter = Tools.Prototype<Teleporter>(hand);
			teleporter.m_playerTransform = player.transform;
			teleporter.m_initWaypoint = start.gameObject;
			shrinker = Tools.Prototype<WorldShrinker>(player);
			shrinker.m_shrinkingTransform = world.transform;
			// Two scales, so the first click moves the world from full scale to half.
			shrinker.m_scaleCycle = new[] { Vector3.one, Vector3.one * 0.5f };
			shrinker.m_fadeImage = player.GetComponentInChildren<UnityEngine.UI.Image>();
		});
		Transform player = teleporter.m_playerTransform;
		MonoBehaviour[] prototypes = { gravity, sucker, teleporter, shrinker };
		// Activates only the tool under test so the others do not react to the same input.
		Action<MonoBehaviour> only = _tool => Array.ForEach(prototypes, _p => _p.gameObject.SetActive(_p == _tool));
		Action<GameObject> aim = _target =>
		{
			// Every prototype is aimed from the gravity gun's remote pivot.
			GvrController.SetOrientation(Quaternion.LookRotation(_target.transform.position - gravity.m_remotePivot.transform.position));
			Engine.RunFrames(2);
		};
		// A tap at the centre of the touchpad, followed by three frames for the tool to react.
		Action touch = () =>
		{
			GvrController.SetTouch(new Vector2(0.5f, 0.5f));
			Engine.Step();
			GvrController.ReleaseTouch();
			Engine.RunFrames(3);
		};

		// sucker gun: its plunger loaded at its end; a touch shoots it, and it sticks to the wall
		only(sucker);
		aim(wall);
		// A plunger is loaded when it lies within 1 cm of the sucker gun.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<PlungerBehavior>(), _p => Vector3.Distance(_p.transform.position, sucker.transform.position) < 0.01f);
		touch();
		Engine.RunSeconds(1f);
		Assert.Same(wall.transform, SceneController.Instance.m_lastPlunger.transform.parent);

		// gravity gun: a touch at nothing leaves the rabbid where it is; at an object pulls it (and sends the rabbid there)
		only(gravity);
		// A pitch of -80° points almost straight up, at nothing.
		GvrController.SetOrientation(Quaternion.Euler(-80f, 0f, 0f));
		Engine.RunFrames(2);
		touch();
		Assert.True(Vector3.Distance(Vector3.zero, rabbid.m_navMeshAgent.destination) > 1f);
		aim(crate);
		touch();
		Assert.True(crate.GetComponent<Rigidbody>().isKinematic);
		// Pulling the crate also sets the rabbid's destination near the crate, within 20 cm.
		Near(new Vector3(1.5f, 1.2f, 4f), rabbid.m_navMeshAgent.destination, 0.2f);
		Engine.RunSeconds(0.6f);
		// The gravity prototype holds objects 0.4 m in front of itself.
		Near(gravity.transform.position + gravity.transform.forward * 0.4f, crate.transform.position, 0.1f);

		// world shrinker: a click, a blink, the world at its next scale
		only(shrinker);
		PlayerInput.Click();
		Engine.RunSeconds(0.2f);
		Near(Vector3.one * 0.5f, world.transform.localScale);

		// teleporter: pressed, the linked waypoints show; released on one, the player is there
		only(teleporter);
		GvrController.SetTouch(new Vector2(0.5f, 0.5f));
		// The touch and press are held together. One step shows the linked waypoint before aiming
		// at it.
		GvrController.Press(GvrController.Button.Click);
		Engine.Step();
		Assert.True(target.GetComponent<Collider>().enabled);
		Assert.True(Tools.PointAt(target.gameObject));
		GvrController.Release(GvrController.Button.Click);
		GvrController.ReleaseTouch();
		Engine.RunSeconds(0.3f);
		// Released on the waypoint, after 0.3 s the player transform stands on it.
		Near(target.transform.position, player.position);
		Assert.Empty(Engine.exceptions);
	}
}
