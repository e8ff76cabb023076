using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class SurgeryTests
{
	readonly ITestOutputHelper m_out;

	public SurgeryTests(ITestOutputHelper _out)
	{
		m_out = _out;
		// xUnit builds a new instance for every test, so this gives each test a freshly reset
		// game.
		TestGame.Reset();
	}

	static bool Posted(string _event)
	{
		return AkSoundEngine.PostedEvents.Any(_e => _e.EventName == _event);
	}

	static bool Posted(uint _id)
	{
		return AkSoundEngine.PostedEvents.Any(_e => _e.EventId == _id);
	}

	static bool Said(tutorialID _id)
	{
		return Posted(SurgeryScene.TutoSound(_id));
	}

	/// <summary>
	/// The exceptions are written to the test output first, because a failing Assert.Empty does not
	/// show their stack traces.
	/// </summary>
	void NoExceptions()
	{
		foreach (Exception e in Engine.exceptions)
			m_out.WriteLine(e.ToString());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void IntroWakesTheRabbidThePlayerLooksAtWhichTurnsTheMonitorOn()
	{
		SurgeryScene s = SurgeryScene.Load();
		Material screen = s.m_ecg.GetComponent<Renderer>().material;
		Engine.RunSeconds(1f);
		// asleep on their wait points, registered by the surgery; the monitor is black
		Assert.True(s.m_introWait.IsActive() && s.m_leftWait.IsActive());
		Assert.Equal(2, s.m_surgery.GetRabbidsCount());
		Assert.True(s.m_introRabbid.m_blackboard.GetValue<bool>("Surgery"));
		Assert.True(s.m_introRabbid.m_animator.GetBool(Rabbids.AnimConfig.PARAM_SurgeryPlayerHere));
		Assert.Same(s.m_black, screen.GetTexture("_MainTex"));

		// the general speaks, then the intro rabbid wakes and comes to the table
		Assert.True(Engine.RunUntil(() => s.m_lookAtMe.IsActive(), 15f));
		Assert.True(Said(tutorialID.Tuto_Surgery_GEN_17));
		Assert.False(s.m_introWait.IsActive());
		Assert.Equal(1, s.m_surgery.GetRabbidsCount());
		Assert.Equal(Surgery.MiniGameState.IntroSequence, s.m_surgery.m_miniGameState);

		// looked at for 2 s: it turns the monitor on
		Assert.True(Tools.PointAt(s.m_introRabbid.m_rabbidHead.gameObject));
		Assert.True(Engine.RunUntil(() => s.m_turnOnECG.IsActive(), 4f));
		Assert.True(Said(tutorialID.Tuto_Surgery_GEN_19));
		Assert.True(Engine.RunUntil(() => s.m_surgery.IsIntroSequenceCompleted(), 5f));
		Assert.Same(s.m_green, screen.GetTexture("_MainTex"));
		Assert.True(Posted("Play_Sfx_SurgeryMonitor_On"));
		Assert.Equal(s.m_surgery.m_goodAnswerToWin, s.m_score.PointAvailable);
		Vector2 offset = screen.GetTextureOffset("_MainTex");
		// A smaller x offset after half a second shows the trace is scrolling.
		Engine.RunSeconds(0.5f);
		Assert.True(screen.GetTextureOffset("_MainTex").x < offset.x);
		Assert.Equal(Surgery.MiniGameState.Playing, s.m_surgery.m_miniGameState);

		// and takes its place at the centre of the sheet
		Assert.True(Engine.RunUntil(() => s.m_center.IsActive(), 3f));
		Assert.Same(s.m_introRabbid, s.m_center.m_npcController);
		NoExceptions();
	}

	[Fact]
	public void PlayerAnswersYesOrNoToTheItemsUntilTheGameIsWon()
	{
		// With 3 to win, the game takes the scripted right and wrong answers plus at least one
		// more right answer, which gives the silver medal asserted below.
		SurgeryScene s = SurgeryScene.Load(_s => _s.m_surgery.m_goodAnswerToWin = 3);
		s.PlayIntro();
		Material screen = s.m_ecg.GetComponent<Renderer>().material;
		Dictionary<GameObject, List<int>> marks = new Dictionary<GameObject, List<int>>();
		foreach (NPC_Controller r in new[] { s.m_introRabbid, s.m_leftRabbid })
		{
			marks[r.gameObject] = new List<int>();
			r.RegisterListener<AnimEvent>(_e => marks[_e.m_sender].Add(((AnimEvent)_e).m_eventHash));
		}
		float centerShake = 0f, leftShake = 0f;
		int questions = 0;
		Assert.False(PlayerManager.Instance.m_SurgeryComplete);
		while (!s.m_surgery.m_win)
		{
			// a rabbid searches under the sheet (it shakes), shows an item (its sound) and asks
			NPC_Controller rabbid = null;
			Assert.True(Engine.RunUntil(() =>
			{
				// The sheet layers are sampled every frame and their maximum kept, because the
				// shake can end before the rabbid asks.
				centerShake = Mathf.Max(centerShake, s.m_sheet.GetLayerWeight(1));
				leftShake = Mathf.Max(leftShake, s.m_sheet.GetLayerWeight(3));
				return (rabbid = s.Asking()) != null;
			}, 15f), "no question " + questions);
			GameObject item = rabbid.m_blackboard.GetValue<GameObject>("CarriedObject");
			Assert.Same(rabbid.m_animRefs.m_handSnap, item.transform.parent);
			Assert.True(Posted(item.GetComponent<SFX_SurgeryProps>().m_wwiseOutsideID));
			bool good = s.IsGood(item);
			// Only the first two items have a fixed kind. Later ones are checked against whatever
			// IsGood reports.
			if (questions < 2)
				Assert.Equal(questions == 0, good);	// the first item is good, the next one bad
			// looked at, the player nods (yes) or shakes the head (no): the second answer is wrong
			Assert.True(SurgeryScene.LookAt(rabbid));
			// The second answer is always yes on a bad item, so it is the one wrong answer. Every
			// other answer is correct.
			bool yes = questions == 1 ? true : good;
			// These totals are taken before answering so the next wait can tell when this answer
			// has been counted.
			int goodAnswers = s.m_surgery.m_goodAnswers, badAnswers = s.m_surgery.m_badAnswers;
			// Cleared so the check after answering sees only the marks from this answer.
			marks[rabbid.gameObject].Clear();
			uint inside = item.GetComponent<SFX_SurgeryProps>().m_wwiseInsideID;
			// Taken before answering because other items may share this inside sound, so only the
			// increase shows whether this answer posted it.
			int insideSounds = AkSoundEngine.PostedEvents.Count(_e => _e.EventId == inside);
			SurgeryScene.Answer(yes);
			Assert.True(Engine.RunUntil(() => s.m_surgery.m_goodAnswers + s.m_surgery.m_badAnswers > goodAnswers + badAnswers, 3f));
			// the rabbid puts the item in (yes) or swallows it (no)
			Assert.Contains(yes ? Rabbids.AnimConfig.MRK_Surgery_PutObjInside : Rabbids.AnimConfig.MRK_Surgery_SwallowObj, marks[rabbid.gameObject]);
			Assert.Equal(yes == good ? goodAnswers + 1 : goodAnswers, s.m_surgery.m_goodAnswers);
			Assert.False(item.activeSelf);
			Assert.Equal(yes ? insideSounds + 1 : insideSounds, AkSoundEngine.PostedEvents.Count(_e => _e.EventId == inside));
			if (yes != good)
			{
				// wrong: the monitor flashes its error screens
				Assert.True(Posted("Play_UI_Surgery_WrongInput"));
				Assert.Same(s.m_ecg.m_errorTextureSequence[0], screen.GetTexture("_MainTex"));
			}
			if (questions == 0)
			{
				// the first good answer wakes the rabbid on the left
				Assert.True(Engine.RunUntil(() => s.m_left.IsActive(), 5f));
				Assert.Same(s.m_leftRabbid, s.m_left.m_npcController);
			}
			questions++;
		}
		Assert.True(centerShake > 0.5f && leftShake > 0.5f, centerShake + " " + leftShake);

		// won at 3 good answers (one error): silver medal, the monitor stops, the surgery is complete
		Assert.Equal(3, s.m_score.PointCompleted);
		Assert.Equal(UI_ScorePoints.eScoreMedals.ScoreMedalsSilver, s.m_score.GetMedal());
		Assert.True(s.m_score.m_UI_Medal.m_medals[1].activeSelf);
		Assert.True(Posted("Play_Jingle_Surgery_Win"));
		Assert.True(PlayerManager.Instance.m_SurgeryComplete);
		// Taken after the win. The offset staying equal later shows the monitor has stopped
		// scrolling.
		Vector2 offset = screen.GetTextureOffset("_MainTex");
		// both dance, then leave by the exit
		Assert.True(Engine.RunUntil(() => !s.m_introRabbid.gameObject.activeSelf && !s.m_leftRabbid.gameObject.activeSelf, 20f));
		Assert.Contains(Rabbids.AnimConfig.MRK_IsDancing, marks[s.m_introRabbid.gameObject]);
		Assert.Contains(Rabbids.AnimConfig.MRK_IsDancing, marks[s.m_leftRabbid.gameObject]);
		Assert.Equal(offset, screen.GetTextureOffset("_MainTex"));
		NoExceptions();
	}

	[Fact]
	public void TheCodeRabbidShowsThePliersAndGivesThemThePlayerTakesTheCodeAndGoesBackToTheHub()
	{
		// the rabbid woken on the left plays beside the sheet (no sheet layer of its own)
		SurgeryScene s = SurgeryScene.Load(_s =>
		{
			// A single good answer wins. The left rabbid has no sheet layer, so it plays beside
			// the sheet.
			_s.m_surgery.m_goodAnswerToWin = 1;
			_s.m_left.m_surgicalSheetLayer = Surgery.eSurgicalSheetLayers.None;
		});
		s.PlayIntro();
		Assert.NotNull(s.AnswerNext());
		Assert.True(Engine.RunUntil(() => s.m_surgery.m_win, 3f));
		// both dance and leave, the one woken last too: at its place after the win, it dances once
		Assert.True(Engine.RunUntil(() => s.m_left.IsActive(), 5f));
		int dances = 0;
		// Registered only once the left rabbid is at its place, so exactly one dance is expected
		// after that.
		s.m_leftRabbid.RegisterListener<AnimEvent>(_e => dances += ((AnimEvent)_e).m_eventHash == Rabbids.AnimConfig.MRK_IsDancing ? 1 : 0);
		Assert.True(Engine.RunUntil(() => !s.m_introRabbid.gameObject.activeSelf && !s.m_leftRabbid.gameObject.activeSelf, 15f));
		Assert.Equal(1, dances);

		// once the game is won, the code rabbid comes, takes the pliers and shows how they take the code
		Assert.True(Engine.RunUntil(() => s.m_codePOI.IsActive(), 20f));
		Assert.True(Said(tutorialID.Tuto_Surgery_GEN_27));
		Assert.Same(s.m_plier, s.m_codeRabbid.m_blackboard.GetValue<GameObject>("CarriedObject"));
		Transform tip = s.m_plier.transform.Find("Tip");
		// The code is first carried at the pliers' tip, then let go with no parent. Both steps
		// must happen in order.
		Assert.True(Engine.RunUntil(() => s.m_code.transform.parent == tip, 4f));
		Assert.True(Engine.RunUntil(() => s.m_code.transform.parent == null, 4f));

		// looked at, it holds them out to the player, who gets them: the remote is unlocked, the rabbid leaves
		Assert.True(SurgeryScene.LookAt(s.m_codeRabbid));
		Assert.True(Engine.RunUntil(() => SaveData.IsToolUnlocked(InventoryTools.ToolRemote), 8f));
		Assert.Same(s.m_plier, GVRHalfHand.Instance.m_grabbedObject);
		Assert.Equal(NPC_Category.Category3, s.m_codeRabbid.m_category);
		Assert.False(s.m_codePOI.mb_enabled);
		Assert.True(Engine.RunUntil(() => Said(tutorialID.Tuto_Surgery_SYN_80), 3f));
		Assert.True(Engine.RunUntil(() => !s.m_codeRabbid.gameObject.activeSelf, 10f));

		// the player takes the code where the demo left it: saved, and back to the hub
		Assert.True(Tools.PointAt(s.m_code));
		GvrController.Press(GvrController.Button.Click);
		// One step lets the click be handled before the grab is checked.
		Engine.Step();
		Assert.Same(s.m_code, GVRHalfHand.Instance.m_grabbedObject);
		Assert.True(SaveData.IsCodePicked(Levels.Surgery));
		Assert.True(Engine.RunUntil(() => loadingManager.Instance.GetCurrentScene() == "Labo", 15f));
		Assert.True(Said(tutorialID.Tuto_Surgery_GEN_30));
		NoExceptions();
	}

	[Fact]
	public void WithoutTheIntroTheRabbidTakesItsPlaceAtOnce()
	{
		SurgeryScene s = SurgeryScene.Load(_s => _s.m_surgery.m_PlayIntroPOI = false);
		Assert.True(Engine.RunUntil(() => s.m_center.IsActive(), 10f));
		Assert.Same(s.m_introRabbid, s.m_center.m_npcController);
		Assert.True(s.m_surgery.IsIntroSequenceCompleted());
		Assert.False(s.m_lookAtMe.mb_enabled || s.m_turnOnECG.mb_enabled);
		NoExceptions();
	}

	[Fact]
	public void TheCodeDemoLetsGoOfACodeSetWithoutRigidbody()
	{
		// With no rigidbody set, the demo must still take the code and let it go without throwing.
		SurgeryScene s = SurgeryScene.Load(_s => _s.m_codePOI.m_targetRigidbody = null);
		s.m_codeRabbid.gameObject.SetActive(true);
		Transform tip = s.m_plier.transform.Find("Tip");
		Assert.True(Engine.RunUntil(() => s.m_code.transform.parent == tip, 20f));
		Assert.True(Engine.RunUntil(() => s.m_code.transform.parent == null, 4f));
		NoExceptions();
	}

	[Fact]
	public void TheClockRingsAfterTwoToFourIdleLoopsThenIdlesAgain()
	{
		SurgeryScene s = SurgeryScene.Load();
		Animation clock = s.m_clock.GetComponent<Animation>();
		string idle = s.m_clock.m_animIdle.name, ring = s.m_clock.m_animRing.name;
		List<float> rings = new List<float>();
		bool wasRinging = false;
		while (Time.time < 15f)
		{
			bool ringing = clock.IsPlaying(ring);
			// Only the start of each ring is recorded, not every frame it plays.
			if (ringing && !wasRinging)
				rings.Add(Time.time);
			wasRinging = ringing;
			// always one of its two animations, never both
			Assert.True(ringing != clock.IsPlaying(idle), Time.time + " ringing " + ringing);
			Engine.Step();
		}
		// 2 to 4 idle loops of 1 s after the start, and again after each 1.5 s ring
		Assert.True(rings.Count >= 3);
		// 2 to 4 idle loops of 1 s, with 0.1 s added for the frame step.
		Assert.InRange(rings[0], 2f, 4.1f);
		for (int i = 1; i < rings.Count; i++)
			Assert.InRange(rings[i] - rings[i - 1], 3.5f, 5.6f);
		NoExceptions();
	}
}
