using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using NavMask = NPC_Controller.ComponentActivityMask;

public class LabTests
{
	ITestOutputHelper m_out;

	public LabTests(ITestOutputHelper _out)
	{
		m_out = _out;
		// xUnit builds a new instance for each test, so every test starts from a reset game with
		// the lab registered.
		TestGame.Reset();
		Lab.Register();
	}

	void NoExceptions()
	{
		// The exceptions are written out before the assert, so a failing test shows them.
		foreach (Exception e in Engine.exceptions)
			m_out.WriteLine(e.ToString());
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// The condition must become true within the given simulated seconds, 5 by default.
	/// </summary>
	static void Until(Func<bool> _done, float _seconds = 5f) => Assert.True(Engine.RunUntil(_done, _seconds));
	static int Count(uint _id) => AkSoundEngine.PostedEvents.Count(_e => _e.EventId == _id);
	static bool Posted(string _event) => AkSoundEngine.PostedEvents.Any(_e => _e.EventName == _event);
	/// <summary>
	/// A tutorial counts as played when an event with id 5000 plus its enum value was posted.
	/// </summary>
	static bool Played(tutorialID _tuto) => Count(5000u + (uint)_tuto) > 0;
	static string Active => SceneManager.GetActiveScene().name;
	static laboSequence Step => SaveData.GetLaboSequence();
	static string CodeText => string.Concat(Lab.Sequencer.m_codeTextMesh.Select(_t => _t.text));
	static IEnumerable<(string name, IDictionary<string, object> data)> Tracked(string _name) => UnityEngine.Analytics.Analytics.sentEvents.Where(_e => _e.name == _name);

	// The step in the saved file.
	static laboSequence Saved()
	{
		// The save is reread from disk first, so Step reflects what was written rather than only
		// the in-memory state.
		SaveData.ForceReloadSave();
		return Step;
	}

	[Fact]
	public void LabStoryGoesThroughItsStepsAsTheSaveSaysAndThePlayerActs()
	{
		// first visit: the intro video, the general asks; a nod sends the player to the Surgery
		Lab.Go("Labo");
		// On the first visit the rabbid is hidden until the code is picked.
		Assert.False(Lab.Rabbid.gameObject.activeSelf);
		Until(() => YesNoRecognizer.Instance.mb_tutoWaitAnswer, 10f);
		Assert.Equal(1, Count(6000u));
		MiscScene.Nod();
		Until(() => Active == "Surgery");
		Assert.True(Saved() == laboSequence.goToSurgery && SaveData.IsLevelUnlocked(Levels.Surgery));

		// the Surgery's code: the gun's POI on, the rabbid comes; the player takes the gun and shoots the column's button
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		SaveData.SetCodePicked(Levels.Surgery);
		Lab.Go("Labo");
		Assert.True(Lab.Sequencer.m_suckerPOI.mb_enabled);
		Until(() => Lab.Rabbid.gameObject.activeSelf, 10f);
		Assert.Equal("???", CodeText);
		Decrypt(laboSequence.goToStadium, "1??");
		Assert.True(SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun) && Lab.Rabbid.m_category == NPC_Category.Category1);
		Assert.Same(Lab.Sequencer.m_plungerTargetHitMaterial, Lab.CodeButton.m_renderer.sharedMaterials[1]);
		Assert.True(Played(tutorialID.Tuto_Lab02_SYN_82) && SaveData.IsCodeDecrypted(Levels.Surgery));

		// left (to the main menu) and back: opening the inventory unlocks the Stadium, its map loads it
		GVRHalfHand hand = GVRHalfHand.Instance;
		Assert.True(hand.m_InventoryTutoUI.activeSelf);
		Until(() => Played(tutorialID.Tuto_Lab02_SYN_107), 3f);
		Lab.Go("MainMenu");
		Assert.Equal(laboSequence.goToStadium, Saved());
		Lab.Go("Labo");
		Tools.SwipeDown();
		Assert.True(SaveData.IsLevelUnlocked(Levels.Stadium));
		Until(() => Played(tutorialID.Tuto_Lab02_SYN_88), 3f);
		foreach (string button in new[] { "Swap", "InventoryRing/Slot_ToolShrinker" })
			Click(hand.getArmchair().transform.Find(button).gameObject);
		Until(() => Active == "Stadium");

		// the Stadium's code decrypted; the PEZ arrives, the Mall is unlocked
		SaveData.SetCodePicked(Levels.Stadium);
		Lab.Go("Labo");
		Until(() => Played(tutorialID.Tuto_Lab03_GEN_154), 10f);
		Decrypt(laboSequence.goToMall, "12?");
		Until(() => Lab.Sequencer.m_fakePEZ.activeSelf && Posted("Play_UI_Chair_Pez_Arrival"), 1f);
		Until(() => SaveData.IsLevelUnlocked(Levels.Mall), 15f);
		Assert.True(SaveData.IsPEZUnlocked() && Played(tutorialID.Tuto_Lab03_SYN_98) && Played(tutorialID.Tuto_Lab03_GEN_99));
		Lab.Go("Mall");
		Assert.Equal(laboSequence.goToMall, Saved());

		// the Mall's code: the power off meanwhile; then the countdown, the levels locked; the player puts the power on
		SaveData.SetCodePicked(Levels.Mall);
		Lab.Go("Labo");
		Until(() => Lab.PowerSwitch.gameObject.activeInHierarchy, 3f);
		// With the power off the inventory is disabled and the chair shows the offline material.
		Assert.False(hand.m_inventoryEnable);
		Assert.Same(Lab.Sequencer.m_offlineChairMaterial, hand.getChairRenderer().sharedMaterials[1]);
		Decrypt(laboSequence.goToCave, "123");
		Until(() => Played(tutorialID.Tuto_Lab04_GEN_100) && Lab.Rabbid.gameObject.activeSelf, 10f);
		Assert.True(LaboSequencer.s_levelsLocked && Lab.Sequencer.m_elevator.activeSelf && !SaveData.IsLevelUnlocked(Levels.Mall));
		// The second text mesh shows the countdown, which has just started.
		Assert.StartsWith("04:5", Lab.Sequencer.m_codeTextMesh[1].text);
		Click(Lab.PowerSwitch.gameObject);
		Assert.True(SaveData.IsPowerRestored() && hand.m_inventoryEnable && Posted("Play_UI_Chair_Power_On"));
		Until(() => Played(tutorialID.Tuto_Lab04_SYN_221), 10f);

		// the key, taken, put in the duck column's box, opens the way to the cave
		Until(() => Lab.CaveSwitch.gameObject.activeInHierarchy, 1f);
		Assert.True(Tools.PointAt(Lab.Key));
		GvrController.Press(GvrController.Button.Click);
		Engine.RunFrames(10);
		Assert.Same(Lab.Key, hand.m_grabbedObject);
		Until(() => Played(tutorialID.Tuto_Lab04_GEN_108), 3f);
		GvrController.SetOrientation(Quaternion.Euler(0f, 58f, 0f));
		Until(() => Lab.CaveSwitch.m_on, 2f);
		GvrController.Release(GvrController.Button.Click);
		Until(() => Step == laboSequence.saveTheWorld, 2f);
		Assert.True(Posted("Play_Sfx_Door_Elevator_Open"));

		// the cave saves the world; back by the elevator: the levels open again, the end
		Lab.Go("Cave");
		Assert.Equal(laboSequence.saveTheWorld, Saved());
		SaveData.SetWorldSaved();
		// Coming back from the cave, the lab places the player's body at the elevator, as the next
		// assert checks.
		CaveManager.m_backFromCave = true;
		Lab.Go("Labo");
		Assert.Equal(new Vector3(3f, 0f, -2f), Camera.main.transform.parent.position);
		Assert.True(!LaboSequencer.s_levelsLocked && SaveData.IsLevelUnlocked(Levels.Mall));
		Assert.True(!Lab.Key.activeSelf && !Lab.Sequencer.m_caveDoor.activeSelf && Lab.Sequencer.m_switchToOffice.activeSelf);
		Until(() => Step == laboSequence.finished, 15f);
		Assert.True(Played(tutorialID.Tuto_Lab05_SYN_116) && Played(tutorialID.Tuto_Lab05_SYN_229));
		Lab.Go("Office");
		Assert.Equal(laboSequence.finished, Saved());
		NoExceptions();
	}

	[Fact]
	public void BackWithoutTheCodeTheGeneralAsksAgainAndHintsOnceOnANo()
	{
		SaveData.SetLaboSequence(laboSequence.goToSurgery);
		// The current step is marked as already played, so this visit takes the return path
		// instead of the first-visit intro.
		SaveData.SetCurLaboSequencePlayed();
		Lab.Go("Labo");
		Until(() => YesNoRecognizer.Instance.mb_tutoWaitAnswer);
		Assert.Equal(1, Count(6001u));
		// a shake: a hint, once; no answer for 8 s: asked again
		MiscScene.Shake();
		// The second shake comes within 2 s of the first and must not replay the hint: its count
		// stays at 1.
		Engine.RunSeconds(2f);
		MiscScene.Shake();
		Assert.Equal(1, Count(5000u + (uint)tutorialID.Tuto_Lab01_GEN_15));
		Until(() => Played(tutorialID.Tuto_Lab01_GEN_14), 8f);
		MiscScene.Nod();
		Until(() => Active == "Surgery");
		Assert.False(YesNoRecognizer.Instance.mb_tutoWaitAnswer);
		NoExceptions();
	}

	[Fact]
	public void OfficeIntroWaitsForAYesToTheGeneralThenLeadsToTheLab()
	{
		Lab.Go("Office");
		officeSequencer office = Lab.Office;
		Assert.False(office.m_switch.enabled);
		Until(() => SaveData.GetOfficeSequence() == officeSequence.waitforyes, 6f);
		Assert.Equal(1, Count(6000u));
		Until(() => Played(tutorialID.Tuto_Office_GEN_2_3_4_5), 1f);

		// props in the machine: a light one from high up only makes a noise; a heavy one low makes the accident and
		// the gift (once); another one within 10 s does nothing
		AccidentManager accident = Lab.Accident;
		// The && keeps the order: the light prop is dropped and checked first, then the heavy one.
		// The Prop(2f) in the next assert is a third prop, within 10 s of the accident, so it
		// stays active.
		Assert.True(!Prop(1f).activeSelf && Posted(accident.m_smallAccident) && !Prop(2f).activeSelf && Posted(accident.m_swirlSound));
		Assert.True(accident.m_accidentAnim.isPlaying && accident.m_giftAnim.isPlaying && Prop(2f).activeSelf);
		Until(() => Posted(accident.m_giftSound), 3.5f);
		Assert.Equal(2, AkSoundEngine.PostedEvents.Count(_e => _e.EventName == accident.m_giftReboundSound));
		Assert.True(accident.m_giftIdleAnim.enabled && accident.m_giftRigidBody.useGravity);

		// a nod counts when looking at the general
		Until(() => YesNoRecognizer.Instance.mb_tutoWaitAnswer, 12f);
		// This nod is made without looking at the general, so the yes/no question must still be
		// waiting.
		MiscScene.Nod();
		Assert.True(YesNoRecognizer.Instance.mb_tutoWaitAnswer);
		Assert.True(Tools.PointAt(office.m_lookingGeneralItem.gameObject));
		MiscScene.Nod();
		Until(() => Played(tutorialID.Tuto_Office_GEN_123), 1f);
		Until(() => Active == "Labo");
		Assert.True(SaveData.GetOfficeSequence() == officeSequence.finished && SaveData.IsLevelUnlocked(Levels.Lab));

		// back in the office: its button takes the player to the lab
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		Lab.Go("Office");
		Assert.True(Lab.Office.m_switch.enabled);
		Click(Lab.Office.m_switch.gameObject);
		Until(() => Active == "Labo", 3f);
		Assert.Equal(1, Count(6000u));
		NoExceptions();
	}

	static GameObject Prop(float _mass)
	{
		// Props over 1.5 kg start 0.3 m high, lighter ones 0.9 m. The mass is set after creation,
		// and 3 frames let the prop reach the machine.
		GameObject prop = Tools.Prop("Prop", new Vector3(-2f, _mass > 1.5f ? 0.3f : 0.9f, 2f));
		prop.GetComponent<Rigidbody>().mass = _mass;
		Engine.RunFrames(3);
		return prop;
	}

	[Fact]
	public void TheCodeRabbidFetchesTheSuckerGunAndShowsHowItShoots()
	{
		// These are set inside the loader callback and stay null until LoadLevel runs it.
		POI_Grab_Tool fetch = null;
		POI_Demo_SuckerGun demo = null;
		NPC_Controller rabbid = null;
		List<GameplayEvent> hits = new List<GameplayEvent>();
		Rabbids.LoadLevel(() =>
		{
			Lab.ToolAimState();
			BTAction_GrabObject take = new BTAction_GrabObject();
			take.m_targetObject.name = "TargetObject";
			rabbid = Rabbids.Spawn(new Vector3(-2.5f, 0f, 2f), new BTAction_FindPOI(), new BTAction_ActivatePOI(), take);
			rabbid.m_category = NPC_Category.RabbidCode;
			LaboManager lab = Lab.Manager = Lab.LabManager(Tools.SuckerGun(new Vector3(-1.5f, 0.5f, 3f)), rabbid);
			fetch = Scenes.Child("FetchPOI", Lab.Gun.gameObject).AddComponent<POI_Grab_Tool>();
			fetch.m_tool = Lab.Gun.transform;
			fetch.m_category = NPC_Category.RabbidCode;
			GameObject target = Tools.Prop("Target", new Vector3(-1.5f, 1f, 7f), 0);
			target.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 0.3f);
			target.AddComponent<GameplayEventSystem>().RegisterListener<HitEvent>(hits.Add);
			demo = new GameObject("DemoPOI").AddComponent<POI_Demo_SuckerGun>();
			demo.transform.position = new Vector3(-1.5f, 0f, 4f);
			demo.m_category = NPC_Category.RabbidCode;
			demo.m_suckerGun = Lab.Gun;
			demo.m_target = target.transform;
			Scenes.Set(demo, "m_animsHash", new[] { Animator.StringToHash("ToolAim"), Animator.StringToHash("WatchTool") });
			Scenes.Set(demo, "m_shootCount", 1);
			Scenes.Set(demo, "m_randomRange", 0f);
			lab.m_demoPOIs = new[] { demo };
		});
		// the code rabbid fetches the gun
		Until(() => rabbid.m_blackboard.GetValue<GameObject>("CarriedObject") == Lab.Gun.gameObject, 10f);
		Assert.False(fetch.mb_enabled);
		// it shoots two plungers at the target, shows the gun to the player
		Until(() => demo.IsActive() && hits.Count == 2, 10f);
		Until(() => rabbid.m_blackboard.GetValue<Transform>("LookAtTarget") == Camera.main.transform, 3f);
		Until(() => !demo.IsActive(), 4f);

		// the player takes the gun: no more demos, a normal rabbid
		GVRHalfHand.Instance.GrabObject(Lab.Gun.gameObject);
		// One frame lets the grab reach the demo POI and the rabbid.
		Engine.Step();
		Assert.True(!demo.mb_enabled && Lab.Gun.m_userIsPlayer && rabbid.m_category == NPC_Category.Category1);
		Assert.Same(Lab.Manager.m_normalConfig, rabbid.m_config);
		NoExceptions();
	}

	[Fact]
	public void AGiftFoundIsSavedAndOpensInTheLabIntoAToyThatStaysOnItsSlot()
	{
		// the world saved; the lab's gift was opened in an earlier game
		SaveData.SetWorldSaved();
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		SaveData.SetGiftPicked(Levels.Lab);
		SaveData.SetGiftUnpacked(Levels.Lab);
		GPE_Gift gift = null;
		GPE_BlackBox code = null;
		NPC_Controller rabbid = null;
		// The scene is only built when Lab.Go("Stadium") loads it. Until then the fields below
		// stay null.
		Engine.RegisterScene("Stadium", () =>
		{
			Lab.Level();
			gift = Lab.Gift(Levels.Stadium, new Vector3(0.2f, 1.2f, 1.3f));
			code = Lab.Code(new Vector3(-2f, 0.5f, 3f));
			rabbid = Rabbids.Spawn(new Vector3(-2f, 0f, 2.5f));
		});
		Lab.Go("Stadium");
		Until(() => Played(gift.m_teaserGiftTutoID), 2f);
		List<GameplayEvent> gifts = new List<GameplayEvent>();
		// The listener is registered after the scene has loaded, so only the pick below can send
		// the single GiftEvent.
		EventManager.Instance.RegisterListener<GiftEvent>(gifts.Add);
		// taken: saved for its level, it flies in front of the player and goes
		Click(gift.gameObject);
		Assert.True(SaveData.IsGiftPicked(Levels.Stadium) && !SaveData.IsGiftPicked(Levels.Mall));
		Assert.True(Count(gift.m_fxWwiseID) == 1 && Engine.RunUntil(() => Played(gift.m_pickedGiftTutoID), 1f));
		Assert.Same(gift.gameObject, gifts.Single().m_sender);
		Vector3 body = Camera.main.transform.parent.position;
		float distance = Vector3.Distance(gift.transform.position, body);
		Engine.RunSeconds(1f);
		Assert.Equal(1f, Quaternion.Dot(gift.transform.rotation, gift.transform.rotation), 3);
		// In 1 s the gift must come at least 0.3 m closer to the player's body.
		Assert.True(Vector3.Distance(gift.transform.position, body) < distance - 0.3f);
		Until(() => !gift.gameObject.activeSelf, 1f);

		// the code: taken by a rabbid it stops turning; by the player, it flies in front of him, lights up and goes
		Assert.True(code.m_animation.isPlaying);
		rabbid.GrabStart(code.gameObject, code.transform);
		Assert.False(code.m_animation.isPlaying);
		GVRHalfHand.Instance.GrabObject(code.gameObject);
		Engine.RunSeconds(2.5f);
		Assert.True(code.m_animation.IsPlaying("CodeFX") && Count(code.m_fxWwiseID) == 1 && code.m_renderer.sharedMaterial == code.m_fxMaterial);
		Until(() => code.m_animationEnded && !code.gameObject.activeSelf, 1f);

		// in the lab the Stadium's toy is acquired; its gift pack, hit by a plunger, opens into the toy
		Lab.Go("Labo");
		// Index 1 is the Stadium's toy. Index 0 is the lab's, whose gift is already unpacked in
		// the save, so it is out from the start.
		Toy_POI toy = Lab.Manager.m_toys[1].m_toyPOI;
		Assert.True(Lab.Manager.m_toys[0].m_toyPOI.gameObject.activeSelf && !toy.gameObject.activeSelf);
		// Single: the acquisition must be tracked exactly once.
		Assert.Equal(toy.name, Tracked("Toy.acquisition").Single().data["toyName"]);
		GPE_GiftPack pack = UnityEngine.Object.FindObjectsOfType<GPE_GiftPack>().Single();
		Shoot(pack.gameObject);
		Assert.True(SaveData.IsGiftUnpacked(Levels.Stadium));
		Until(() => toy.gameObject.activeSelf && !pack.gameObject.activeSelf, 3f);
		Assert.True(Count(pack.m_fxWwiseID) == 1 && toy.transform.localScale == Vector3.one);

		// knocked off its slot, the toy comes back to it
		Vector3 slot = toy.transform.position;
		toy.transform.position += new Vector3(2f, 0f, 0f);
		// Pushed 2 m off its slot, the toy falls below the floor. Its rotator turns off while it
		// is away and back on once it is on its slot again.
		Until(() => toy.transform.position.y < 0f, 1f);
		Until(() => !toy.m_rotator.enabled, 3f);
		Until(() => toy.m_rotator.enabled, 1f);
		Assert.True(toy.transform.position == slot && toy.transform.localScale == Vector3.one);

		// the next game: nothing is acquired again
		Lab.Go("MainMenu");
		// Clearing the statics and reloading the save stands in for a new game launch. The
		// analytics list is not cleared, so a second acquisition would show as two events.
		Lab.ResetStatics();
		SaveData.ForceReloadSave();
		Lab.Go("Labo");
		Assert.True(Lab.Manager.m_toys[1].m_toyPOI.gameObject.activeSelf);
		Assert.Single(Tracked("Toy.acquisition"));
		NoExceptions();
	}

	[Fact]
	public void ARabbidComesToPlayWithTheToyThePlayerHolds()
	{
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		SaveData.SetGiftPicked(Levels.Lab);
		SaveData.SetGiftUnpacked(Levels.Lab);
		POI_Toy_Puppet puppet = null;
		NPC_Controller rabbid = null;
		Rabbids.LoadLevel(() =>
		{
			Rabbids.AddState("PuppetLaugh", 1f);
			rabbid = Rabbids.Spawn(new Vector3(2f, 0f, 3f), new BTAction_FindPOI(), new BTAction_ActivatePOI());
			puppet = Lab.Toy<POI_Toy_Puppet>(new Vector3(0.2f, 1.2f, 1.3f), rabbid);
			puppet.mb_enabled = false;
			puppet.m_animation = puppet.gameObject.AddComponent<Animation>();
			puppet.m_animation.clip = puppet.m_animIdle = new AnimationClip { name = "PuppetIdle", length = 1f };
			puppet.m_animShake = new AnimationClip { name = "PuppetShake", length = 0.5f };
			puppet.m_shakeSfx = "Play_Puppet_Shake";
			puppet.m_anim = "PuppetLaugh";
			puppet.m_stoppingDelay = 1f;
			// The toy unlocks with the lab's level, whose gift the save marks as picked and
			// unpacked, so it is out at load.
			Lab.LabManager(Tools.SuckerGun(new Vector3(-2f, 1f, 1f)), rabbid).m_toys = new[] { new Toy { m_unlockingLevel = Levels.Lab, m_toyPOI = puppet } };
			new GameObject("ConnectionLoop").AddComponent<ConnectionLoop>().m_rabbidTarget = rabbid;
		});
		// the toy is out (its gift opened); the connection loop connects the rabbid
		Assert.True(puppet.gameObject.activeSelf && puppet.m_slot.sharedMaterials[1] == puppet.m_activeMaterial);
		Until(() => rabbid.m_blackboard.GetValue<bool>("Connected"));
		// The flag is cleared after the connection loop has set it.
		rabbid.m_blackboard.SetValue("Connected", false);

		// taken: a place opens 1 m in front of the player; the rabbid comes
		Assert.True(Tools.PointAt(puppet.gameObject));
		GvrController.Press(GvrController.Button.Click);
		Engine.RunFrames(5);
		Assert.False(puppet.m_rotator.enabled || puppet.m_rigidBody.useGravity);
		// The player stands at the origin, so 1 m in front is (0, 0, 1).
		Assert.Equal(new Vector3(0f, 0f, 1f), puppet.m_waitPOI.transform.position);
		Until(() => puppet.m_waitPOI.IsActive());
		// each shake: the rabbid laughs and stands still
		int shakes = 0;
		for (int i = 0; i < 60 && shakes < 2; i++)
		{
			// The pitch flips between -30° and +30° every 5 frames (i % 10 < 5), so each 10 frames
			// give one back-and-forth. The loop stops after 60 frames or 2 shakes.
			GvrController.SetOrientation(Quaternion.Euler(i % 10 < 5 ? -30f : 30f, 0f, 0f));
			Engine.Step();
			// A shake counts when more shake sounds have been posted than counted so far. Each
			// sound therefore raises the count by one, and the checks below run once per shake.
			if (AkSoundEngine.PostedEvents.Count(_e => _e.EventName == puppet.m_shakeSfx) > shakes)
			{
				shakes++;
				Assert.True(rabbid.m_animator.GetCurrentAnimatorStateInfo(0).IsName("PuppetLaugh") && puppet.m_animation.isPlaying);
				Assert.Equal((NavMask)0, rabbid.GetComponentActivityMask(true) & NavMask.NavMeshAgent);
			}
		}
		Assert.Equal(2, shakes);
		// This is the 1 s stopping delay plus a margin. After it the NavMeshAgent bit must be back
		// in the activity mask.
		Engine.RunSeconds(1.2f);
		Assert.Equal(NavMask.NavMeshAgent, rabbid.GetComponentActivityMask(true) & NavMask.NavMeshAgent);

		// let go: tracked, the place closes 3 s later (the toy respawns after that)
		puppet.m_respawner.m_repawnDelay = 5f;
		GvrController.Release(GvrController.Button.Click);
		Engine.Step();
		Assert.True(puppet.m_rigidBody.useGravity && puppet.m_waitPOI.mb_enabled);
		Assert.Equal(puppet.name, Tracked("Toy.use").Single().data["toyName"]);
		Until(() => !puppet.m_waitPOI.mb_enabled, 3.5f);
		NoExceptions();
	}

	// The player takes (the hand's GrabEvent to LaboManager) and uses each toy.
	[Fact]
	public void EachToyMakesARabbidReactInItsOwnWay()
	{
		(POI_Toy_Frisbee frisbee, POI_Toy_Hand hand, POI_Toy_Radio radio, POI_Toy_Stick stick) = (null, null, null, null);
		NPC_Controller rabbid = null;
		Rabbids.LoadLevel(() =>
		{
			Lab.ToyStates();
			rabbid = Rabbids.Spawn(new Vector3(2f, 0f, 3f), new BTAction_FindPOI(), new BTAction_ActivatePOI());
			(frisbee, hand, radio, stick) = Lab.OtherToys(rabbid);
			UnityEngine.Object.FindObjectOfType<NPC_PerfManager>().m_frustrumMask |= NavMask.Rigidbody; // seen rabbids can be hit
			Lab.LabManager(Tools.SuckerGun(new Vector3(-2f, 1f, 1f)), rabbid).m_toys = new Toy_POI[] { frisbee, hand, radio, stick }.Select(_t => new Toy { m_toyPOI = _t }).ToArray();
		});
		void Use(Toy_POI _toy, bool _take)
		{
			// The hand's GrabEvent is sent straight to the listeners, with no pointing or click,
			// then one frame handles it.
			EventManager.Instance.SendEvent(new GrabEvent(GVRHalfHand.Instance.gameObject, _toy.gameObject, _take));
			Engine.Step();
		}

		// radio: music, the rabbid in sight dances, changing dance; let go, the music stops, the dance ends
		Use(radio, true);
		Assert.True(Posted("Play_Radio") && radio.mb_enabled);
		Until(() => radio.IsActive());
		Until(() => rabbid.m_animator.GetInteger(Rabbids.AnimConfig.PARAM_DanceIndex) > 0);
		Use(radio, false);
		Assert.True(Posted("Stop_Radio"));
		Until(() => !radio.IsActive(), 2f); // MRK_Dance_Stop

		// stick: raised, the rabbid sings; lowered, it stops (Wwise 7300)
		Use(stick, true);
		Until(() => stick.m_waitPOI.IsActive());
		stick.transform.position = new Vector3(0.2f, 1.5f, 0.5f);
		Engine.RunFrames(3);
		Assert.True(rabbid.m_animator.GetCurrentAnimatorStateInfo(0).IsName("Bwaah"));
		stick.transform.position = new Vector3(0.2f, 0.8f, 0.5f);
		Engine.RunFrames(2);
		stick.transform.position = Vector3.zero;
		Engine.RunFrames(2);
		Assert.Equal(1, Count(7300u));
		Use(stick, false);
		Until(() => !stick.m_waitPOI.mb_enabled, 3.5f);

		// hand: the rabbid's body grows, it is held 0.925 m ahead; a fast hit slaps it
		Use(hand, true);
		CapsuleCollider body = hand.m_rabbidCollider;
		Assert.True(body.radius == 0.5f && body.height == 1.85f && !hand.m_idleCollider.enabled);
		// 0.925 m is half the grown body's 1.85 m height.
		Assert.Equal(new Vector3(0f, 0f, 0.925f), hand.m_waitPOI.transform.position);
		Until(() => rabbid.transform.position == hand.m_waitPOI.transform.position); // warped there
		// 3 m/s forward is set as the hand's last speed, so the touch below counts as a fast hit.
		Scenes.Set(GVRHalfHand.Instance, "m_lastSpeed", new Vector3(0f, 0f, 3f));
		// 0.3 m to the rabbid's right and 1 m up, so the slap should play mirrored.
		hand.transform.position = rabbid.transform.position + new Vector3(0.3f, 1f, 0f);
		Until(() => rabbid.m_animator.GetCurrentAnimatorStateInfo(0).IsName("SlapMirror"), 1f); // on the player's right
		Use(hand, false);
		// On release the body's radius no longer matches the grown 0.5 m.
		Assert.True(body.radius != 0.5f && !hand.m_grabbedCollider.enabled);
		// taken again within 3 s, its place stays open while it is held
		Engine.RunSeconds(1f);
		// Taken again 1 s after release, inside the 3 s window. After 3 s more in the hand, the
		// place must still be open.
		Use(hand, true);
		Engine.RunSeconds(3f);
		Assert.True(hand.m_waitPOI.mb_enabled);
		Use(hand, false);
		Until(() => !hand.m_waitPOI.mb_enabled, 3.5f);

		// frisbee: the near rabbid waits where it is; thrown, the frisbee flies on, the rabbid runs after it
		Use(frisbee, true);
		Assert.True(frisbee.m_waitPOI.mb_enabled && !frisbee.m_waitPOI.mb_moveToPOI);
		Until(() => frisbee.m_waitPOI.IsActive());
		frisbee.mb_enabled = true; // the frisbee in flight is a place to go
		frisbee.m_rigidBody.velocity = new Vector3(0f, 1f, 4f);
		Use(frisbee, false);
		Until(() => frisbee.m_npcController == rabbid && frisbee.transform.position.z > 2f);
		Until(() => Vector3.Distance(rabbid.m_navMeshAgent.destination, frisbee.transform.position) < 1f);
		Until(() => Posted("Play_Frisbee_Impact"));
		// The frisbee leaves at 4 m/s forward and 1 m/s up, and lands between 6 and 8 m ahead.
		Assert.InRange(frisbee.transform.position.z, 6f, 8f);
		NoExceptions();
	}

	[Fact]
	public void AnUnlockedPortalShotLoadsItsSceneALockedOneCannotBeShot()
	{
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		GpeSceneLoader[] portals = new GpeSceneLoader[2];
		Rabbids.LoadLevel(() =>
		{
			// Only the Surgery is marked complete: portal 0 (SurgeryComplete) is unlocked and
			// portal 1 (StadiumComplete) is locked.
			UnityEngine.Object.FindObjectOfType<PlayerManager>().m_SurgeryComplete = true;
			Lab.Gun = Tools.SuckerGun(new Vector3(-0.4f, 1f, 1f));
			for (int i = 0; i < 2; i++)
			{
				GameObject go = Tools.Prop("Portal" + i, new Vector3(-0.5f + 1.3f * i, 1.3f, 2.5f), 0);
				go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
				go.AddComponent<GameplayEventSystem>();
				portals[i] = go.AddComponent<GpeSceneLoader>();
				// Both portals load the same scene. They differ only by their unlock condition.
				Scenes.Set(portals[i], "m_sceneToLoadStr", "Surgery");
				portals[i].m_UnlockCondition = i == 0 ? GpeSceneLoader.UnlockCondition.SurgeryComplete : GpeSceneLoader.UnlockCondition.StadiumComplete;
			}
		});
		// One second lets the unlocked portal turn before its rotation is compared.
		Engine.RunSeconds(1f);
		// the Stadium's one is locked: no collider, greyed, still; the Surgery's turns and, shot, loads its scene
		Assert.True(!portals[1].GetComponent<BoxCollider>().enabled && portals[1].GetComponent<MeshRenderer>().sharedMaterial.color == portals[1].m_LockedColor);
		Assert.True(portals[1].transform.rotation == Quaternion.identity && portals[0].transform.rotation != Quaternion.identity);
		Shoot(portals[0].gameObject);
		Until(() => Active == "Surgery", 2f);
		NoExceptions();
	}

	[Fact]
	public void ASwitchIsClickedOnAndGoesOffAMoverPatrolsFacingThePlayer()
	{
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		GPE_Switch lamp = null, far = null;
		Rabbids.LoadLevel(() =>
		{
			GameObject root = new GameObject("Props");
			lamp = Lab.Switch("Lamp", root, new Vector3(0.6f, 1.2f, 1.2f), true);
			lamp.m_resetTime = 2f;
			far = Lab.Switch("Far", root, new Vector3(-1f, 1.4f, 2.8f), true);
			far.m_maxDistance = 2.5f;
		});
		List<string> toggles = new List<string>();
		lamp.OnToggleOn += () => toggles.Add("on");
		lamp.OnToggleOff += () => toggles.Add("off");
		// lit when pointed at; clicked on; off by itself 2 s later
		Assert.True(Tools.PointAt(lamp.gameObject));
		Assert.Same(lamp.m_highlightShader, lamp.m_renderer.material.shader);
		PlayerInput.Click();
		Assert.True(lamp.m_on && Posted(lamp.m_switchSound) && lamp.GetComponent<Animation>().IsPlaying("On"));
		Until(() => !lamp.m_on, 2.5f);
		Assert.Equal(new[] { "on", "off" }, toggles);
		// out of its reach: not lit, not clicked, same look
		Shader shader = far.m_renderer.material.shader;
		Click(far.gameObject);
		Assert.True(Tools.PointAt(lamp.gameObject));
		Assert.True(!far.m_on && far.m_renderer.material.shader == shader);

		// the mover goes and comes back; the watcher turns half way to the player
		PatrollingObject mover = new GameObject("Mover").AddComponent<PatrollingObject>();
		mover.m_linearVelocity = new Vector3(1f, 0f, 0f);
		mover.m_duration = 1f;
		PatrollingObject watcher = new GameObject("Watcher").AddComponent<PatrollingObject>();
		watcher.transform.position = new Vector3(2f, 1.6f, 2f);
		watcher.m_facePlayer = true;
		watcher.m_facingWeightAngles = new Vector3(0f, 0.5f, 0f);
		Engine.RunSeconds(1f);
		// At 1 m/s for 1 s the mover reaches x = 1, then it comes back to 0 during the next
		// second.
		Assert.Equal(1f, mover.transform.position.x, 1);
		Engine.RunSeconds(1f);
		Assert.Equal(0f, mover.transform.position.x, 1);
		// With the player at the origin, the watcher at (2, 1.6, 2) would face it at a yaw of
		// atan2(-2, -2) = -135°. A weight of 0.5 on y turns it half way, to -67.5°.
		Assert.Equal(-67.5f, Mathf.Atan2(watcher.transform.forward.x, watcher.transform.forward.z) * Mathf.Rad2Deg, 0);
		NoExceptions();
	}

	[Fact]
	public void TheShootingGalleryLightsATargetCountsItsHitAndEndsAfterAMinute()
	{
		SaveData.UnlockTool(InventoryTools.ToolRemote);
		TargetHighlight gallery = null;
		Rabbids.LoadLevel(() =>
		{
			Lab.Gun = Tools.SuckerGun(new Vector3(-0.4f, 1f, 1f));
			gallery = new GameObject("Gallery").AddComponent<TargetHighlight>();
			gallery.m_matToApply = Lab.Mat("Lit");
			gallery.m_oldMat = Lab.Mat("Unlit");
			gallery.m_textMesh = Scenes.Child("Score", gallery.gameObject).AddComponent<TextMesh>();
			gallery.m_timeMesh = Scenes.Child("Time", gallery.gameObject).AddComponent<TextMesh>();
			gallery.m_targetList = new List<PlungerTarget>();
			for (int i = 0; i < 3; i++)
			{
				GameObject target = Tools.Prop("Target" + i, new Vector3(-0.8f + 0.8f * i, 1.3f, 2f), 0);
				target.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
				Scenes.Child("Face", target).AddComponent<MeshRenderer>().sharedMaterial = gallery.m_oldMat;
				gallery.m_targetList.Add(target.AddComponent<PlungerTarget>());
			}
		});
		// SingleOrDefault gives null when no target is lit and throws if more than one is, so it
		// also checks that at most one target is lit.
		Func<PlungerTarget> lit = () => gallery.m_targetList.SingleOrDefault(_t => _t.GetComponentInChildren<MeshRenderer>().sharedMaterial == gallery.m_matToApply);
		PlungerTarget first = lit();
		Assert.NotNull(first);
		Assert.Equal("Time Left : 60", gallery.m_timeMesh.text);
		// hit: it flips, scores, the minute starts, another target lights up
		Shoot(first.gameObject);
		Assert.True(first.mb_hit);
		// A hit target is flipped to 270° about x. It must be back at 0° once it stands up.
		Assert.Equal(270f, first.transform.localEulerAngles.x, 0);
		Assert.Equal("Score : 1", gallery.m_textMesh.text);
		Assert.NotSame(first, lit());
		// Shoot runs 1 s after the hit, so the minute has started and the display already reads
		// below 60.
		Assert.StartsWith("Time Left : 5", gallery.m_timeMesh.text);
		// it stands up within 10 s; game over after the minute
		Until(() => !first.mb_hit, 10f);
		Engine.RunSeconds(0.5f);
		Assert.Equal(0f, first.transform.localEulerAngles.x, 0);
		// The minute is counted from the first hit, so this waits up to the full 60 s.
		Until(() => gallery.m_timeMesh.text == "Game Over !", 60f);
		Assert.True(lit() == null && gallery.m_textMesh.text == "Score : 1");
		NoExceptions();
	}

	static void Click(GameObject _target)
	{
		Assert.True(Tools.PointAt(_target));
		PlayerInput.Click();
	}

	// Once the column has risen, its button is shot: the code is decrypted, the story goes on.
	static void Decrypt(laboSequence _next, string _code)
	{
		Animation column = Lab.Sequencer.m_codeRitualAnimComponent;
		// The column has risen once its animation has a clip and has stopped playing.
		Until(() => column.clip != null && !column.isPlaying, 12f);
		Shoot(Lab.CodeButton.gameObject);
		Until(() => Step == _next, 15f);
		Assert.Equal(_code, CodeText);
	}

	// The desk's sucker gun shoots the target.
	static void Shoot(GameObject _target)
	{
		// The gun is clicked only if it is not already held, so repeated shots reuse the gun in
		// the hand.
		if (GVRHalfHand.Instance.m_grabbedObject != Lab.Gun.gameObject)
			Click(Lab.Gun.gameObject);
		Click(_target);
		// One second lets the plunger fly and land before the caller checks the result.
		Engine.RunSeconds(1f);
	}
}
