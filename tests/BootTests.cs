using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Boot: the start, legal and support, main menu, pause and quit, credits, save data, scene loading, analytics.
public class BootTests
{
	public BootTests()
	{
		TestGame.Reset();
	}

	/// <summary>
	/// Compared with the Scenes constants and with "transitionMap", the scene that reloads pass
	/// through.
	/// </summary>
	static string Active()
	{
		return SceneManager.GetActiveScene().name;
	}

	static void RunTo(string _scene)
	{
		// Waits at most 30 s of game time, and on failure the message names the scene it stopped
		// in. The two extra frames let the newly active scene run before the test looks up its
		// objects.
		Assert.True(Engine.RunUntil(() => Active() == _scene, 30f), "never reached " + _scene + ", in " + Active());
		Engine.RunFrames(2);
	}

	static void ClickOn(string _name)
	{
		GameObject target = GameObject.Find(_name);
		Assert.True(target != null, _name + " is not shown");
		// The click goes where the remote's ray points, so on failure the message names the
		// collider the ray hit instead.
		Assert.True(PlayerInput.PointAt(target), "cannot point at " + _name + ", pointing at " + RaycastManager.Instance.GetRemoteRaycastHit().collider);
		PlayerInput.Click();
	}

	static void StartAtMainMenu()
	{
		// With legal already accepted, the boot goes to the main menu instead of the legal scene.
		SaveData.setLegalAccepted();
		Scenes.StartGame();
		RunTo(Scenes.c_mainMenu);
	}

	// Into a map (where pausing is allowed): the main menu's Continue goes to the hub.
	static void StartInHub()
	{
		// With the lab unlocked the main menu shows Continue; with only the cave unlocked it shows
		// ContinueToCave.
		SaveData.SetLevelUnlocked(Levels.Lab);
		StartAtMainMenu();
		ClickOn("Continue");
		RunTo(Scenes.c_hub);
	}

	[Fact]
	public void FirstRunShowsTheSplashPagesThenTheLegalSceneInTheSystemLanguage()
	{
		Scenes.StartGame();
		Engine.RunFrames(1);
		Assert.True(GameObject.Find("PublisherLogo") != null);
		Assert.Null(GameObject.Find("GameTitle"));
		Engine.RunSeconds(3.5f);
		Assert.Null(GameObject.Find("PublisherLogo"));
		Assert.True(GameObject.Find("GameTitle") != null);
		Assert.Equal(Scenes.c_boot, Active());

		RunTo(Scenes.c_legal);
		// Nobody clicks, so the title page stays its full time and the legal scene starts only
		// after 8 s of game time.
		Assert.True(Time.time > 8f, "the title page waits its maximum time without a click");
		// With the system language as Reset leaves it, both the text language and the sound
		// engine's language are English.
		Assert.Equal(Localization.Language.English, Localization.Strings.CurrentLanguage);
		Assert.Equal("English(US)", AkSoundEngine.GetCurrentLanguage());
	}

	[Fact]
	public void AcceptedLegalGoesToTheFirstSceneAndAClickOnTheTitlePageStartsItsFadeOut()
	{
		SaveData.setLegalAccepted();
		Scenes.StartGame();
		Engine.RunFrames(1);
		Assert.True(Engine.RunUntil(() => GameObject.Find("ClickToSkip") != null, 5f));
		// No engine step runs between the click and the checks, so the title goes and the loading
		// camera's fade-out starts on the click itself.
		PlayerInput.Click();
		Assert.Null(GameObject.Find("GameTitle"));
		Assert.True(GameObject.Find("LoadingCamera").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
		RunTo(Scenes.c_mainMenu);
	}

	[Fact]
	public void LegalTermsAreAcceptedOnceAndSaved()
	{
		Scenes.StartGame();
		RunTo(Scenes.c_legal);
		Assert.Null(GameObject.Find("SeeFAQ"));
		ClickOn("AcceptLegal");
		RunTo(Scenes.c_mainMenu);
		// The save is reloaded before the check, so the flag has to survive the reload and not
		// only sit in memory.
		SaveData.ForceReloadSave();
		Assert.True(SaveData.getLegalAccepted(), "accepting is saved");
	}

	[Fact]
	public void SupportPagesOpenOnlyAfterYesAndNoClosesTheQuestion()
	{
		StartAtMainMenu();
		ClickOn("Legal");
		RunTo(Scenes.c_legal);
		// Opened from the main menu, the legal scene shows the support buttons but no AcceptLegal.
		Assert.Null(GameObject.Find("AcceptLegal"));
		ClickOn("SeeLegal");
		Assert.Null(GameObject.Find("SeeFAQ"));
		// Each support button first asks a yes/no question, and No hides it and brings the buttons
		// back.
		ClickOn("No");
		Assert.Null(GameObject.Find("Yes"));
		Assert.True(GameObject.Find("SeeFAQ") != null, "no: back to the support buttons");

		ClickOn("SeeFAQ");
		ClickOn("Yes");
		Assert.True(GameObject.Find("ExitVRNow") != null);
		// After Yes nothing opens by 4 s, so each page opens between 4 and 5.5 s after its Yes.
		Engine.RunSeconds(4f);
		Assert.Empty(Engine.openedURLs);
		Engine.RunSeconds(1.5f);
		ClickOn("SeeCustomerSupport");
		ClickOn("Yes");
		Engine.RunSeconds(5.5f);
		ClickOn("SeeLegal");
		ClickOn("Yes");
		Engine.RunSeconds(5.5f);
		// The test expects three pages, one per Yes, in the order clicked: FAQ, customer support,
		// legal.
		Assert.Equal(new[] { "https://support.example/virtualrabbidsthebigplan", "https://support.example/", "https://legal.example/privacypolicy/Error-" }, Engine.openedURLs);
		ClickOn("Continue");
		RunTo(Scenes.c_mainMenu);
	}

	[Fact]
	public void MainMenuWithoutASaveOffersANewGameThatResetsTheSave()
	{
		StartAtMainMenu();
		Assert.Null(GameObject.Find("Continue"));
		Assert.Null(GameObject.Find("ContinueToCave"));
		// With no save, NewGame stands where NoSaveNewGame is, and the full intro and the English
		// title show.
		Assert.Equal(GameObject.Find("NoSaveNewGame").transform.position, GameObject.Find("NewGame").transform.position);
		Assert.True(GameObject.Find("StartAnimation").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FullAnimation"));
		Assert.Equal("Title_English", GameObject.Find("Title").GetComponent<MeshRenderer>().sharedMaterial.name);

		// A code picked before New Game must be gone afterwards, while the legal acceptance is
		// kept.
		SaveData.SetCodePicked(Levels.Surgery);
		ClickOn("NewGame");
		RunTo(Scenes.c_newGame);
		Assert.False(SaveData.IsCodePicked(Levels.Surgery), "a new game starts from an empty save");
		Assert.True(SaveData.getLegalAccepted());
	}

	[Fact]
	public void MainMenuContinuesWhereTheSaveIsAndShowsTheCredits()
	{
		SaveData.SetLevelUnlocked(Levels.BatCave);
		StartAtMainMenu();
		Assert.Null(GameObject.Find("Continue"));
		Assert.True(GameObject.Find("ContinueToCave") != null, "only the cave unlocked: continue to the cave");

		ClickOn("Credits");
		Assert.Null(GameObject.Find("NewGame"));
		ClickOn("CloseCredits");
		Assert.True(GameObject.Find("NewGame") != null);

		ClickOn("ContinueToCave");
		RunTo(Scenes.c_cave);
		// Unlocking the lab while in the cave and coming back makes the main menu show Continue
		// instead of ContinueToCave.
		SaveData.SetLevelUnlocked(Levels.Lab);
		loadingManager.Instance.LoadScene(Scenes.c_mainMenu, true);
		RunTo(Scenes.c_mainMenu);
		Assert.True(GameObject.Find("Continue") != null);
		Assert.Null(GameObject.Find("ContinueToCave"));
		Assert.True(GameObject.Find("StartAnimation").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("LightAnimation"), "the full intro plays once");
	}

	[Fact]
	public void LocalizedMaterialFollowsTheLanguage()
	{
		// Besides a French system language, the test sets French itself two frames into the boot,
		// before the main menu loads, and the title material must follow it.
		Engine.systemLanguage = SystemLanguage.French;
		SaveData.setLegalAccepted();
		Scenes.StartGame();
		Engine.RunFrames(2);
		Localization.Strings.CurrentLanguage = Localization.Language.French;
		RunTo(Scenes.c_mainMenu);
		Assert.Equal("Title_French", GameObject.Find("Title").GetComponent<MeshRenderer>().sharedMaterial.name);
	}

	[Fact]
	public void BackPausesInAMapAndThePauseMenuResumesReloadsAndLeaves()
	{
		StartInHub();
		// This PausableItem is created after the hub has loaded; it must hide while the game is
		// paused and show again on resume.
		GameObject pausable = new GameObject("PausableProp");
		pausable.AddComponent<PausableItem>();

		PlayerInput.Back();
		Assert.True(PauseMenu.Instance.isPaused());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(pausable.activeSelf, "a pausable item toggles with the pause");
		ClickOn("Resume");
		Assert.False(PauseMenu.Instance.isPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("Resume"));
		Assert.True(pausable.activeSelf, "the hidden item shows again on resume");

		PlayerInput.Back();
		// The preference is set to left before the click, and the Handedness button then applies
		// it: elbow config 1 and the label "Left Handed".
		GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Left;
		ClickOn("Handedness");
		Assert.Equal(1u, PlayerManager.Instance.m_elbowConfig);
		Assert.Equal("Left Handed", GameObject.Find("Handedness").GetComponentInChildren<TextMesh>().text);
		ClickOn("Emulator");
		Assert.True(GVRHalfHand.Instance.m_emulatorActive);
		// Once the emulator is on, the next click anywhere turns it off.
		PlayerInput.Click();
		Assert.False(GVRHalfHand.Instance.m_emulatorActive);
		ClickOn("Restart");
		Assert.False(PauseMenu.Instance.isPaused());
		RunTo("transitionMap");
		RunTo(Scenes.c_hub);

		PlayerInput.Back();
		ClickOn("BackToMainMenu");
		RunTo(Scenes.c_mainMenu);
		PlayerInput.Back();
		Assert.False(PauseMenu.Instance.isPaused(), "no pause in the main menu");
	}

	[Fact]
	public void QuitMenuAsksAndExitEndsTheGame()
	{
		StartAtMainMenu();
		ClickOn("Quit");
		// Quit only opens its question; DontQuit closes it with time back at scale 1, and Exit
		// sets Engine.quitRequested.
		Assert.True(QuitMenu.Instance.m_quitMenuDisplayed);
		ClickOn("DontQuit");
		Assert.False(QuitMenu.Instance.m_quitMenuDisplayed);
		Assert.Equal(1f, Time.timeScale);
		ClickOn("Quit");
		ClickOn("Exit");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void CreditsScrollTheSheetAndTheButtonsDriveThem()
	{
		StartAtMainMenu();
		ClickOn("Credits");
		TextMesh text = GameObject.Find("CreditsText").GetComponent<TextMesh>();
		// The expected lines are the first cell of every workbook row, and an empty cell gives an
		// empty line.
		string[] sheet = Workbook.Load().Worksheet.Table.Row.ConvertAll(_row => _row.Cell[0].Data != null ? _row.Cell[0].Data.Text : "").ToArray();
		// A newline is required before and after, so the first and last rows must appear as whole
		// lines.
		Assert.Contains("\n" + string.Join("\n", sheet) + "\n", text.text);

		float y = text.transform.position.y;
		Engine.RunFrames(10);
		Assert.True(text.transform.position.y > y, "play scrolls up");
		ClickOn("Pause");
		y = text.transform.position.y;
		Engine.RunFrames(10);
		Assert.Equal(y, text.transform.position.y);
		// A single Backward click moves the text down at once, before any frame runs.
		ClickOn("Backward");
		Assert.True(text.transform.position.y < y, "backward scrolls down");
		ClickOn("Backward");
		y = text.transform.position.y;
		Engine.RunFrames(10);
		Assert.True(text.transform.position.y > y, "a second click on backward plays again");
		ClickOn("Forward");
		Assert.True(GameObject.Find("Forward").GetComponent<MenuItemBase>().getCheck());
		Assert.False(GameObject.Find("Play").GetComponent<MenuItemBase>().getCheck());
	}

	[Fact]
	public void SaveDataIsWrittenOnSceneChangeAndReadBackAndPlayTimeCounts()
	{
		StartInHub();
		SaveData.UnlockTool(InventoryTools.ToolSuckerGun);
		SaveData.SetLaboSequence(laboSequence.goToStadium);
		SaveData.SetOfficeSequence(officeSequence.finished);
		SaveData.SetGiftPicked(Levels.Mall);
		// Two seconds in the hub must already count in the player's total before anything is
		// saved.
		Engine.RunSeconds(2f);
		Assert.True(PlayerManager.Instance.m_totalPlayTime >= 2f);

		loadingManager.Instance.BackToHub();
		// BackToHub from the hub still leaves through transitionMap, and the save file exists once
		// that scene is active.
		RunTo("transitionMap");
		string file = Path.Combine(Application.persistentDataPath, "playerInfo.dat");
		Assert.True(File.Exists(file));
		SaveData.ForceReloadSave();
		Assert.True(SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun));
		Assert.False(SaveData.IsToolUnlocked(InventoryTools.ToolChameleon));
		Assert.Equal(laboSequence.goToStadium, SaveData.GetLaboSequence());
		Assert.Equal(officeSequence.finished, SaveData.GetOfficeSequence());
		Assert.Equal(1, SaveData.GetObtainedGiftsCount());
		Assert.True(SaveData.GetPlayTime() >= 2f, "the map's play time is added on leaving it");

		// Deleting removes the file and also clears the loaded state: the tool is locked again
		// without a reload.
		SaveData.DeleteSave();
		Assert.False(File.Exists(file));
		Assert.False(SaveData.IsToolUnlocked(InventoryTools.ToolSuckerGun));
	}

	[Fact]
	public void LoadingManagerKeepsOneRigAndAnnouncesEachSceneChange()
	{
		Scenes.StartGame();
		GameObject rig = StaticPrefabSingleton.s_instance.gameObject;
		int changes = 0;
		loadingManager.Instance.onSceneChange += () => changes++;
		// Going from boot to legal counts as one scene change, and the legal scene allows no
		// pause.
		RunTo(Scenes.c_legal);
		Assert.Equal(1, changes);
		Assert.False(loadingManager.Instance.isPauseAllowed());

		loadingManager.Instance.BackToHub();
		// The switch takes longer than 0.9 s, so the legal scene is still active at that point.
		Engine.RunSeconds(0.9f);
		Assert.Equal(Scenes.c_legal, Active());
		RunTo(Scenes.c_hub);
		Assert.Equal(2, changes);
		Assert.True(loadingManager.Instance.isPauseAllowed() && loadingManager.Instance.isInventoryAllowed());
		Assert.Equal(Scenes.c_hub, loadingManager.Instance.GetCurrentScene());
		Engine.RunSeconds(1f);
		Assert.InRange(loadingManager.Instance.GetCurrentMapPlayTime(), 1f, 1.2f);

		// The boot scene brings a second rig, but only one StaticPrefabSingleton must remain: the
		// first boot's object.
		loadingManager.Instance.LoadScene(Scenes.c_boot, true);
		RunTo(Scenes.c_boot);
		Assert.Single(Object.FindObjectsOfType<StaticPrefabSingleton>());
		Assert.True(rig == StaticPrefabSingleton.s_instance.gameObject, "the boot scene's second rig gives way to the first");

		// An AddScene component adds the Boot scene beside the active one within two frames.
		AddScene adder = new GameObject("Adder").AddComponent<AddScene>();
		Engine.RunFrames(2);
		Assert.Equal(2, SceneManager.sceneCount);
		Assert.Equal(BuildScene.Boot.ToString(), SceneManager.GetSceneAt(1).name);
	}

	[Fact]
	public void TrackingSendsSessionStartSceneExitAndSessionEndToBothServices()
	{
		StartAtMainMenu();
		List<string> unity = UnityEngine.Analytics.Analytics.sentEvents.ConvertAll(_event => _event.name);
		// By the time the main menu shows, Unity Analytics has received exactly the session start
		// and then the Boot scene's exit.
		Assert.Equal(new[] { "01_START_SESSION", "scene.exit" }, unity);
		Assert.Equal("Boot", UnityEngine.Analytics.Analytics.sentEvents[1].data["scene"]);
		Assert.NotEqual("NoConnected", UnityEngine.Analytics.Analytics.sentEvents[0].data["Connection_Type"]);
		Assert.Equal(1, SaveData.GetSessionNumber());

		// Pausing the application ends the session and reports the main menu as the last map.
		Engine.SetApplicationPaused(true);
		Assert.Equal("02_SESSION_END", UnityEngine.Analytics.Analytics.sentEvents[2].name);
		Assert.Equal("MainMenu", UnityEngine.Analytics.Analytics.sentEvents[2].data["LastMap"]);
		// The services list is private, so reflection reads it from the TrackingManager;
		// TrackingFlurry must have received the same three events and closed its session.
		List<TrackingInterface> services = (List<TrackingInterface>)typeof(TrackingManager)
			.GetField("m_trackingInterfaces", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(TrackingManager.Instance);
		TrackingFlurry flurry = (TrackingFlurry)services.Find(_service => _service is TrackingFlurry);
		Assert.Equal(new[] { "01_START_SESSION", "scene.exit", "02_SESSION_END" }, flurry.m_sentEvents.ConvertAll(_event => _event.m_name));
		Assert.False(flurry.mb_sessionStarted);

		// Resuming opens a new session within two frames, and the session number rises to 2.
		Engine.SetApplicationPaused(false);
		Engine.RunFrames(2);
		Assert.Equal("01_START_SESSION", UnityEngine.Analytics.Analytics.sentEvents[3].name);
		Assert.Equal(2, SaveData.GetSessionNumber());
	}
}
