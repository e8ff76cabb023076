/*
 * Drives the rabbid AI through a simulated engine. It covers the event bus, animation
 * state-machine behaviours, FX and Wwise posting, and the tutorial drone. Each test loads a level,
 * spawns rabbids (optionally with behaviour-tree actions), advances time with Engine.Step,
 * RunFrames, RunSeconds or RunUntil, and then asserts on transforms, blackboard values, animator
 * state and AkSoundEngine.PostedEvents. Most tests finish by asserting Engine.exceptions is empty,
 * so an exception thrown inside a simulated frame fails the test even when every other assertion
 * holds. The static helpers at the end build the balls, tutorial assets, drone and points of
 * interest the tests share.
 */
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class CoreAiTests
{
	/// <summary>
	/// xUnit builds a new instance for every Fact, so this reset runs before each test and keeps
	/// state left by one test from reaching the next.
	/// </summary>
	public CoreAiTests()
	{
		TestGame.Reset();
	}

	/// <summary>
	/// A small grabbable sphere on the Interactive layer. Its Rigidbody starts kinematic so the
	/// ball stays where it is placed; the throw test checks that letting go turns it dynamic.
	/// </summary>
	static GameObject Ball(Vector3 _position)
	{
		GameObject ball = new GameObject("Ball");
		ball.layer = (int)Constant.Layer.Interactive;
		ball.transform.position = _position;
		ball.AddComponent<SphereCollider>().radius = 0.1f;
		ball.AddComponent<Rigidbody>().isKinematic = true;
		return ball;
	}

	// A listener that unregisters itself during the dispatch, with a new delegate of its method (as GPE_BlackBox does).
	class OneShot
	{
		/// <summary>
		/// The test's own list, so deliveries from every listener land in one ordered sequence that
		/// a single assertion can compare.
		/// </summary>
		public List<string> m_log;
		public void OnHit(GameplayEvent _event)
		{
			m_log.Add("once");
			// Removes itself with a new delegate built from the same method, not the registered
			// instance, while the bus is still dispatching. The expected log shows "once" after
			// only the first plain HitEvent, so removal must match the method and must not disturb
			// the dispatch under way.
			EventManager.Instance.UnregisterListener<HitEvent>(OnHit);
		}
	}

	[Fact]
	public void EventBusDeliversByExactTypeAndTheHeadColliderForwardsHits()
	{
		Rabbids.LoadLevel();
		EventManager bus = EventManager.Instance;
		List<string> heard = new List<string>();
		// Two HitEvent listeners in registration order; the second removes itself on its first
		// call.
		bus.RegisterListener<HitEvent>(_e => heard.Add("hit"));
		bus.RegisterListener<HitEvent>(new OneShot { m_log = heard }.OnHit);
		// The non-generic overload registers by runtime Type; the CornHitEvent sent below reaches
		// it.
		bus.RegisterListener(typeof(CornHitEvent), _e => heard.Add("corn"));
		bus.RegisterListener<GrabEvent>(_e => heard.Add("grab"));

		// Delivery is by exact runtime type. The CornHitEvent reaches only the CornHitEvent
		// listener, and the StanagGrabEvent reaches no GrabEvent listener. That gives corn; then
		// hit and once from the first HitEvent; then only hit from the second; then grab.
		bus.SendEvent(new CornHitEvent(HitEvent.HitType.Burst, 0f));
		// The explicit and the inferred generic argument send alike; the second HitEvent proves
		// the one-shot listener is gone.
		bus.SendEvent<HitEvent>(new HitEvent(HitEvent.HitType.Plunger));
		bus.SendEvent(new HitEvent(HitEvent.HitType.Plunger));
		bus.SendEvent(new StanagGrabEvent(null, null, true));
		bus.SendEvent(new GrabEvent(null, null, true));
		Assert.Equal(new[] { "corn", "hit", "once", "hit", "grab" }, heard);

		// a plunger hits a rabbid's head: PlungerBehavior tells the SceneController and the hit object
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(0f, 0f, 4f));
		Engine.Step();
		GameObject plunger = new GameObject("Plunger");
		// m_sender carries the plunger object; the scene controller records it as m_lastPlunger.
		HitEvent hit = new HitEvent(rabbid.m_rabbidHead.transform.position, Vector3.forward, HitEvent.HitType.Plunger) { m_sender = plunger };
		SceneController.Instance.SendEvent(hit);
		// The same instance goes to the head's own GameplayEventSystem. The head passes it to its
		// rabbid, which sets HitRabbid and stores that very event under HitEvent, as Assert.Same
		// checks.
		rabbid.m_rabbidHead.GetComponent<GameplayEventSystem>().SendEvent<HitEvent>(hit);
		Assert.Same(plunger, SceneController.Instance.m_lastPlunger);
		Assert.True(rabbid.m_blackboard.GetValue<bool>("HitRabbid"));
		Assert.Same(hit, rabbid.m_blackboard.GetValue<HitEvent>("HitEvent"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RabbidWalksCarriesThrowsAndRespawns()
	{
		Rabbids.LoadLevel();
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(0f, 0f, 4f));
		Engine.Step();
		Vector3 target = new Vector3(3f, 0f, 8f);
		// The target is 3 across and 4 ahead of the spawn at (0,0,4). The walk direction is
		// therefore (3,0,4), and the facing on arrival is checked against it within 5 degrees.
		rabbid.SetDestination(target);
		// RunUntil is asserted true, so failing to reach the target within 5 simulated seconds
		// fails the test; arriving within 0.2 units is enough.
		Assert.True(Engine.RunUntil(() => rabbid.DestinationReached(), 5f));
		Assert.True((rabbid.transform.position - target).magnitude < 0.2f);
		// it arrives facing the way it walked
		Assert.InRange(Vector3.Angle(rabbid.transform.forward, new Vector3(3f, 0f, 4f)), 0f, 5f);
		// One more step after stopping, so the animator is back in Idle when its state is read.
		Engine.Step();
		Assert.Equal(Animator.StringToHash("Idle"), rabbid.m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash);

		// carry: the grab marker snaps the object into the hand, the animator swaps to its carrying controller
		GameObject ball = Ball(rabbid.transform.position + new Vector3(0f, 0.2f, 0.5f));
		List<GrabEvent> grabs = new List<GrabEvent>();
		// The cast is needed because listeners receive the GameplayEvent base type.
		EventManager.Instance.RegisterListener<GrabEvent>(_e => grabs.Add((GrabEvent)_e));
		Assert.True(rabbid.GrabStart(ball, ball.transform));
		// Six frames for the grab marker to fire, parent the ball to m_handSnap and swap in the
		// Carrying override controller.
		Engine.RunFrames(6);
		Assert.Same(rabbid.m_animRefs.m_handSnap, ball.transform.parent);
		Assert.Same(Rabbids.AnimConfig.m_overrideControllers.Carrying, rabbid.m_animator.runtimeAnimatorController);

		// throw: the clip's MRK_Throw_Stop lets the object go, pushed away, and tells who grabbed it
		rabbid.m_animator.Play(Rabbids.AnimConfig.ANIM_ThrowObj);
		// One second covers the throw clip up to MRK_Throw_Stop. After it the ball has no parent,
		// its body is dynamic and CarriedObject is cleared.
		Engine.RunSeconds(1f);
		Assert.Null(ball.transform.parent);
		Assert.False(ball.GetComponent<Rigidbody>().isKinematic);
		Assert.Null(rabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		// m_take is true for a grab and false for a release, so one carry logs true then false.
		Assert.Equal(new[] { true, false }, grabs.ConvertAll(_g => _g.m_take));
		// an object with no body of its own is thrown and let go of as well
		GameObject cup = new GameObject("Cup");
		cup.transform.position = rabbid.transform.position + new Vector3(0f, 0.2f, 0.5f);
		Assert.True(rabbid.GrabStart(cup, cup.transform));
		Engine.RunFrames(6);
		rabbid.m_animator.Play(Rabbids.AnimConfig.ANIM_ThrowObj);
		Engine.RunSeconds(1f);
		Assert.Null(cup.transform.parent);
		Assert.Equal(new[] { true, false, true, false }, grabs.ConvertAll(_g => _g.m_take));

		// thrown by a giant player (BTAction_GiantPlayer lets it respawn) and lost far away: back at the spawner
		List<GameObject> spawned = new List<GameObject>();
		EventManager.Instance.RegisterListener<OnSpawnEvent>(_e => spawned.Add(_e.m_sender));
		// Clearing mb_skipUpdateRespawn lets the respawn check run. At z 40 the rabbid is far
		// enough away that a single step puts it back at Rabbids.Spawner and raises one
		// OnSpawnEvent whose sender is the rabbid.
		rabbid.mb_skipUpdateRespawn = false;
		rabbid.transform.position = new Vector3(0f, 0f, 40f);
		Engine.Step();
		Assert.Equal(Rabbids.Spawner.position, rabbid.transform.position);
		Assert.Equal(new[] { rabbid.gameObject }, spawned);

		// the game pauses while it turns round to walk back: it keeps its heading, and walks on when the game resumes
		rabbid.SetDestination(rabbid.transform.position - 3f * rabbid.transform.forward);
		Engine.RunFrames(6);
		Quaternion heading = rabbid.transform.rotation;
		// With timeScale 0 the turn must not advance: the rotation after three frames stays within
		// 0.01 degrees of the heading taken just before.
		Time.timeScale = 0f;
		Engine.RunFrames(3);
		Assert.True(Quaternion.Angle(heading, rabbid.transform.rotation) < 0.01f);
		// Restoring the time scale lets the same walk carry on to its destination.
		Time.timeScale = 1f;
		Assert.True(Engine.RunUntil(() => rabbid.DestinationReached(), 5f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BlobShadowStaysOnTheFloorAndGrowsWithTheRabbidsHeight()
	{
		Rabbids.LoadLevel();
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(3f, 0f, 3f));
		BlobShadow shadow = rabbid.GetComponent<BlobShadow>();
		Engine.Step();
		rabbid.transform.position = new Vector3(3f, 1f, 3f);	// half its range up
		Engine.Step();
		// Only the blob scales, never the rabbid itself. At height 1, half its range, the blob is
		// 1.5 times its size, kept on the floor between y 0 and 0.001, and faded to alpha 0.25.
		Assert.Equal(Vector3.one, rabbid.transform.localScale);
		Assert.Equal(1.5f * Vector3.one, shadow.m_blob.transform.localScale);
		Assert.InRange(shadow.m_blob.transform.position.y, 0f, 0.001f);
		Assert.Equal(0.25f, shadow.m_blob.GetComponent<Renderer>().sharedMaterial.color.a, 3);
		// out of its range the shadow hides until the rabbid is back down
		Renderer blob = shadow.m_blob.GetComponent<Renderer>();
		// At height 3 the rabbid is past the shadow's range, so the renderer is disabled; moving
		// back to height 1 enables it again.
		rabbid.transform.position = new Vector3(3f, 3f, 3f);
		Engine.Step();
		Assert.False(blob.enabled);
		rabbid.transform.position = new Vector3(3f, 1f, 3f);
		Engine.Step();
		Assert.True(blob.enabled);

		// two rabbids whose shadows share one material asset: each shadow shows its own rabbid's height
		Material asset = new Material(Shader.Find("Standard")) { name = "BlobShadow" };
		// The asset's alpha is kept so the last assertion can show neither shadow wrote its fade
		// into the shared asset.
		float alpha = asset.color.a;
		NPC_Controller up = Rabbids.Spawn(new Vector3(1.5f, 1f, 5f));
		NPC_Controller down = Rabbids.Spawn(new Vector3(-1.5f, 0f, 5f));
		up.GetComponent<BlobShadow>().m_blob.GetComponent<Renderer>().sharedMaterial = asset;
		down.GetComponent<BlobShadow>().m_blob.GetComponent<Renderer>().sharedMaterial = asset;
		// Two frames let each shadow update after its material was swapped for the shared asset.
		Engine.RunFrames(2);
		// Through sharedMaterial, the rabbid at height 1 shows 0.25 and the one on the floor shows
		// 0.5. With the asset unchanged, each renderer must end up with a material of its own.
		Assert.Equal(0.25f, up.GetComponent<BlobShadow>().m_blob.GetComponent<Renderer>().sharedMaterial.color.a, 3);
		Assert.Equal(0.5f, down.GetComponent<BlobShadow>().m_blob.GetComponent<Renderer>().sharedMaterial.color.a, 3);
		Assert.Equal(alpha, asset.color.a);
	}

	[Fact]
	public void PerfManagerCullsRabbidsOutOfViewAndSpreadsTheirTreesOverFrames()
	{
		Rabbids.LoadLevel();
		// Both rabbids run BTAction_LookPlayer, which sets LookAtTarget whenever its tree ticks.
		// The camera starts facing +z, so front at z 4 is in view and back at z -4 is not.
		NPC_Controller front = Rabbids.Spawn(new Vector3(0f, 0f, 4f), new BTAction_LookPlayer());
		NPC_Controller back = Rabbids.Spawn(new Vector3(0f, 0f, -4f), new BTAction_LookPlayer());
		Engine.Step();
		Assert.True(front.m_LODGroup.enabled && front.m_lookAtComponent.enabled && front.GetComponent<BlobShadow>().m_blob.activeSelf);
		// Out of view, the LOD group, look-at component and blob are all off, while the head
		// object stays active.
		Assert.False(back.m_LODGroup.enabled || back.m_lookAtComponent.enabled || back.GetComponent<BlobShadow>().m_blob.activeSelf);
		Assert.True(back.m_rabbidHead.gameObject.activeSelf);

		// each frame ticks one of the four divisions: each tree every fourth frame, never both in the same frame
		List<string> ticks = new List<string>();
		// LookAtTarget is cleared before each step, so a value afterwards marks a tick in that
		// frame. Over 8 frames with four divisions, each tree ticks exactly twice and never in the
		// same frame as the other.
		for (int i = 0; i < 8; i++)
		{
			front.m_blackboard.SetValue("LookAtTarget", null);
			back.m_blackboard.SetValue("LookAtTarget", null);
			Engine.Step();
			ticks.Add((front.m_blackboard.GetValue<Transform>("LookAtTarget") ? "F" : "") + (back.m_blackboard.GetValue<Transform>("LookAtTarget") ? "B" : ""));
		}
		Assert.DoesNotContain("FB", ticks);
		Assert.Equal(2, ticks.FindAll(_t => _t == "F").Count);
		Assert.Equal(2, ticks.FindAll(_t => _t == "B").Count);

		// the player turns round
		Camera.main.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Engine.Step();
		Assert.True(back.m_LODGroup.enabled && back.m_lookAtComponent.enabled);
		Assert.False(front.m_LODGroup.enabled || front.m_lookAtComponent.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BehaviourTreeFindsAPointOfInterestAndGivesWhatTheRabbidCarries()
	{
		Rabbids.LoadLevel();
		// The bring-back POI gives BTAction_FindPOI something to find. The rabbid already carries
		// a ball when its tree starts, and the POI must be inactive after the give.
		NPC_PointOfInterest bringBack = new GameObject("BringBack").AddComponent<POI_BringBackObject>();
		BTAction_Give give = new BTAction_Give { m_giveDistanceMin = 0.5f, m_giveDistanceMax = 4f };
		// Blackboard variable names the action reads and writes; the test later reads
		// GiveTargetHand back by that name.
		give.m_giveTargetRoot.name = "GiveTarget";
		give.m_giveTargetHand.name = "GiveTargetHand";
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(0f, 0f, 2f), new BTAction_FindPOI(), new BTAction_ActivatePOI(), give);
		GameObject ball = Ball(rabbid.m_animRefs.m_snapBone.position);
		rabbid.GrabStart(ball, ball.transform);

		// the rabbid holds the ball out to the player, who takes it
		Assert.True(Engine.RunUntil(() => rabbid.m_animator.GetBool(Rabbids.AnimConfig.PARAM_Give), 3f));
		Assert.Same(GVRHalfHand.Instance.transform, rabbid.m_blackboard.GetValue<Transform>("GiveTargetHand"));
		Engine.RunFrames(2);
		// The player's grab clears CarriedObject at once, without a step, as the next assertion
		// shows.
		GVRHalfHand.Instance.GrabObject(ball);
		Assert.Null(rabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		// After the take the rabbid is Connected, does not count the ball as stolen, and looks at
		// the ball it gave.
		Assert.True(Engine.RunUntil(() => rabbid.m_blackboard.GetValue<bool>("Connected"), 2f));
		Assert.False(rabbid.m_blackboard.GetValue<bool>("CarriedObjectStolen"));
		Assert.Same(ball.transform, rabbid.m_blackboard.GetValue<Transform>("LookAtTarget"));
		Assert.False(bringBack.IsActive());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RabbidsReserveDifferentPointsOfInterestWalkThereAndActivateThem()
	{
		POI_SetTrigger near = null, far = null;
		NPC_Controller first = null, second = null;
		// Built inside the LoadLevel callback; the assertion below shows both POIs in the scene
		// controller's PointsOfInterest list in creation order.
		Rabbids.LoadLevel(() =>
		{
			near = PointOfInterest<POI_SetTrigger>("Near", new Vector3(0f, 0f, 6f));
			far = PointOfInterest<POI_SetTrigger>("Far", new Vector3(2f, 0f, 9f));
			first = Rabbids.Spawn(new Vector3(0f, 0f, 3f), new BTAction_FindNearestPOI(), new BTAction_ActivatePOI());
			second = Rabbids.Spawn(new Vector3(1f, 0f, 3f), new BTAction_FindNearestPOI(), new BTAction_ActivatePOI());
		});
		Assert.Equal(new NPC_PointOfInterest[] { near, far }, SceneController.Instance.m_blackBoard.GetValue<List<NPC_PointOfInterest>>("PointsOfInterest"));
		// Four frames let both trees tick and reserve a POI each.
		Engine.RunFrames(4);
		// the rabbid ticked first takes the nearest; it is reserved, so the other one takes the next
		Assert.Contains(near.m_npcController, new[] { first, second });
		Assert.Contains(far.m_npcController, new[] { first, second });
		Assert.NotSame(near.m_npcController, far.m_npcController);
		// Which rabbid got which POI depends on tick order, so the names are rebound to the actual
		// reservations.
		first = near.m_npcController;
		second = far.m_npcController;

		int trigger = Rabbids.AnimConfig.PARAM_StopSingBwaah;
		// Each POI_SetTrigger sets PARAM_StopSingBwaah (set by the helper below) when its rabbid
		// activates it. Both must fire within 6 seconds, each rabbid then within keepDistance plus
		// 0.1 of its own POI.
		Assert.True(Engine.RunUntil(() => first.m_animator.GetBool(trigger) && second.m_animator.GetBool(trigger), 6f));
		Assert.True((first.transform.position - near.transform.position).magnitude <= near.m_keepDistance + 0.1f);
		Assert.True((second.transform.position - far.transform.position).magnitude <= far.m_keepDistance + 0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PointsOfInterestAreSoughtWithinTheRadiusAndTakenWhereTheRabbidStands()
	{
		POI_SetTrigger far = null, here = null, near = null;
		NPC_Controller nearest = null, random = null;
		Rabbids.LoadLevel(() =>
		{
			// a better one out of both rabbids' reach
			far = PointOfInterest<POI_SetTrigger>("Far", new Vector3(0f, 0f, 20f));
			// HighPriority would win if in reach. At z 20, though, Far is about 17 or more units
			// from both rabbids, beyond their 5-unit m_maxCheckDist, so it stays unreserved.
			far.m_priority = NPC_PointOfInterest.Priority.HighPriority;
			// one where the first rabbid stands, to be stood on
			here = PointOfInterest<POI_SetTrigger>("Here", new Vector3(-6f, 0f, 3.3f));
			// Here is 0.3 from the first rabbid, inside keepDistance 0.5. With mb_usePOIPosition
			// the rabbid must end with x within 0.01 of -6 and z from 3 to 3.31, where it stands
			// or on the POI.
			here.m_keepDistance = 0.5f;
			here.mb_usePOIPosition = true;
			near = PointOfInterest<POI_SetTrigger>("Near", new Vector3(6f, 0f, 5f));
			// Only Here is within 5 of the first rabbid. For the second, at (6,0,3), only Near at
			// distance 2 qualifies; Here is about 12 away.
			nearest = Rabbids.Spawn(new Vector3(-6f, 0f, 3f), new BTAction_FindNearestPOI { m_maxCheckDist = 5f }, new BTAction_ActivatePOI());
			random = Rabbids.Spawn(new Vector3(6f, 0f, 3f), new BTAction_FindPOI { m_maxCheckDist = 5f }, new BTAction_ActivatePOI());
		});
		int trigger = Rabbids.AnimConfig.PARAM_StopSingBwaah;
		Assert.True(Engine.RunUntil(() => nearest.m_animator.GetBool(trigger) && random.m_animator.GetBool(trigger), 4f));
		Assert.Null(far.m_npcController);
		Assert.True((random.transform.position - near.transform.position).magnitude <= near.m_keepDistance + 0.1f);
		// Twenty more frames to show the first rabbid does not drift off that line.
		Engine.RunFrames(20);
		Assert.InRange(nearest.transform.position.x, -6.01f, -5.99f);
		Assert.InRange(nearest.transform.position.z, 3f, 3.31f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RabbidsTakeDifferentPlacesBesideTheGiantPlayer()
	{
		Rabbids.LoadLevel();
		TeleportWaypoint waypoint = new GameObject("Waypoint").AddComponent<TeleportWaypoint>();
		// Two places, 2 units ahead of the waypoint and 1 to either side.
		waypoint.m_giantPlayerPos = new[] { Scenes.Child("Left", waypoint.gameObject, new Vector3(-1f, 0f, 2f)).transform, Scenes.Child("Right", waypoint.gameObject, new Vector3(1f, 0f, 2f)).transform };
		Engine.Step();
		// The player's current waypoint supplies the places BTAction_MoveToGiantPlayer sends
		// rabbids to.
		GVRHalfHand.Instance.m_curWaypoint = waypoint;
		// three rabbids, two places: the third has no target of its own and stays
		NPC_Controller[] rabbids = new NPC_Controller[3];
		for (int i = 0; i < rabbids.Length; i++)
			rabbids[i] = Rabbids.Spawn(new Vector3(-3f + 3f * i, 0f, 6f), new BTAction_MoveToGiantPlayer());
		Engine.RunSeconds(3f);
		// m_giantPlayerPosIsFree holds, per place, the rabbid that took it. Two distinct non-null
		// entries mean each place went to a different rabbid, and each stands within 0.3 of its
		// place.
		Assert.Equal(2, new HashSet<NPC_Controller>(waypoint.m_giantPlayerPosIsFree).Count);
		Assert.DoesNotContain(null, waypoint.m_giantPlayerPosIsFree);
		for (int i = 0; i < 2; i++)
			Assert.True((waypoint.m_giantPlayerPosIsFree[i].transform.position - waypoint.m_giantPlayerPos[i].position).magnitude < 0.3f);
		// The rabbid in no slot is the one left over. It must still be within 0.01 of its spawn
		// point, recomputed from its index as -3 + 3i.
		NPC_Controller left = System.Array.Find(rabbids, _r => System.Array.IndexOf(waypoint.m_giantPlayerPosIsFree, _r) < 0);
		Assert.True((left.transform.position - new Vector3(-3f + 3f * System.Array.IndexOf(rabbids, left), 0f, 6f)).magnitude < 0.01f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AGiveReportsItsOwnEndAndHearsNoLaterGrab()
	{
		Rabbids.LoadLevel();
		BTAction_Give give = new BTAction_Give { m_giveDistanceMin = 0.5f, m_giveDistanceMax = 4f };
		give.m_giveTargetRoot.name = "GiveTarget";
		give.m_giveTargetHand.name = "GiveTargetHand";
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(0f, 0f, 2f), give, new BTAction_Idle { m_exitTimer = 1f });
		GameObject ball = Ball(rabbid.m_animRefs.m_snapBone.position);
		rabbid.GrabStart(ball, ball.transform);
		rabbid.BringObjectToPlayer();
		List<bool> ends = new List<bool>();
		// OnGiveEnd is static, so the handler is removed in finally; otherwise later tests could
		// still call it, even after a failed assertion.
		System.Action<NPC_Controller, bool> onEnd = (_npc, _success) => ends.Add(_success);
		BTAction_Give.OnGiveEnd += onEnd;
		try
		{
			// the player takes it
			Assert.True(Engine.RunUntil(() => rabbid.m_animator.GetBool(Rabbids.AnimConfig.PARAM_Give), 3f));
			Engine.RunFrames(2);
			GVRHalfHand.Instance.GrabObject(ball);
			// The player's take ends the give once, reported as success.
			Assert.True(Engine.RunUntil(() => ends.Count == 1, 2f));
			Assert.Equal(new[] { true }, ends);
			// the give is over: the player's next grab of the ball is no longer its business
			rabbid.m_blackboard.SetValue("LookAtTarget", null);
			GVRHalfHand.Instance.DropObject(ball);
			GVRHalfHand.Instance.GrabObject(ball);
			Assert.Null(rabbid.m_blackboard.GetValue<Transform>("LookAtTarget"));
			// it has another one to give, and finds the player out of reach: that give fails at once, and says so
			rabbid.transform.position = new Vector3(0f, 0f, 8f);
			GameObject other = Ball(rabbid.m_animRefs.m_snapBone.position);
			rabbid.GrabStart(other, other.transform);
			rabbid.BringObjectToPlayer();
			// The second give ends within 2 seconds and reports false, making the log true, false.
			Assert.True(Engine.RunUntil(() => ends.Count == 2, 2f));
			Assert.Equal(new[] { true, false }, ends);
		}
		finally
		{
			BTAction_Give.OnGiveEnd -= onEnd;
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TasksThatEndLeaveTheRabbidAlone()
	{
		Rabbids.LoadLevel();
		// held by the giant player when the player turns normal size again: let go of as the task ends
		NPC_Controller held = Rabbids.Spawn(new Vector3(2f, 0f, 3f), new Selector(new ActionNode(new BTAction_GiantPlayer()), new ActionNode(new BTAction_Idle { m_exitTimer = 20f })));
		held.m_blackboard.SetValue("GiantPlayer", true);
		Engine.RunFrames(8);
		GVRHalfHand.Instance.GrabObject(held.gameObject);
		Engine.RunFrames(8);
		// While held by the giant player the rabbid is immune to hits. Clearing GiantPlayer ends
		// the task, which must clear the immunity and put the NavMeshAgent bit back in the
		// activity mask.
		Assert.True(held.mb_immuneHit);
		held.m_blackboard.SetValue("GiantPlayer", false);
		Engine.RunFrames(8);
		Assert.False(held.mb_immuneHit);
		// The mask is a flags enum; a non-zero AND with NavMeshAgent means that bit is set.
		Assert.NotEqual((NPC_Controller.ComponentActivityMask)0, held.GetComponentActivityMask() & NPC_Controller.ComponentActivityMask.NavMeshAgent);
		GVRHalfHand.Instance.DropObject(held.gameObject);

		// the AI is stopped while the rabbid reaches for a switch: the switch is not toggled
		Rabbids.AddState("Toggle", 1f, Rabbids.Frames(Rabbids.Frame(15, "MRK_Toggle")));
		GPE_Switch button = Lab.Switch("Button", new GameObject("Props"), new Vector3(0f, 0.5f, 5f), false);
		// Both override hashes point at the Toggle state, so the rabbid plays it whatever the
		// switch's current state.
		button.m_rabbidOverrideHashOn = button.m_rabbidOverrideHashOff = Animator.StringToHash("Toggle");
		BTAction_ToggleSwitch toggle = new BTAction_ToggleSwitch { m_toggleDelay = 0.1f };
		// Set by field name to the same marker hash the Toggle state sends.
		Scenes.Set(toggle, "m_toggleMRKHash", Rabbids.Mark("MRK_Toggle"));
		NPC_Controller toggler = Rabbids.Spawn(new Vector3(0f, 0f, 4.5f), toggle);
		toggler.m_blackboard.SetValue("TargetSwitch", button.transform);
		Assert.True(Engine.RunUntil(() => toggler.m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Toggle"), 1f));
		// The tree owner is disabled once the Toggle state is playing. A second later, well past
		// frame 15, the switch must still be off.
		toggler.GetComponent<BehaviourTreeOwner>().enabled = false;
		Engine.RunSeconds(1f);
		Assert.False(button.m_on);

		// it walks off and gives up the object it was to take, then is pointed at it again: no take without the task
		BTAction_GrabObject grab = new BTAction_GrabObject { m_mrkTimeOut = 10f };
		grab.m_targetObject.name = "TargetObject";
		NPC_Controller taker = Rabbids.Spawn(new Vector3(-2f, 0f, 3f), new Selector(new ActionNode(grab), new ActionNode(new BTAction_Idle { m_exitTimer = 20f })));
		GameObject ball = Ball(new Vector3(-2f, 0.2f, 3.5f));
		taker.m_blackboard.SetValue("TargetObject", ball.transform);
		Assert.True(Engine.RunUntil(() => grab.isRunning, 1f));
		// An idle-start marker is sent by hand and the rabbid is sent 4 units away; the grab must
		// stop running within 2 seconds.
		taker.SendEvent(new AnimEvent(Rabbids.AnimConfig.MRK_Idle_Start, 0));
		taker.SetDestination(new Vector3(-2f, 0f, 7f));
		Assert.True(Engine.RunUntil(() => !grab.isRunning, 2f));
		// TargetObject is pointed at the ball again after the task ended. In the ten steps after
		// arrival, neither take animation may play.
		taker.m_blackboard.SetValue("TargetObject", ball.transform);
		Assert.True(Engine.RunUntil(() => taker.DestinationReached(), 3f));
		List<int> states = new List<int>();
		for (int i = 0; i < 10; i++)
		{
			Engine.Step();
			states.Add(taker.m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}
		Assert.DoesNotContain(Rabbids.AnimConfig.ANIM_TakeObjectGround, states);
		Assert.DoesNotContain(Rabbids.AnimConfig.ANIM_TakeObject, states);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TasksGiveBackTheNavigationSettingsTheyChange()
	{
		Rabbids.LoadLevel();
		POI_SetTrigger poi = PointOfInterest<POI_SetTrigger>("Basket", new Vector3(3f, 0f, 7f));
		// The basket makes the rabbid drop what it carries and move at speed 2 on its way there.
		poi.mb_dropCarriedObject = true;
		poi.m_moveSpeed = 2f;
		BTAction_AskGive ask = new BTAction_AskGive();
		ask.m_giveTarget.name = "GiveTarget";
		BTAction_DropCarriedObject drop = new BTAction_DropCarriedObject();
		drop.m_carriedObject.name = "CarriedObject";
		// asks the player to take what it carries (no one to give to: it goes on), goes to the basket; it must drop first
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(3f, 0f, 3f), new Selector(
			new Sequencer(new ActionNode(ask), new ActionNode(new BTAction_FindNearestPOI()), new ActionNode(new BTAction_ActivatePOI())),
			new ActionNode(drop)));
		GameObject ball = Ball(rabbid.m_animRefs.m_snapBone.position);
		rabbid.GrabStart(ball, ball.transform);
		// The agent's stopping distance and speed before any task, to compare once the tasks have
		// ended.
		float stoppingDistance = rabbid.m_navMeshAgent.stoppingDistance;
		float speed = rabbid.m_navMeshAgent.speed;
		// another one flees, then stays
		NPC_Controller scared = Rabbids.Spawn(new Vector3(-3f, 0f, 3f), new BTAction_Flee { m_fleeDuration = 0.5f }, new BTAction_Idle { m_exitTimer = 20f });

		// Arrival sets the trigger. By then the ball is dropped and the rabbid stands within
		// keepDistance plus 0.1 of the basket.
		Assert.True(Engine.RunUntil(() => rabbid.m_animator.GetBool(Rabbids.AnimConfig.PARAM_StopSingBwaah), 8f));
		Assert.Null(ball.transform.parent);
		Assert.True((rabbid.transform.position - poi.transform.position).magnitude <= poi.m_keepDistance + 0.1f);
		// Eight more frames for the tasks to end and hand back the agent settings.
		Engine.RunFrames(8);
		Assert.Equal(stoppingDistance, rabbid.m_navMeshAgent.stoppingDistance);
		Assert.Equal(speed, rabbid.m_navMeshAgent.speed);
		// The scared rabbid moved more than 1 unit from its spawn, and its speed matches the other
		// rabbid's original speed.
		Assert.True((scared.transform.position - new Vector3(-3f, 0f, 3f)).magnitude > 1f);
		Assert.Equal(speed, scared.m_navMeshAgent.speed);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void StateMachineBehavioursSendFrameEventsAndPickVariants()
	{
		Rabbids.LoadLevel();
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddState("Idle", 1f, true);
		AnimEventSender.KeyPair late = Rabbids.Frame(25, "MRK_Wave_25");
		// m_CallOnExit makes the frame-25 key fire when the state is left, even if playback never
		// reached that frame.
		late.m_eventValue.m_CallOnExit = true;
		// The expected marks show MRK_Wave_Stop sent last, after the frame keys, when the state is
		// left.
		controller.AddState("Wave", 1f).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_Wave_Start"), Rabbids.Enter("MRK_Wave_Stop"), Rabbids.Frame(5, "MRK_Wave_5"), late));
		// Exit time 1 sends Wave to Idle at its end; 1.2 seconds covers the whole clip.
		controller.AddTransition("Wave", "Idle").SetExitTime(1f);

		RandomStates bored = ScriptableObject.CreateInstance<RandomStates>();
		bored.m_generated = new[] { Animator.StringToHash("BoredA"), Animator.StringToHash("BoredB") };
		// A zero maximum delay makes the pick without waiting, so two frames are enough.
		bored.delaiMaxRandom = 0f;
		controller.AddState("Bored").AddBehaviour(bored);
		controller.AddState("BoredA", 1f, true);
		controller.AddState("BoredB", 1f, true);
		AnimStateTrigger sit = ScriptableObject.CreateInstance<AnimStateTrigger>();
		sit.m_variantAnimName = "SitVariant";
		sit.m_TimerToVariantMin = sit.m_TimerToVariantMax = 0.5f;
		sit.OnValidate();	// the editor bakes the hash
		controller.AddState("Sit", 1f, true).AddBehaviour(sit);
		controller.AddState("SitVariant", 1f, true);
		RandomBlendTree dance = ScriptableObject.CreateInstance<RandomBlendTree>();
		Scenes.Set(dance, "m_BlendTreeIndexHash", new[] { Animator.StringToHash("Dance0"), Animator.StringToHash("Dance1") });
		// Dance0 defaults to 1, so the first child shows on entry; the delay is fixed at exactly 1
		// second.
		dance.m_blendTreeMotionCount = 2;
		dance.delaiMinRandom = dance.delaiMaxRandom = 1f;
		controller.AddParameter("Dance0", AnimatorControllerParameterType.Float).defaultFloat = 1f;
		controller.AddParameter("Dance1", AnimatorControllerParameterType.Float);
		controller.AddState("Dance", 1f, true).AddBehaviour(dance);

		GameObject prop = new GameObject("Prop");
		GameplayEventSystem events = prop.AddComponent<GameplayEventSystem>();
		Animator animator = prop.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;
		List<int> marks = new List<int>();
		events.RegisterListener<AnimEvent>(_e => marks.Add(((AnimEvent)_e).m_eventHash));
		// Marker hashes in the order the assertions expect them.
		int[] wave = { Rabbids.Mark("MRK_Wave_Start"), Rabbids.Mark("MRK_Wave_5"), Rabbids.Mark("MRK_Wave_25"), Rabbids.Mark("MRK_Wave_Stop") };

		animator.Play("Wave");
		Engine.RunSeconds(1.2f);
		Assert.Equal(wave, marks);
		// cut just before frame 25: that frame's event is still sent on exit
		marks.Clear();
		animator.Play("Wave");
		// 0.81 stands for just before frame 25. Playing Idle then leaves Wave; the frame-25 event
		// still arrives through m_CallOnExit, followed by Stop.
		Engine.RunUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.81f, 1f);
		animator.Play("Idle");
		Engine.Step();
		Assert.Equal(wave, marks);

		// variants: each entry of Bored goes on to the next of its states, Sit turns into its variant after its timer
		List<int> variants = new List<int>();
		// Bored entered twice lands in two different states, as many as m_generated holds.
		for (int i = 0; i < 2; i++)
		{
			animator.Play("Bored");
			Engine.RunFrames(2);
			variants.Add(animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}
		Assert.Equal(bored.m_generated.Length, new HashSet<int>(variants).Count);
		animator.Play("Sit");
		// The variant timer is exactly 0.5: at 0.4 seconds the state is still Sit, at 0.6 it is
		// SitVariant.
		Engine.RunSeconds(0.4f);
		Assert.Equal(Animator.StringToHash("Sit"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		Engine.RunSeconds(0.2f);
		Assert.Equal(Animator.StringToHash("SitVariant"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		// the blend tree's random child after its delay, the first one again on exit
		animator.Play("Dance");
		// After the 1-second delay the weights read 0 and 1; leaving the state resets them to 1
		// and 0.
		Engine.RunSeconds(1.1f);
		Assert.Equal(new[] { 0f, 1f }, new[] { animator.GetFloat("Dance0"), animator.GetFloat("Dance1") });
		animator.Play("Idle");
		Engine.Step();
		Assert.Equal(new[] { 1f, 0f }, new[] { animator.GetFloat("Dance0"), animator.GetFloat("Dance1") });
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnimationFramesPlayFXAtBonesAndPostWwise()
	{
		Rabbids.LoadLevel();
		GameObject sneeze = Rabbids.FX("FX_Sneeze");
		// m_fxPosIndex 1 puts the FX on the head bone, as its position assertion shows, and Wwise
		// event 1234 is posted on the head bone's object.
		EventValue onEnter = new EventValue { m_fx = sneeze, m_fxParented = true, m_fxPosIndex = 1, m_wwiseEventID = 1234u, m_wwisePosIndex = WwiseEvent.SoundPosition.Head };
		// The exit value disables the same FX. The state lasts 0.5 seconds, so 0.8 seconds later
		// the particles have stopped.
		Rabbids.AddState("Sneeze", 0.5f, Rabbids.Events(onEnter, new EventValue { m_fx = sneeze, m_disableFX = true }));
		NPC_Controller rabbid = Rabbids.Spawn(new Vector3(0f, 0f, 4f));
		Engine.Step();

		rabbid.m_animator.Play("Sneeze");
		Engine.Step();
		ParticleSystem particles = rabbid.m_animRefs.m_headBone.GetComponentInChildren<ParticleSystem>();
		Assert.NotNull(particles);
		Assert.Equal(rabbid.m_animRefs.m_headBone.position, particles.transform.position);
		Assert.True(particles.isPlaying);
		// FindLast, because earlier posts may share the list.
		AkSoundEngine.PostedEvent posted = AkSoundEngine.PostedEvents.FindLast(_e => _e.EventId == 1234u);
		Assert.Same(rabbid.m_animRefs.m_headBone.gameObject, posted.GameObject);
		Engine.RunSeconds(0.8f);
		Assert.True(particles.isStopped);
		// the next sneeze takes the same FX from the pool
		rabbid.m_animator.Play("Sneeze");
		Engine.Step();
		Assert.True(particles.isPlaying);
		// The same ParticleSystem instance under the head shows the FX came back from the pool
		// instead of a new copy.
		Assert.Same(particles, rabbid.m_animRefs.m_headBone.GetComponentInChildren<ParticleSystem>());

		// a prop's listener posts its animation's Wwise events at the position they name
		GameObject prop = new GameObject("Radio");
		GameObject speaker = Scenes.Child("Speaker", prop, new Vector3(0f, 0.5f, 0f));
		GameplayEventSystem events = prop.AddComponent<GameplayEventSystem>();
		AudioEventListenerMultiPos listener = prop.AddComponent<AudioEventListenerMultiPos>();
		listener.m_eventSystem = events;
		// The listener's positions. The Head event below is posted on the speaker child, not on
		// the prop itself.
		listener.m_pos = new[] { prop, speaker };
		Engine.Step();
		events.SendEvent(new WwiseEvent(prop, 77u, 0u, WwiseEvent.SoundPosition.Head));
		Assert.Same(speaker, AkSoundEngine.PostedEvents[AkSoundEngine.PostedEvents.Count - 1].GameObject);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TutorialsQueueAndPlayTheirLinesThroughTheDrone()
	{
		TutorialAsset general = Tutorial(tutorialID.Tuto_Lab01_GEN_14, true, 101u, 102u);
		TutorialAsset synthetic = Tutorial(tutorialID.Tuto_Lab01_SYN_186, false, 201u, 202u);
		FlyingSpeaker drone = null;
		Rabbids.LoadLevel(() =>
		{
			// The tutorial list is set on the level's TutorialManager inside the LoadLevel
			// callback, where the drone is also built.
			Object.FindObjectOfType<TutorialManager>().tutorials = new[] { general, synthetic };
			drone = Drone();
		});
		List<tutorialID> stopped = new List<tutorialID>();
		TutorialManager.Instance.OnTutoStop += stopped.Add;
		// Cleared so the said list below holds only this test's posts.
		AkSoundEngine.PostedEvents.Clear();

		drone.StartCoroutine(AIUtils.PlayTutorial(general.m_tutoID));
		Assert.True(Engine.RunUntil(() => AkSoundEngine.PostedEvents.Exists(_e => _e.EventId == 101u), 3f));
		TutorialManager.Instance.PlayTutorial(synthetic.m_tutoID);	// queued: takes over when the line being said ends
		Assert.True(Engine.RunUntil(() => stopped.Count == 2, 5f));
		// Extra time for the drone to leave after the last tutorial stops.
		Engine.RunSeconds(1.5f);

		Assert.Equal(new[] { general.m_tutoID, synthetic.m_tutoID }, stopped);
		Assert.False(AIUtils.IsTutorialPlaying());
		List<string> said = AkSoundEngine.PostedEvents.ConvertAll(_e => (_e.EventName ?? _e.EventId.ToString()) + "@" + _e.GameObject.name);
		Assert.Equal(new[] { "Play_UI_Drone_Appear@Drone", "101@Drone", "201@SyntheticSpeaker", "202@SyntheticSpeaker", "Play_UI_Drone_Disappear@Drone" }, said);

		// hit, the drone flashes red
		drone.m_hitReceiver.SendEvent(new HitEvent(HitEvent.HitType.Plunger));
		Assert.Equal("Play_UI_Drone_RedLight", AkSoundEngine.PostedEvents[AkSoundEngine.PostedEvents.Count - 1].EventName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnimationEventsWithoutABusTakenBackFXAndReenabledSoundListenersKeepWorking()
	{
		Rabbids.LoadLevel();
		// a prop animated by a controller whose states send events, with no event bus of its own
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddState("Idle", 1f, true);
		controller.AddState("Swing", 0.5f).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_Swing_Start"), Rabbids.Enter("MRK_Swing_Stop"), Rabbids.Frame(5, "MRK_Swing_5")));
		controller.AddTransition("Swing", "Idle").SetExitTime(1f);
		// The sign has an Animator but no GameplayEventSystem; its state events must not throw, as
		// the exceptions assertion checks.
		Animator sign = new GameObject("Sign").AddComponent<Animator>();
		sign.runtimeAnimatorController = controller;
		sign.Play("Swing");
		Engine.RunSeconds(1f);
		Assert.Equal(Animator.StringToHash("Idle"), sign.GetCurrentAnimatorStateInfo(0).shortNameHash);
		Assert.Empty(Engine.exceptions);

		// a rabbid's puff stops by itself, another rabbid's puff takes it from the pool and stops it at once
		GameObject puff = Rabbids.FX("FX_Puff");
		ParticleSystem system = puff.GetComponentInChildren<ParticleSystem>();
		// Without looping, the first puff stops by itself within its duration.
		system.loop = false;
		EventValue atHead = new EventValue { m_fx = puff, m_fxParented = true, m_fxPosIndex = 1 };
		Rabbids.AddState("Puff", 0.5f, Rabbids.Events(atHead));
		Rabbids.AddState("PuffCut", 0.5f, Rabbids.Events(atHead, new EventValue { m_fx = puff, m_disableFX = true, m_instantDisableFX = true }));
		NPC_Controller first = Rabbids.Spawn(new Vector3(-1f, 0f, 4f));
		NPC_Controller second = Rabbids.Spawn(new Vector3(1f, 0f, 4f));
		Engine.Step();
		first.m_animator.Play("Puff");
		Engine.RunSeconds(system.duration + 0.5f);
		// The second rabbid takes the same puff from the pool. With m_instantDisableFX, its exit
		// stops it at once.
		second.m_animator.Play("PuffCut");
		Engine.RunSeconds(1f);
		// the first rabbid's next puff plays one from the pool again
		first.m_animator.Play("Puff");
		Engine.Step();
		ParticleSystem played = first.m_animRefs.m_headBone.GetComponentInChildren<ParticleSystem>();
		Assert.NotNull(played);
		Assert.True(played.isPlaying);
		Assert.Empty(Engine.exceptions);

		// a sound listener disabled and enabled again still posts its object's Wwise events
		GameObject radio = new GameObject("Radio");
		// The radio is inactive while its components are added and wired, and only then activated.
		radio.SetActive(false);
		GameplayEventSystem events = radio.AddComponent<GameplayEventSystem>();
		AudioEventListener listener = radio.AddComponent<AudioEventListener>();
		listener.m_eventSystem = events;
		radio.SetActive(true);
		Engine.Step();
		// One step each disabled and re-enabled. The listener must still post event 88 on the
		// radio afterwards.
		listener.enabled = false;
		Engine.Step();
		listener.enabled = true;
		Engine.Step();
		events.SendEvent(new WwiseEvent(radio, 88u, 0u, WwiseEvent.SoundPosition.Head));
		AkSoundEngine.PostedEvent posted = AkSoundEngine.PostedEvents[AkSoundEngine.PostedEvents.Count - 1];
		Assert.Equal(88u, posted.EventId);
		Assert.Same(radio, posted.GameObject);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TutorialsResetAndIconsAndTheReenabledDroneKeepTheirState()
	{
		TutorialAsset general = Tutorial(tutorialID.Tuto_Lab01_GEN_14, true, 101u, 102u);
		// A one-second m_delay_1 leaves the gap between the general's lines that the reset below
		// falls into.
		general.m_delay_1 = 1f;
		TutorialAsset synthetic = Tutorial(tutorialID.Tuto_Lab01_SYN_186, false, 201u, 202u);
		TutorialAsset icon = Tutorial(tutorialID.Tuto_Lab02_SYN_82, false, 301u, 302u);
		icon.m_IconOnScreen = MiscScene.NewMaterial("Icon");
		FlyingSpeaker drone = null;
		Rabbids.LoadLevel(() =>
		{
			Object.FindObjectOfType<TutorialManager>().tutorials = new[] { general, synthetic, icon };
			drone = Drone();
		});
		MeshRenderer screen = new GameObject("Screen").AddComponent<MeshRenderer>();
		Material video = MiscScene.NewMaterial("Video");
		screen.sharedMaterial = video;
		// The screen the tutorial icons replace; its video material must come back after them.
		TutorialManager.Instance.setScreenSource(screen);
		List<tutorialID> stopped = new List<tutorialID>();
		TutorialManager.Instance.OnTutoStop += stopped.Add;

		// the drone, disabled and enabled again, still comes to say the general's lines
		drone.enabled = false;
		Engine.Step();
		drone.enabled = true;
		Engine.Step();
		AkSoundEngine.PostedEvents.Clear();
		TutorialManager.Instance.PlayTutorial(general.m_tutoID);
		Assert.True(Engine.RunUntil(() => AkSoundEngine.PostedEvents.Exists(_e => _e.EventId == 101u), 3f));
		Assert.Same(drone.gameObject, AkSoundEngine.PostedEvents.Find(_e => _e.EventId == 101u).GameObject);
		// reset between its lines, then another tutorial: the general's line stops and it drives nothing more
		Engine.RunSeconds(0.3f);
		AIUtils.ResetTutoPlayed();
		TutorialManager.Instance.PlayTutorial(synthetic.m_tutoID);
		Engine.RunSeconds(3f);
		Assert.Equal(new[] { general.m_tutoID, synthetic.m_tutoID }, stopped);
		List<string> said = AkSoundEngine.PostedEvents.ConvertAll(_e => (_e.EventName ?? _e.EventId.ToString()) + "@" + _e.GameObject.name);
		Assert.Equal(new[] { "Play_UI_Drone_Appear@Drone", "101@Drone", "Stop_Dial@Drone", "201@SyntheticSpeaker", "202@SyntheticSpeaker", "Play_UI_Drone_Disappear@Drone" }, said);

		// each line of a tutorial shows its icon: the screen's own material comes back after them
		TutorialManager.Instance.PlayTutorial(icon.m_tutoID);
		Engine.Step();
		// One step after the icon tutorial starts, its icon is on the screen; three seconds later
		// the video material is back.
		Assert.Same(icon.m_IconOnScreen, screen.sharedMaterial);
		Engine.RunSeconds(3f);
		Assert.Same(video, screen.sharedMaterial);

		// hit, the drone flashes red; a yes nodded while it does turns it green and the red off
		YesNoRecognizer.Instance.mb_tutoWaitAnswer = true;
		System.Func<float, Vector3> nod = _t => new Vector3(8f * Mathf.Sin(_t * 5f * Mathf.PI), 0f, 0f);
		MiscScene.MoveHead(nod, 0.3f);
		drone.m_hitReceiver.SendEvent(new HitEvent(HitEvent.HitType.Plunger));
		MiscScene.MoveHead(_t => nod(_t + 0.3f), 0.9f);
		AkSoundEngine.PostedEvent green = AkSoundEngine.PostedEvents.Find(_e => _e.EventName == "Play_UI_Drone_GreenLight");
		Assert.NotNull(green);
		Engine.RunSeconds(1.5f);
		// The green light turned the red additive animation off.
		Assert.False(drone.GetComponent<Animation>()[drone.m_addAnimRed.name].enabled);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Two Wwise line ids per tutorial. _general chooses whether the lines come from the drone or
	/// from SyntheticSpeaker, as the posted-event lists show.
	/// </summary>
	static TutorialAsset Tutorial(tutorialID _id, bool _general, uint _line0, uint _line1)
	{
		TutorialAsset tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
		tutorial.m_tutoID = _id;
		tutorial.m_IsGeneralSpeaking = _general;
		tutorial.m_wwiseGUID = _line0;
		tutorial.m_wwiseGUID_1 = _line1;
		return tutorial;
	}

	/// <summary>
	/// A drone with one-second clips for every animation field the FlyingSpeaker reads; e.g.
	/// m_animEnter makes a clip named DroneEnter. Its renderer, colour curve and hit receiver are
	/// set up too.
	/// </summary>
	static FlyingSpeaker Drone()
	{
		GameObject go = new GameObject("Drone");
		FlyingSpeaker drone = go.AddComponent<FlyingSpeaker>();
		Animation animation = go.AddComponent<Animation>();
		Scenes.Set(drone, "m_animation", animation);
		foreach (string field in new[] { "m_animEnter", "m_animExit", "m_animTalk", "m_animYes", "m_animHidden", "m_animIdle", "m_addAnimRed" })
		{
			AnimationClip clip = new AnimationClip { name = "Drone" + field.Substring(6), length = 1f };
			animation.AddClip(clip, clip.name);
			Scenes.Set(drone, field, clip);
		}
		drone.m_renderer = go.AddComponent<MeshRenderer>();
		// Two fresh materials and a linear 0-to-1 colour curve.
		drone.m_renderer.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
		drone.m_colorAnim = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		drone.m_hitReceiver = go.AddComponent<GameplayEventSystem>();
		drone.m_flyingDrone = go;
		return drone;
	}

	/// <summary>
	/// The object is inactive while the component is added, so Unity defers its activation
	/// callbacks until m_triggerID is set. For POI_SetTrigger that is PARAM_StopSingBwaah, the
	/// trigger the tests wait for.
	/// </summary>
	T PointOfInterest<T>(string _name, Vector3 _position) where T : NPC_PointOfInterest
	{
		GameObject go = new GameObject(_name);
		go.transform.position = _position;
		go.SetActive(false);
		T poi = go.AddComponent<T>();
		if (poi is POI_SetTrigger)
			Scenes.Set(poi, "m_triggerID", Rabbids.AnimConfig.PARAM_StopSingBwaah);
		go.SetActive(true);
		return poi;
	}
}
