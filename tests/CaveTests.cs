using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// Each test starts from a reset game with the remote tool unlocked.
/// </summary>
public class CaveTests
{
	ITestOutputHelper m_out;

	public CaveTests(ITestOutputHelper _out)
	{
		m_out = _out;
		// Reset first: it would undo an unlock made before it.
		TestGame.Reset();
		SaveData.UnlockTool(InventoryTools.ToolRemote);
	}

	/// <summary>
	/// True if the event was posted on that object at any time since the reset, not only most
	/// recently.
	/// </summary>
	static bool Posted(string _event, GameObject _on)
	{
		return AkSoundEngine.PostedEvents.Any(_e => _e.EventName == _event && _e.GameObject == _on);
	}

	/// <summary>
	/// Writes every recorded exception to the test output before asserting, so a failure shows the
	/// stack traces and not just a count.
	/// </summary>
	void NoExceptions()
	{
		foreach (Exception e in Engine.exceptions)
		{
			m_out.WriteLine(e.ToString());
		}
		Assert.Empty(Engine.exceptions);
	}

	// The remote pointed down behind the player's left, where no rabbid is: a rabbid looked at for 2 s connects to the player.
	static void LookAway()
	{
		GvrController.SetOrientation(Quaternion.Euler(30f, -120f, 0f));
	}

	// The floor holds up a body let go on it (the stand-in engine has no contact solver).
	static bool OnTheFloor(Rigidbody _body)
	{
		if (!_body.isKinematic)
		{
			_body.velocity = Vector3.zero;
			// Scaling by (1, 0, 1) drops the body to the floor and keeps x and z, e.g. (2, 0.7, 3)
			// becomes (2, 0, 3).
			_body.transform.position = Vector3.Scale(_body.transform.position, new Vector3(1f, 0f, 1f));
		}
		// Always true, so inside a RunUntil condition it only re-applies the floor on every check
		// and the other term decides.
		return true;
	}

	[Fact]
	public void TheCaveLocksTheLabCountsDownAndOpensAsThePlayerGoesToTheGiftAndTurnsGiant()
	{
		Cave.Load();
		CaveManager cave = Cave.Manager;
		TextMesh timer = cave.m_timerTextMeshes[1];
		// The timer counts down one second per second: 02:59 at load, 02:58 one second later.
		Assert.Equal("02:59", timer.text);
		Engine.RunSeconds(1f);
		Assert.Equal("02:58", timer.text);
		Assert.True(Posted("Play_Bomb_Beep", cave.m_bomb));
		Assert.Equal(new[] { tutorialID.Tuto_Cave_GEN_223 }, Cave.Said());
		Assert.True(SaveData.IsLevelUnlocked(Levels.BatCave));
		Assert.False(SaveData.IsLevelUnlocked(Levels.Lab));
		Assert.True(cave.m_labSwitch.mb_locked);
		Assert.True(cave.m_waitPOI.mb_enabled);
		Assert.False(Cave.Locked.gameObject.activeSelf);
		Assert.True(CaveManager.m_backFromCave);

		// at the gift's waypoint the way back shuts until the gift is taken
		Cave.TeleportTo(Cave.Gift);
		Assert.Same(Cave.Gift, GVRHalfHand.Instance.m_curWaypoint);
		Assert.Equal(tutorialID.Tuto_Cave_GEN_111, Cave.Said().Last());
		// The first linked waypoint is the way back.
		Assert.False(Cave.Gift.m_linkedWaypoints[0].activeSelf);

		GVRHalfHand.Instance.GrabObject(Cave.GiftBox.gameObject);
		// Four seconds for the pickup to finish before the gift is recorded as picked.
		Engine.RunSeconds(4f);
		Assert.True(SaveData.IsGiftPicked(Levels.BatCave));
		Assert.Equal(tutorialID.Tuto_Cave_SYN_112, Cave.Said().Last());
		Assert.True(Cave.Locked.gameObject.activeSelf && Cave.Gift.m_linkedWaypoints[0].activeSelf);
		Assert.True(Cave.Locked.m_halo.isPlaying);
		Assert.False(cave.m_waitPOI.mb_enabled);
		Assert.True(Cave.GrabPOI.mb_enabled);
		Assert.True(Cave.Rabbid.mb_immuneCoucou);

		// giant away from the final waypoint: the general says where to go; there: the last hint
		Cave.ChooseSize(Cave.Shrinker, "Giant");
		Assert.Equal(tutorialID.Tuto_Cave_GEN_114, Cave.Said().Last());
		// Back to normal size so that choosing Giant again at the final waypoint says its own
		// hint.
		Cave.ChooseSize(Cave.Shrinker, "Normal");
		Cave.TeleportTo(Cave.Final);
		Cave.ChooseSize(Cave.Shrinker, "Giant");
		Assert.Equal(tutorialID.Tuto_Cave_GEN_224, Cave.Said().Last());
		NoExceptions();
	}

	[Fact]
	public void TheRabbidFetchesTheShrinkerShowsItOffAndThePlayerTakesIt()
	{
		SaveData.SetGiftPicked(Levels.BatCave);
		Cave.Load(true);
		NPC_Controller rabbid = Cave.Rabbid;
		Assert.False(Cave.GiftBox.gameObject.activeSelf);
		Assert.True(Cave.GrabPOI.mb_enabled);

		// it waits by the shrinker until the player comes to the cave's entrance
		Assert.True(Engine.RunUntil(() => Cave.GrabPOI.IsActive(), 5f));
		// A second at the shrinker with the player away from the entrance: it still carries
		// nothing.
		Engine.RunSeconds(1f);
		Assert.Null(rabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		Cave.TeleportTo(Cave.Entrance);
		// Looked at for 2 s, the rabbid would connect to the player instead of fetching.
		LookAway();
		Assert.True(Engine.RunUntil(() => rabbid.m_blackboard.GetValue<GameObject>("CarriedObject") == Cave.Shrinker.gameObject, 5f));
		Assert.Equal(NPC_Category.RabbidCode, rabbid.m_category);
		Assert.Same(Cave.Manager.m_codeConfig, rabbid.m_config);

		// it shows what the shrinker does: grows six times its size (the shrinker out of the player's reach) and back
		Assert.True(Engine.RunUntil(() => rabbid.transform.localScale.x > 5.9f, 8f));
		Assert.True(Posted("Play_Sfx_Rabbid_Mutator_Giant", rabbid.gameObject));
		// Layer 0 keeps the shrinker out of the player's reach during the show.
		Assert.Equal(0, Cave.Shrinker.gameObject.layer);
		Assert.True(Engine.RunUntil(() => Cave.Said().Contains(tutorialID.Tuto_Cave_GEN_113), 3f));
		Assert.True(Engine.RunUntil(() => rabbid.transform.localScale.x < 1.01f, 6f));
		// A short margin after the shrink for the shrinker to return to the interactive layer.
		Engine.RunSeconds(0.2f);
		Assert.Equal(Tools.s_interactive, Cave.Shrinker.gameObject.layer);

		// the show over, the player takes it from its hand: the rabbid is a plain one again, the shrinker the player's
		Assert.True(Engine.RunUntil(() => !Cave.DemoPOI.IsActive(), 2f));
		GVRHalfHand.Instance.GrabObject(Cave.Shrinker.gameObject);
		Engine.RunSeconds(1f);
		Assert.Null(rabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		Assert.Equal(NPC_Category.Category1, rabbid.m_category);
		Assert.Same(Rabbids.Config, rabbid.m_config);
		Assert.True(Cave.Shrinker.m_userIsPlayer);
		Assert.False(Cave.GrabPOI.mb_enabled);
		Assert.Equal(tutorialID.Tuto_Cave_SYN_52, Cave.Said().Last());
		NoExceptions();
	}

	[Fact]
	public void TheShrinkerTakenFromTheRabbidBeforeItsShowEndsTheShow()
	{
		SaveData.SetGiftPicked(Levels.BatCave);
		Cave.Load(true);
		NPC_Controller rabbid = Cave.Rabbid;
		Assert.True(Engine.RunUntil(() => Cave.GrabPOI.IsActive(), 5f));
		Cave.TeleportTo(Cave.Entrance);
		LookAway();
		Assert.True(Engine.RunUntil(() => Cave.DemoPOI.IsActive(), 8f));

		// taken before the rabbid grows (or shrinks): the show stops there, the rabbid keeps its size
		GVRHalfHand.Instance.GrabObject(Cave.Shrinker.gameObject);
		Engine.RunSeconds(3f);
		Assert.False(Cave.DemoPOI.IsActive());
		Assert.Equal(Vector3.one, rabbid.transform.localScale);
		// Events posted by ID have no name, so the null check comes first.
		Assert.DoesNotContain(AkSoundEngine.PostedEvents, _e => _e.EventName != null && _e.EventName.StartsWith("Play_Sfx_Rabbid_Mutator"));
		NoExceptions();
	}

	[Fact]
	public void OnThePlatformTheRabbidEatsTheBombWhenThePlayerNodsAndTheWorldIsSaved()
	{
		SaveData.SetGiftPicked(Levels.BatCave);
		SaveData.UnlockTool(InventoryTools.ToolShrinker);
		Cave.Load(true);
		NPC_Controller rabbid = Cave.Rabbid;
		GVRHalfHand hand = GVRHalfHand.Instance;
		Assert.False(Cave.Shrinker.gameObject.activeSelf);
		Assert.True(Cave.NearBomb.gameObject.activeSelf);
		LookAway();
		// Waits until the rabbid is within 0.3 of the bomb.
		Assert.True(Engine.RunUntil(() => Vector3.Distance(rabbid.transform.position, Cave.NearBomb.transform.position) < 0.3f, 6f));

		// the giant player carries the rabbid onto the platform and lets it go
		Cave.ChooseSize(Tools.WorldShrinker(new Vector3(-0.4f, 1f, 1f)), "Giant");
		Assert.True(rabbid.m_blackboard.GetValue<bool>("GiantPlayer"));
		hand.GrabObject(rabbid.gameObject);
		Engine.RunFrames(10);
		hand.DropObject(rabbid.gameObject);
		// Placed on the platform after the drop, so the hand does not move it back.
		rabbid.transform.position = Cave.Platform.transform.position;
		LookAway();
		// OnTheFloor comes first in the && so it runs on every check.
		Assert.True(Engine.RunUntil(() => OnTheFloor(rabbid.m_rigidBody) && Cave.BombPOI.gameObject.activeSelf, 5f));
		Assert.False(rabbid.m_blackboard.GetValue<bool>("GiantPlayer"));
		Assert.True(hand.m_disableInput);
		Assert.True(Cave.ToPlayer.gameObject.activeSelf);
		Assert.False(Cave.NearBomb.mb_enabled);
		Assert.True(Posted("Play_Bomb_Beep_RabbidBridge", Cave.Bomb.parent.gameObject));

		// it fetches the bomb, turns to the player and asks
		Assert.True(Engine.RunUntil(() => Cave.Said().Contains(tutorialID.Tuto_Cave_GEN_110), 10f));
		Assert.Same(Cave.Bomb.gameObject, rabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		Assert.Equal(0, Cave.Bomb.gameObject.layer);
		Assert.Equal(Cave.BombPOI.transform.position, Cave.ToPlayer.transform.position);

		// a nod: it eats the bomb, the world is saved, back to the lab
		Transform head = Camera.main.transform;
		int eat = Animator.StringToHash("EatBomb");
		// Nods for at most 2 s and stops as soon as EatBomb plays. The pitch is a ±15° sine with a
		// 0.4 s period; at t = 0.1 it is 15 * sin(π / 2) = 15°.
		for (float t = 0f; t < 2f && rabbid.m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != eat; t += Time.deltaTime)
		{
			head.localRotation = Quaternion.Euler(15f * Mathf.Sin(t * 2f * Mathf.PI / 0.4f), 0f, 0f);
			Engine.Step();
		}
		// Level head so the nodding stops.
		head.localRotation = Quaternion.identity;
		// the bomb shrinks along its curve as the rabbid eats it: half-way half a second on
		Assert.True(Engine.RunUntil(() => Cave.Bomb.localScale.x < 1f, 2f));
		Engine.RunSeconds(0.5f);
		// Half a second into the shrink, the scale is near half-way along its curve.
		Assert.InRange(Cave.Bomb.localScale.x, 0.5f, 0.7f);
		Assert.True(Engine.RunUntil(() => !Cave.Bomb.gameObject.activeSelf, 2f));
		Assert.Equal(tutorialID.Tuto_Cave_GEN_53, Cave.Said().Last());
		Assert.True(Engine.RunUntil(() => SaveData.IsWorldSaved(), 2f));
		Assert.True(SaveData.IsLevelUnlocked(Levels.Lab));
		Assert.True(GPE_Gift.s_giftJustEnabled);
		Assert.True(Cave.BombPOI.m_laughPOI.gameObject.activeSelf);
		// Time for the return to the lab to finish loading the scene.
		Engine.RunSeconds(12f);
		Assert.False(CaveManager.m_backFromCave);
		Assert.Equal("Labo", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		NoExceptions();
	}
}
