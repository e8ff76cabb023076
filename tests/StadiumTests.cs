using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StadiumTests
{
	public StadiumTests()
	{
		TestGame.Reset();
	}

	static bool Posted(uint _id)
	{
		return AkSoundEngine.PostedEvents.Exists(_e => _e.EventId == _id);
	}

	static bool Posted(string _name)
	{
		return AkSoundEngine.PostedEvents.Exists(_e => _e.EventName == _name);
	}

	// the player turns the held moo box upside down (it moos), then back up (it breathes)
	static void Moo()
	{
		// A 180 degree roll turns the box upside down. Five frames in each pose give the box time
		// to react.
		GvrController.SetOrientation(Quaternion.Euler(0f, 0f, 180f));
		Engine.RunFrames(5);
		GvrController.SetOrientation(Quaternion.identity);
		Engine.RunFrames(5);
	}

	// a quick shake of the held bell: right, back left (it rings), right again (it rings)
	static void Shake()
	{
		// The yaw goes up to 30 and back to 0, then up to 30 again and jumps to 0. The two swings
		// back make the two rings.
		foreach (float yaw in new[] { 10f, 20f, 30f, 20f, 10f, 0f, 10f, 20f, 30f, 0f })
		{
			GvrController.SetOrientation(Quaternion.Euler(0f, yaw, 0f));
			Engine.Step();
		}
		Engine.RunSeconds(0.5f);
	}

	// the player twists the held toucan's head for _seconds
	static void Twist(float _seconds)
	{
		// The loop steps by Time.deltaTime, so the number of frames depends on the frame time. The
		// gyro vector turns at 18 rad/s, about 2.9 turns a second.
		for (float t = 0f; t < _seconds; t += Time.deltaTime)
		{
			GvrController.SetGyro(new Vector3(Mathf.Cos(t * 18f), Mathf.Sin(t * 18f), 0f));
			Engine.Step();
		}
		// The gyro is zeroed so that later frames see no twist.
		GvrController.SetGyro(Vector3.zero);
		Engine.RunSeconds(0.5f);
	}

	// the organ alone: keys moo box, bell, toucan, and Cat (a moo box; the whack's note)
	static OrganicOrgan Organ(params uint[] _sheet)
	{
		return StadiumLevel.Organ(new GameObject("POI_IntroPlayer").AddComponent<POI_IntroStadiumPlayer>(),
			new[] { InstrumentItem.InstrumentId.BoiteAMeuhMeuh, InstrumentItem.InstrumentId.Dwarf, InstrumentItem.InstrumentId.Toucan, InstrumentItem.InstrumentId.Cat }, _sheet);
	}

	static int Cards()
	{
		// One glitch event is posted per card shown, so this counts the notes asked so far.
		return AkSoundEngine.PostedEvents.FindAll(_e => _e.EventId == StadiumLevel.c_glitch).Count;
	}

	static bool Said(tutorialID _tuto)
	{
		return Posted(StadiumLevel.Line(_tuto));
	}

	/// <summary>
	/// These are the event ids posted on _source, in posting order.
	/// </summary>
	static List<uint> Sounds(GameObject _source)
	{
		return AkSoundEngine.PostedEvents.FindAll(_e => _e.GameObject == _source).ConvertAll(_e => _e.EventId);
	}

	[Fact]
	public void TheOrganGameMovesTheRabbidsAndItsEndFreesTheChameleonThenTheCodeGoesBackToTheHub()
	{
		Stadium stadium = null;
		// stadium is set inside the load callback and is only read after Load returns.
		StadiumLevel.Load(() => stadium = StadiumLevel.Level());
		NPC_Controller intro = stadium.m_introRabbid, fan = StadiumLevel.Fan, code = stadium.m_codeRabbid;
		POI_Podium podium = stadium.m_podiums[0];
		ItemMusic box = stadium.m_organ.m_InstrumentOnTheKeyboard[0];
		UI_ScorePoints score = UI_ScorePoints.Instance;

		// the intro rabbid shows the screen: the anthem of the music sheet; at its end it shows the player, the organ
		// brings out its instruments and asks for the first note
		Assert.True(Engine.RunUntil(() => Posted(StadiumLevel.c_anthem), 2f));
		Assert.True(stadium.m_frFullFlag.activeSelf);
		Assert.True(Engine.RunUntil(() => stadium.m_organ.enabled, 3f));
		Assert.False(stadium.m_frFullFlag.activeSelf);
		Assert.True(stadium.m_frSmallFlag.activeSelf);
		Assert.True(Engine.RunUntil(() => Cards() == 1, 5f));
		Assert.True(box.gameObject.activeSelf);
		Assert.True(Said(tutorialID.Tuto_Stadium_GEN_214));

		// good note: the podium rabbid leaves its waiting place for the podium and eats its hot dog, which comes back
		// to be brought: the intro rabbid goes for it
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Moo();
		Assert.Equal(1, score.PointCompleted);
		Assert.True(Engine.RunUntil(() => podium.active && podium.m_npcController == fan, 3f));
		Assert.True(Engine.RunUntil(() => intro.m_blackboard.GetValue<Transform>("TargetObject") == StadiumLevel.Food.transform, 6f));
		Assert.Null(fan.m_blackboard.GetValue<GameObject>("CarriedObject"));

		// next note, the last one is asked: the podium rabbid goes to its dance place on the podium
		Assert.True(Engine.RunUntil(() => Cards() == 2, 3f));
		Moo();
		Assert.True(Engine.RunUntil(() => stadium.m_dancePOIs[0].active && stadium.m_dancePOIs[0].m_npcController == fan, 3f));
		Assert.Equal(podium.transform.position, stadium.m_dancePOIs[0].transform.position);

		// last note: victory on the screen, the ola, the gold medal and its congratulation; the intro rabbid dances,
		// then the organ plays the hymn, at whose end the rabbids go back to the podium and the code rabbid comes
		// with the chameleon
		Assert.True(Engine.RunUntil(() => Cards() == 3, 3f));
		Moo();
		Assert.True(Posted(StadiumLevel.c_victory));
		Assert.True(score.m_UI_Medal.m_medals[2].activeSelf);
		Assert.True(Engine.RunUntil(() => Posted(StadiumLevel.c_organHymn), 5f));
		Assert.True(Said(tutorialID.Tuto_Common_SYN_157));
		Assert.True(stadium.m_dance.active && stadium.m_dance.m_npcController == intro);
		Engine.Step();
		Assert.True(code.gameObject.activeSelf);
		Assert.Same(stadium.m_chameleon.gameObject, code.m_blackboard.GetValue<GameObject>("CarriedObject"));
		// the crowd: cheers, calm at the anthem, silent at the player, cheers at the good notes ... the ola, happy
		List<uint> crowd = Sounds(stadium.m_crowdManager.gameObject);
		// Only the first five and the last two crowd sounds are checked; the number of sounds in
		// between is not fixed.
		Assert.Equal(new uint[] { 302, 305, 301, 303, 302 }, crowd.GetRange(0, 5));
		Assert.Equal(new uint[] { 304, 307 }, crowd.GetRange(crowd.Count - 2, 2));
		Assert.True(Engine.RunUntil(() => podium.active && podium.m_npcController == fan, 3f));
		Assert.True(Engine.RunUntil(() => Said(tutorialID.Tuto_Stadium_GEN_90), 8f));

		// the player takes the chameleon from its hand: the code rabbid leaves, the voice tells to catch the black box
		GVRHalfHand.Instance.GrabObject(stadium.m_chameleon.gameObject);
		Assert.True(SaveData.IsToolUnlocked(InventoryTools.ToolChameleon));
		Assert.True(Engine.RunUntil(() => !code.gameObject.activeSelf, 3f));
		Assert.True(Engine.RunUntil(() => Said(tutorialID.Tuto_Stadium_SYN_91), 3f));
		Assert.True(Engine.RunUntil(() => Said(tutorialID.Tuto_Stadium_GEN_209), 10f));

		// its tongue catches the code: saved, then back to the hub
		Assert.True(Tools.PointAt(stadium.m_code));
		PlayerInput.Click();
		Assert.True(Engine.RunUntil(() => SaveData.IsCodePicked(Levels.Stadium), 2f));
		Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Labo", 6f));
		Assert.True(Said(tutorialID.Tuto_Stadium_GEN_44));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheOrganAsksTheSheetsNotesScoresThePlayedInstrumentsAndPutsBackADroppedOne()
	{
		OrganicOrgan organ = null;
		// With sheet set 2, the organ asks m_musiqueKeyboardVar2 (bell, toucan, moo) instead of
		// the sheet given to Organ(1), as the order of the cards below shows.
		SaveData.MusiqueSheetSet(2);
		StadiumLevel.Load(() =>
		{
			organ = Organ(1);
			organ.m_musiqueKeyboardVar2 = new uint[] { 2, 3, 1 };	// the third anthem: bell, toucan, moo
		});
		ItemMusic box = organ.m_InstrumentOnTheKeyboard[0], bell = organ.m_InstrumentOnTheKeyboard[1], toucan = organ.m_InstrumentOnTheKeyboard[2];
		Vector3 boxPlace = box.transform.position;
		List<string> calls = new List<string>();
		organ.OnGoodSoundPlayed += () => calls.Add("good");
		organ.OnWrongSoundPlayed += () => calls.Add("wrong");
		organ.OnLastNote += () => calls.Add("last");
		organ.OnHymnEnd += () => calls.Add("end");
		UI_ScorePoints score = UI_ScorePoints.Instance;

		// enabled (by the intro rabbid), the organ brings out its instruments one by one, each sounding its note
		organ.enabled = true;
		Assert.True(Engine.RunUntil(() => organ.allInstrumentsAreSpawned, 4f));
		GameObject bellCard = organ.m_MapOfInstruments[InstrumentItem.InstrumentId.Dwarf];
		Assert.True(Posted("Play_Note_Cat") && box.gameObject.activeSelf);
		organ.StartOrganPlay();
		Engine.Step();
		// One point is available per note of the three-note sheet.
		Assert.Equal(3, score.PointAvailable);
		Assert.True(bellCard.activeSelf);
		Assert.Equal(organ.m_CardTransform.position, bellCard.transform.position);

		// a wrong instrument: an error; the player drops it away from the organ
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Moo();
		GVRHalfHand.Instance.DropObject(box.gameObject);
		// the bell asked: a success, the card gives way to the good-note sign, then the toucan's card
		GVRHalfHand.Instance.GrabObject(bell.gameObject);
		// The bell is held 0.6 s before the shake starts.
		Engine.RunSeconds(0.6f);
		Shake();
		Assert.False(bellCard.activeSelf);
		Assert.Equal(1, score.PointCompleted);
		Assert.True(Engine.RunUntil(() => organ.m_MapOfInstruments[InstrumentItem.InstrumentId.Toucan].activeSelf, 2f));
		GVRHalfHand.Instance.GrabObject(toucan.gameObject);
		Twist(1f);
		// the moo box asked, it is back on the organ
		Assert.True(Engine.RunUntil(() => organ.m_MapOfInstruments[InstrumentItem.InstrumentId.BoiteAMeuhMeuh].activeSelf, 2f));
		Engine.Step();
		// The dropped box is back at its starting place once it is asked.
		Assert.Equal(boxPlace, box.transform.position);
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Moo();

		// the sheet played, the player throws the moo box, which lands upside down: it moos, the organ asks nothing more
		GVRHalfHand.Instance.DropObject(box.gameObject);
		box.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		Engine.RunSeconds(1.5f);

		// "last" fires when the last note is asked, before that note is played, so it comes before
		// the third "good".
		Assert.Equal(new[] { "wrong", "good", "good", "last", "good", "end" }, calls);
		Assert.Equal(3, score.PointCompleted);
		// Three points out of three with one wrong note give the silver medal.
		Assert.Equal(UI_ScorePoints.eScoreMedals.ScoreMedalsSilver, score.GetMedal());
		Assert.True(score.m_UI_Medal.m_medals[1].activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InstrumentsSendTheirNoteOncePerGestureAndTheMoleHidesWhenTheHammerIsDropped()
	{
		OrganicOrgan organ = null;
		ItemMoveHit whack = null;
		ItemMusic parrot = null;
		StadiumLevel.Load(() =>
		{
			organ = Organ(4, 4);
			// the hammer's head comes down there when the player tilts the controller 40 degrees down
			whack = StadiumLevel.Whack(new Vector3(0.5f, 1f, 0.6f), new Vector3(0.2f, 0.76f, 0.46f));
			// a toucan whose head an Animator moves (no legacy Animation)
			parrot = StadiumLevel.Instrument(InstrumentItem.InstrumentId.Toucan, new Vector3(-0.5f, 1f, 0.3f));
			// The legacy Animation is removed and the fields are repointed, so this toucan only
			// has an Animator.
			Object.DestroyImmediate(parrot.GetComponent<Animation>());
			Scenes.Set(parrot, "m_animation", null);
			Scenes.Set(parrot, "m_animator", parrot.gameObject.AddComponent<Animator>());
		});
		ItemMusic box = organ.m_InstrumentOnTheKeyboard[0], bell = organ.m_InstrumentOnTheKeyboard[1], toucan = organ.m_InstrumentOnTheKeyboard[2];
		List<InstrumentItem.InstrumentId> notes = new List<InstrumentItem.InstrumentId>();
		EventManager.Instance.RegisterListener(typeof(OrganicSoundEvent), _e => notes.Add(((OrganicSoundEvent)_e).m_instrumentId));
		organ.enabled = true;
		Assert.True(Engine.RunUntil(() => organ.allInstrumentsAreSpawned, 4f));

		// before the first note is asked, a box thrown by the player lands upside down: it moos once
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Engine.Step();
		GVRHalfHand.Instance.DropObject(box.gameObject);
		box.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		Engine.RunFrames(5);
		// Five frames upside down still give a single note: one per gesture.
		Assert.Equal(new[] { InstrumentItem.InstrumentId.BoiteAMeuhMeuh }, notes);
		Assert.Empty(Engine.exceptions);
		organ.StartOrganPlay();

		// a shake rings the bell twice: its note, then its plain ring; a long twist of the toucan: its note, then yells
		AkSoundEngine.PostedEvents.Clear();
		GVRHalfHand.Instance.GrabObject(bell.gameObject);
		Engine.RunSeconds(0.6f);
		Shake();
		GVRHalfHand.Instance.GrabObject(toucan.gameObject);
		Twist(2f);
		List<string> heard = AkSoundEngine.PostedEvents.ConvertAll(_e => _e.EventName);
		// Assert.Single with a value checks that exactly one entry equals it, so each note is
		// posted once despite the repeated gesture.
		Assert.Single(heard, "Play_Note_Dwarf");
		Assert.Single(heard, "Play_Note_Toucan");
		Assert.True(heard.IndexOf("Play_Bell_Generic") > heard.IndexOf("Play_Note_Dwarf"));
		Assert.True(heard.IndexOf("Play_Toucan_Generic") > heard.IndexOf("Play_Note_Toucan"));
		Assert.Single(notes, InstrumentItem.InstrumentId.Toucan);
		Assert.Single(notes, InstrumentItem.InstrumentId.Dwarf);
		// the Animator's toucan taken and held still: it goes back to its held pose
		GVRHalfHand.Instance.GrabObject(parrot.gameObject);
		Engine.RunSeconds(1f);
		Assert.Empty(Engine.exceptions);

		// the hammer taken, the mole comes out of its hole; hit, it squeaks the asked note; dropped, it hides again
		GVRHalfHand.Instance.GrabObject(whack.gameObject);
		Engine.RunSeconds(1f);
		Assert.True(whack.m_hittingTarget.activeSelf);
		// A 40 degree tilt down brings the hammer's head onto the mole.
		GvrController.SetOrientation(Quaternion.Euler(40f, 0f, 0f));
		Engine.RunFrames(3);
		Assert.True(Posted("Play_Whack_Yell"));
		Assert.Equal(1, UI_ScorePoints.Instance.PointCompleted);
		GvrController.SetOrientation(Quaternion.identity);
		// dropped and taken back at once, the mole stays out
		GVRHalfHand.Instance.DropObject(whack.gameObject);
		// 0.2 s away from the hand is too short for the mole to hide; the full second below is
		// long enough.
		Engine.RunSeconds(0.2f);
		GVRHalfHand.Instance.GrabObject(whack.gameObject);
		Engine.RunSeconds(1f);
		Assert.True(whack.m_hittingTarget.activeSelf);
		GVRHalfHand.Instance.DropObject(whack.gameObject);
		Engine.RunSeconds(1f);
		Assert.False(whack.m_hittingTarget.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnInstrumentAskedTwiceIsNoLongerCalledBackOncePlayed()
	{
		OrganicOrgan organ = null;
		StadiumLevel.Load(() => organ = Organ(1, 1));
		ItemMusic box = organ.m_InstrumentOnTheKeyboard[0];
		organ.enabled = true;
		Assert.True(Engine.RunUntil(() => organ.allInstrumentsAreSpawned, 4f));
		organ.StartOrganPlay();
		Engine.Step();

		// the moo box asked, the player throws it: it lands upside down and moos, the organ asks it again
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Engine.Step();
		GVRHalfHand.Instance.DropObject(box.gameObject);
		box.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		Engine.RunSeconds(1.5f);
		Assert.Equal(1, UI_ScorePoints.Instance.PointCompleted);
		// played in the hand, the sheet ends; the player puts the box down on the floor: it stays there
		box.transform.rotation = Quaternion.identity;
		GVRHalfHand.Instance.GrabObject(box.gameObject);
		Moo();
		Assert.Equal(2, UI_ScorePoints.Instance.PointCompleted);
		GVRHalfHand.Instance.DropObject(box.gameObject);
		// The box is left on the floor. After 26 seconds it must still be there, because a played
		// sheet no longer calls it back.
		box.transform.position = new Vector3(0.5f, 0.1f, 1.5f);
		Engine.RunSeconds(26f);
		Assert.Equal(new Vector3(0.5f, 0.1f, 1.5f), box.transform.position);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheCrowdChangesItsMoodWithItsSoundsAndComesBackFromATemporaryOne()
	{
		CrowdManager crowd = null;
		StadiumLevel.Load(() => crowd = StadiumLevel.Crowd());
		Material wave = crowd.m_crowdMaterial;
		int amplitude = Shader.PropertyToID("_Amplitude"), speed = Shader.PropertyToID("_Speed"), ola = Shader.PropertyToID("_Ola");
		Engine.RunFrames(3);
		// it starts cheering (its ambiences all round), the ola off; calmed down after the intro
		Assert.Equal(new uint[] { 302, 305 }, Sounds(crowd.gameObject));
		Assert.Equal(new uint[] { 3021 }, Sounds(crowd.m_back.gameObject));
		Assert.Equal(new uint[] { 3022 }, Sounds(crowd.m_front.gameObject));
		Assert.Equal(Vector4.one * 3f, wave.GetVector(amplitude));
		// 10.2 s gives the intro time to end and the crowd time to calm down.
		Engine.RunSeconds(10.2f);
		Assert.Equal(new uint[] { 302, 305, 301 }, Sounds(crowd.gameObject));
		Assert.Equal(Vector4.one * 1f, wave.GetVector(amplitude));
		Assert.Equal(Vector4.one * 11f, wave.GetVector(speed));
		// a good note: a while of cheers, then calm again
		crowd.SetTemporaryState(CrowdState.Jubilation, 1f);
		Engine.RunFrames(5);
		Assert.Equal(Vector4.one * 3f, wave.GetVector(amplitude));
		// The temporary state lasts 1 s; it is checked after 1.2 s.
		Engine.RunSeconds(1.2f);
		Assert.Equal(Vector4.one * 1f, wave.GetVector(amplitude));
		// a mistake, a good note while it mocks, then silence: it stays silent
		crowd.SetTemporaryState(CrowdState.MakeFun, 1f);
		crowd.SetTemporaryState(CrowdState.Jubilation, 1f);
		crowd.UpdateState(CrowdState.Dead);
		Engine.RunSeconds(1.2f);
		Assert.Equal(Vector4.zero, wave.GetVector(amplitude));

		// silence when the rabbid shows the player; a good note: a while of cheers, then silence again, without saying it
		crowd.UpdateState(CrowdState.Dead);
		crowd.SetTemporaryState(CrowdState.Jubilation, 1f);
		Engine.RunFrames(5);
		Assert.Equal(Vector4.one * 3f, wave.GetVector(amplitude));
		Engine.RunSeconds(1.2f);
		Assert.Equal(Vector4.zero, wave.GetVector(amplitude));
		// a mistake makes it mock, cut short by the ola at the end
		crowd.SetTemporaryState(CrowdState.MakeFun, 2f);
		crowd.UpdateState(CrowdState.OlaOn);
		Engine.RunSeconds(2.5f);
		Assert.Equal(new uint[] { 302, 305, 301, 302, 306, 303, 302, 306, 304 }, Sounds(crowd.gameObject));
		Assert.Equal(new uint[] { 3021, 3021, 3021 }, Sounds(crowd.m_back.gameObject));
		Assert.Equal(Vector4.zero, wave.GetVector(amplitude));
		Assert.Equal(1f, wave.GetFloat(ola));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheCodeTakenGoesBackToTheHubWhenItsLastWordsOutlastTheTimeout()
	{
		Stadium stadium = null;
		StadiumLevel.Load(() => stadium = StadiumLevel.Level());
		// the words on the way back: a line, a long pause, a second line
		TutorialAsset words = System.Array.Find(TutorialManager.Instance.tutorials, _tuto => _tuto.m_tutoID == tutorialID.Tuto_Stadium_GEN_44);
		// The 20 s pause between the two lines is longer than the timeout the test name refers to.
		// The 25 s wait below covers it.
		words.m_delay_1 = 20f;
		// The second line's id is the first's plus 1, so Posted can tell the two lines apart.
		words.m_wwiseGUID_1 = StadiumLevel.Line(tutorialID.Tuto_Stadium_GEN_44) + 1;
		GVRHalfHand.Instance.GrabObject(stadium.m_code);
		Assert.True(Engine.RunUntil(() => Posted(StadiumLevel.Line(tutorialID.Tuto_Stadium_GEN_44) + 1), 25f));
		Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Labo", 3f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARabbidDancesAtItsPlaceAndDancesAgainWhenItComesBack()
	{
		NPC_Controller rabbid = null;
		POI_Dance place = null;
		StadiumLevel.Load(() =>
		{
			RuntimeAnimatorController c = Rabbids.Controller;
			c.AddState("StadiumDance", 1f, true).AddBehaviour(Rabbids.Events(Rabbids.Enter("MRK_IsDancing")));
			c.AddAnyStateTransition("StadiumDance").AddCondition(AnimatorConditionMode.If, 0f, "StartDance");
			c.AddTransition("StadiumDance", "Idle").AddCondition(AnimatorConditionMode.If, 0f, "StopDance");
			rabbid = Rabbids.Spawn(new Vector3(3f, 0f, 4f), new BTAction_FindPOI(), new BTAction_ActivatePOI());
			rabbid.m_category = NPC_Category.Category1;
			GameObject go = new GameObject("POI_Dance");
			go.transform.position = new Vector3(3f, 0f, 5f);
			place = go.AddComponent<POI_Dance>();
			place.m_category = NPC_Category.Category1;
			// With a maximum dance index of 0, this place has a single dance.
			place.m_maxDanceIndex = 0;	// a place with one dance
		});
		int dances = 0;
		// One MRK_IsDancing event is counted each time the StadiumDance state is entered.
		rabbid.RegisterListener<AnimEvent>(_e => dances += ((AnimEvent)_e).m_eventHash == Rabbids.Mark("MRK_IsDancing") ? 1 : 0);

		// it goes to its place and dances
		Assert.True(Engine.RunUntil(() => dances == 1, 6f));
		Assert.True(place.active && place.m_npcController == rabbid);
		// the place is closed: it stops; opened again, it comes back and dances again
		place.mb_enabled = false;
		Assert.True(Engine.RunUntil(() => !place.active, 1f));
		place.mb_enabled = true;
		Assert.True(Engine.RunUntil(() => dances == 2, 6f));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ARabbidShowsTheChameleonCatchingABottleAndSpittingItOut()
	{
		itemChameleonGun chameleon = null;
		POI_Demo_Chameleon demo = null;
		NPC_Controller rabbid = null;
		StadiumLevel.Load(() =>
		{
			chameleon = Tools.ChameleonGun(new Vector3(2f, 0.5f, 2f));
			chameleon.m_userIsPlayer = false;
			demo = StadiumLevel.Demo(chameleon, new Vector3(2f, 0f, 4f), new Vector3(2f, 0.6f, 6f));
			rabbid = Rabbids.Spawn(new Vector3(2f, 0f, 3f), new BTAction_FindPOI(), new BTAction_ActivatePOI());
			rabbid.m_category = NPC_Category.RabbidCode;
		});
		// The rabbid holds the chameleon from the start, and with m_userIsPlayer false the gun is
		// its to use.
		rabbid.GrabStart(chameleon.gameObject, AIUtils.FindPivotInChildren(chameleon.transform));
		Transform bottle = demo.m_target;
		Vector3 place = bottle.position;

		// the rabbid takes its place, aims at the bottle: the chameleon's tongue catches it
		Assert.True(Engine.RunUntil(() => chameleon.HasMunition, 6f));
		Assert.True(demo.active);
		Assert.Same(bottle.gameObject, chameleon.CurrentMunition);
		// it shows it to the player, then spits it out; four seconds later the bottle is back for the next show
		Assert.True(Engine.RunUntil(() => rabbid.m_blackboard.GetValue<Transform>("LookAtTarget") == Camera.main.transform, 3f));
		Assert.True(Engine.RunUntil(() => !chameleon.HasMunition, 5f));
		Assert.False(demo.m_targetRigidbody.isKinematic);
		Assert.True(Engine.RunUntil(() => !demo.active, 2f));
		// The bottle must come back to exactly its starting position, ready for the next show.
		Assert.True(Engine.RunUntil(() => bottle.position == place, 5f));
		Assert.Empty(Engine.exceptions);
	}
}
