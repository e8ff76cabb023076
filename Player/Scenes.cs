/*
 * Builds the game's scenes in code instead of loading them. ResetEngine resets the Engine, names
 * its layers after Constant.Layer, sets BuildScene's names as the build list and registers a
 * builder for Boot, Legal and MainMenu, so a later SceneManager.LoadScene of one of those names
 * runs its builder. Boot builds the persistent rig before its own objects, and BuildMainMenu takes
 * its quit menu from QuitMenu.Instance instead of building one, so it expects that rig to exist.
 * Builders assign public fields directly and serialized private fields through Set, which searches
 * the component's class hierarchy by reflection. Child, Button, NewMaterial and Mask are the
 * shared pieces every builder is made of.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRStandardAssets.Utils;

// The engine's part for the game's scenes: Unity would load them from scene files and prefabs, which are not written.
// Each builder creates the objects the scene holds and sets their serialized fields as the scene would.
public static class Scenes
{
	public const string c_boot = "Boot";
	public const string c_legal = "Legal";
	public const string c_mainMenu = "MainMenu";
	/// <summary>
	/// New game loads this scene and Continue loads c_hub (see BuildMainMenu); ResetEngine
	/// registers builders only for the first three names.
	/// </summary>
	public const string c_newGame = "Office";
	public const string c_hub = "Labo";
	public const string c_cave = "Cave";

	/// <summary>
	/// Used both as a layer index for menu objects and as a bit position in the menus' masks (1
	/// &lt;&lt; s_uiLayer), so it must stay below 32.
	/// </summary>
	static int s_uiLayer = (int)Constant.Layer.UI3D;

	// Resets the engine, fills the layer table from the project's settings and registers the scenes the Player shows.
	public static void ResetEngine()
	{
		Engine.Reset();
		// The last click time is a static outside the Engine and survives Engine.Reset; with
		// negative infinity the difference in Click is +infinity, so the first click of a new run
		// is pressed at once.
		PlayerInput.s_lastClickTime = float.NegativeInfinity;
		foreach (Constant.Layer layer in Enum.GetValues(typeof(Constant.Layer)))
		{
			Engine.SetLayerName((int)layer, layer.ToString());
		}
		// The build list is BuildScene's member names in declaration order.
		Engine.SetBuildScenes(Enum.GetNames(typeof(BuildScene)));
		// Each scene name is mapped to the method that creates its objects when that scene loads.
		Engine.RegisterScene(c_boot, BuildBoot);
		Engine.RegisterScene(c_legal, BuildLegal);
		Engine.RegisterScene(c_mainMenu, BuildMainMenu);
	}

	public static void StartGame()
	{
		// ResetEngine must run first, or "Boot" has no builder; BootManager then moves on to
		// c_legal or c_mainMenu.
		SceneManager.LoadScene(c_boot);
	}

	// ---- the persistent rig (StaticPrefabSingleton): scene loader, input, player's head and hand, pause and quit menus

	public static GameObject BuildRig()
	{
		GameObject rig = new GameObject("PlayerRig");
		rig.SetActive(false); // comes alive whole, as a prefab instance does
		rig.AddComponent<StaticPrefabSingleton>();
		rig.AddComponent<VRInput>();
		rig.AddComponent<loadingManager>();
		rig.AddComponent<PlayerManager>();
		rig.AddComponent<EventManager>();
		rig.AddComponent<TrackingManager>();

		// the menus before the player's body: the hand's OnEnable listens to the pause menu
		BuildPauseMenu(rig);
		BuildQuitMenu(rig);

		GameObject player = Child("Player", rig);
		GameObject head = Child("Main Camera", player, new Vector3(0f, 1.6f, 0f));
		// The tag makes this Camera.main; PlayerInput.Aim takes its parent, the Player object, as
		// the body whose rotation turns the controller's orientation.
		head.tag = "MainCamera";
		head.AddComponent<Camera>();
		// the fade the teleport and the shrinker blink with
		Child("Fade", head).AddComponent<UnityEngine.UI.Image>().color = Color.clear;

		// Pivot 1.2 m up, below the 1.6 m head.
		GameObject pivot = Child("HalfHandPivot", player, new Vector3(0f, 1.2f, 0f));
		GameObject hand = Child("Hand", player);
		hand.layer = (int)Constant.Layer.Interactive;
		hand.tag = Constant.toolTag;
		// what the hand reaches into (the armchair's PEZ vaults)
		SphereCollider reach = hand.AddComponent<SphereCollider>();
		reach.radius = 0.05f;
		reach.isTrigger = true;
		// The remote is a child of the hand and becomes the raycaster's remote transform, so the
		// pointing ray starts from the hand and turns with it.
		GameObject remote = Child("Remote", hand);
		GameObject reticle = Child("Reticle", rig);
		// IgnoreRaycast is in both exclusion masks below, so neither the remote nor the camera ray
		// can hit the reticle itself.
		reticle.layer = (int)Constant.Layer.IgnoreRaycast;
		ReticleDisplay reticleDisplay = reticle.AddComponent<ReticleDisplay>();
		reticleDisplay.m_defaultLook = Child("Default", reticle);
		reticleDisplay.m_interactiveLook = Child("Interactive", reticle);

		RaycastManager raycaster = rig.AddComponent<RaycastManager>();
		raycaster.m_remoteTransform = remote.transform;
		// m_cameraTransform is a private serialized field, hence Set; the other raycaster fields
		// are public.
		Set(raycaster, "m_cameraTransform", head.transform);
		raycaster.m_remoteExclusionLayer = Mask(Constant.Layer.IgnoreRaycast, Constant.Layer.IgnoreRemoteRaycast);
		raycaster.m_cameraExclusionLayer = Mask(Constant.Layer.IgnoreRaycast, Constant.Layer.IgnoreCameraRaycast);
		raycaster.m_reticleDisplay = reticleDisplay;
		// The reticle follows the remote's ray, not the head's gaze.
		raycaster.m_reticleInput = RaycastManager.RaycastInput.Remote;

		GVRHalfHand halfHand = hand.AddComponent<GVRHalfHand>();
		halfHand.HalfHandPivot = pivot;
		halfHand.m_reticle = reticle;
		halfHand.m_reticleDisplay = reticleDisplay;
		halfHand.m_ourRemoteObject = remote;
		halfHand.m_controlerConfig = ArmModel();
		halfHand.m_chest = player.transform;
		// The pliers sit under the remote, so they move and turn with the ray.
		halfHand.m_pliersExtension = Pliers(Child("Pliers", remote)).gameObject;
		Set(halfHand, "m_lineRenderer", hand.AddComponent<LineRenderer>());
		halfHand.m_inventoryEnable = true;
		halfHand.shaderSelected = Shader.Find("Outline");
		// The inventory mask holds the UI3D layer alone.
		Set(halfHand, "m_LayerInventory", Mask(Constant.Layer.UI3D));

		InventoryManager inventory = Child("Inventory", rig).AddComponent<InventoryManager>();
		inventory.m_remote = halfHand;
		// An empty array, so the inventory starts with no slots rather than a null field.
		inventory.m_Slots = new InventoryItem[0];

		// Activating the whole rig runs its components' Awake and OnEnable only now, with every
		// reference above already assigned.
		rig.SetActive(true);
		return rig;
	}

	// The pliers as their prefab holds them: the remote's usable item, with its opening and closing clips.
	public static usableItem Pliers(GameObject _go)
	{
		usableItem pliers = _go.AddComponent<usableItem>();
		pliers.m_toolType = InventoryTools.ToolRemote;
		// The clip names double as the keys under which the Animation below stores them.
		pliers.m_opening = new AnimationClip { name = "PliersOpening", length = 0.25f };
		pliers.m_closing = new AnimationClip { name = "PliersClosing", length = 0.2f };
		Animation animation = _go.AddComponent<Animation>();
		animation.AddClip(pliers.m_opening, pliers.m_opening.name);
		animation.AddClip(pliers.m_closing, pliers.m_closing.name);
		return pliers;
	}

	static ControlConfig ArmModel()
	{
		// Each curve is flat, from 0 to 1 at the same value (0.6 keeps 0.6 everywhere), so these
		// lengths and offsets do not change with the curve's input.
		ControlConfig config = ScriptableObject.CreateInstance<ControlConfig>();
		config.m_armLenghtTop = 0.6f;
		config.m_armLenghtBottom = 0.5f;
		config.m_horizontalLenght = AnimationCurve.Linear(0f, 0.6f, 1f, 0.6f);
		config.m_verticalLenght = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		config.m_horizontalHandedSideLenght = AnimationCurve.Linear(0f, 0.6f, 1f, 0.6f);
		config.m_horizontalOppositeSideLenght = AnimationCurve.Linear(0f, 0.6f, 1f, 0.6f);
		config.m_grabbedObjectOffset = AnimationCurve.Linear(0f, 0.3f, 1f, 0.3f);
		config.m_grabbedObjectOppositeOffset = AnimationCurve.Linear(0f, 0.3f, 1f, 0.3f);
		return config;
	}

	static void BuildPauseMenu(GameObject _rig)
	{
		GameObject root = Child("PauseMenu", _rig);
		root.layer = s_uiLayer;
		PauseMenu pause = root.AddComponent<PauseMenu>();
		pause.m_pauseCamera = Child("PauseCamera", root).AddComponent<Camera>();
		// The pause camera stays off until the menu is shown.
		pause.m_pauseCamera.enabled = false;
		pause.m_pause = root.transform;
		// Every layer but UI3D; if UI3D were layer 5, ~(1 << 5) = ~32 = -33, all bits set except
		// bit 5.
		pause.m_uiLayer = ~(1 << s_uiLayer);
		MenuItemCancel resume = Button<MenuItemCancel>("Resume", root, new Vector3(0f, 1.8f, 2f), "Resume");
		resume.m_pauseMenu = pause;
		MenuItemReload reload = Button<MenuItemReload>("Restart", root, new Vector3(0f, 1.5f, 2f), "Restart");
		reload.m_pauseMenu = pause;
		MenuItemLevelLoad mainMenu = Button<MenuItemLevelLoad>("BackToMainMenu", root, new Vector3(0f, 1.2f, 2f), "Main menu");
		// The scene name is a private field on MenuItemLevelLoad, so it goes through Set.
		Set(mainMenu, "m_sceneToLoadStr", c_mainMenu);
		MenuItemElbowConfig elbow = Button<MenuItemElbowConfig>("Handedness", root, new Vector3(0.6f, 1.5f, 2f), "Right Handed");
		elbow.m_pauseMenu = pause;
		MenuItemEmulatorSwap emulator = Button<MenuItemEmulatorSwap>("Emulator", root, new Vector3(0.6f, 1.2f, 2f), "Emulator OFF");
		emulator.m_pauseMenu = pause;
		MenuItemGoogle google = Button<MenuItemGoogle>("Google", root, new Vector3(-0.6f, 1.5f, 2f), "Daydream");
		google.m_pauseMenu = pause;
		// All six buttons start hidden and are handed to the pause menu as its items.
		MenuButtons(pause, new MenuItemBase[] { resume, reload, mainMenu, elbow, emulator, google });
	}

	static void BuildQuitMenu(GameObject _rig)
	{
		GameObject root = Child("QuitMenu", _rig);
		root.layer = s_uiLayer;
		QuitMenu quit = root.AddComponent<QuitMenu>();
		quit.m_quitMenuCamera = Child("QuitCamera", root).AddComponent<Camera>();
		quit.m_quitMenuCamera.enabled = false;
		quit.m_quit = root.transform;
		// Same mask as the pause menu: all layers except UI3D.
		quit.m_uiLayer = ~(1 << s_uiLayer);
		MenuItemDontQuit stay = Button<MenuItemDontQuit>("DontQuit", root, new Vector3(-0.4f, 1.5f, 2f), "No");
		stay.m_quitMenu = quit;
		MenuItemExit exit = Button<MenuItemExit>("Exit", root, new Vector3(0.4f, 1.5f, 2f), "Yes");
		exit.m_quitMenu = quit;
		// Both buttons start hidden and are the quit menu's items.
		MenuButtons(quit, new MenuItemBase[] { stay, exit });
	}

	// The buttons a pause or quit menu shows while it is up: hidden until then.
	static void MenuButtons(MonoBehaviour _menu, MenuItemBase[] _items)
	{
		// Each button is deactivated before the menu gets it, so none shows until the menu brings
		// it up.
		foreach (MenuItemBase item in _items)
		{
			item.gameObject.SetActive(false);
		}
		// Set looks the field up on the runtime type of _menu and its base classes, so both
		// PauseMenu and QuitMenu need an m_items field, or MissingFieldException is thrown.
		Set(_menu, "m_items", _items);
		Set(_menu, "m_object", new GameObject[0]);
	}

	// ---- Boot: splash pages, permission and strings check, then the legal or the first scene

	static void BuildBoot()
	{
		// The rig comes first, so its singletons exist before BootManager and the loading menu are
		// created.
		BuildRig();

		BootManager boot = new GameObject("BootManager").AddComponent<BootManager>();
		// Scene BootManager goes to next, with c_legal as the other destination.
		boot.m_firstSceneName = c_mainMenu;
		boot.m_legalSceneName = c_legal;

		GameObject art = new GameObject("LoadingArt");
		GameObject menuObject = new GameObject("LoadingMenu");
		// Kept inactive until the end of this block, so LoadingMenu's Awake and OnEnable run only
		// after its pages and animator are set.
		menuObject.SetActive(false);
		LoadingMenu menu = menuObject.AddComponent<LoadingMenu>();
		menu.bootMgr = boot;
		menu.m_artRoot = art;
		menu.m_clickToSkip = Child("ClickToSkip", art);
		// The publisher logo shows 1.5 to 3 s and cannot be skipped; the title shows 1 to 5 s and
		// can be (arguments: item, skip, min, max).
		menu.m_pages = new LoadingMenu.LoadingPage[]
		{
			Page(Child("PublisherLogo", art), false, 1.5f, 3f),
			Page(Child("GameTitle", art), true, 1f, 5f),
		};
		GameObject fade = new GameObject("LoadingCamera");
		menu.m_cameraAnim = fade.AddComponent<Animator>();
		// Firing the FadeOut trigger moves Idle to FadeOut, which passes to Done at exit time 1.
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddParameter("FadeOut", AnimatorControllerParameterType.Trigger);
		controller.AddState("Idle", 1f, true);
		controller.AddState("FadeOut", 1f);
		controller.AddState("Done", 1f, true);
		controller.AddTransition("Idle", "FadeOut").AddCondition(AnimatorConditionMode.If, 0f, "FadeOut");
		controller.AddTransition("FadeOut", "Done").SetExitTime(1f);
		menu.m_cameraAnim.runtimeAnimatorController = controller;
		menuObject.SetActive(true);

		PermissionManager permission = new GameObject("PermissionManager").AddComponent<PermissionManager>();
		permission.m_loadingMenu = menu;
		permission.m_art = art;
		// Both warnings are created inactive and with no parent.
		permission.m_permissionWarning = Inactive("PermissionWarning");
		permission.m_dataWarning = Inactive("DataWarning");
	}

	static LoadingMenu.LoadingPage Page(GameObject _item, bool _skip, float _min, float _max)
	{
		// Each page holds a single item.
		return new LoadingMenu.LoadingPage { m_pageItems = new[] { _item }, m_hasSkipOption = _skip, m_minTime = _min, m_maxTime = _max };
	}

	// ---- Legal: accept the terms, or see the privacy policy, FAQ and customer support after a yes/no question

	static void BuildLegal()
	{
		LegalManager legal = new GameObject("LegalManager").AddComponent<LegalManager>();
		legal.m_sceneToLoad = c_mainMenu;
		GameObject root = legal.gameObject;

		// Accept and Continue share the same position; they belong to different groups below.
		MenuItemAcceptLegal accept = Button<MenuItemAcceptLegal>("AcceptLegal", root, new Vector3(0f, 1.2f, 2f), "Accept");
		accept.m_sceneToLoadStr = c_mainMenu;
		MenuItemSeeLegal seeLegal = Button<MenuItemSeeLegal>("SeeLegal", root, new Vector3(-0.6f, 1.6f, 2f), "Privacy policy");
		seeLegal.legalManager = legal;
		MenuItemSeeFAQ seeFAQ = Button<MenuItemSeeFAQ>("SeeFAQ", root, new Vector3(0f, 1.6f, 2f), "FAQ");
		seeFAQ.legalManager = legal;
		MenuItemSeeCustomerSupport support = Button<MenuItemSeeCustomerSupport>("SeeCustomerSupport", root, new Vector3(0.6f, 1.6f, 2f), "Customer support");
		support.legalManager = legal;
		// Continue also loads the main menu, like Accept.
		MenuItemAcceptLegal proceed = Button<MenuItemAcceptLegal>("Continue", root, new Vector3(0f, 1.2f, 2f), "Continue");
		proceed.m_sceneToLoadStr = c_mainMenu;
		MenuItemSeeLegalYes yes = Button<MenuItemSeeLegalYes>("Yes", root, new Vector3(-0.4f, 1.4f, 2f), "Yes");
		yes.legalManager = legal;
		MenuItemSeeLegalNo no = Button<MenuItemSeeLegalNo>("No", root, new Vector3(0.4f, 1.4f, 2f), "No");
		no.legalManager = legal;

		// Four groups of buttons and texts that LegalManager receives; all of them are active as
		// built here.
		legal.m_acceptLegalGroup = new[] { accept.gameObject, Text("Terms", root, "Terms of use") };
		legal.m_supportButtonsGroup = new[] { seeLegal.gameObject, seeFAQ.gameObject, support.gameObject, proceed.gameObject };
		legal.m_exitVRConfirmationGroup = new[] { yes.gameObject, no.gameObject, Text("ExitVRQuestion", root, "Leave VR to open the page?") };
		legal.m_reallyexitVRGroup = new[] { Text("ExitVRNow", root, "Remove your headset") };
	}

	// ---- Main menu: new game, continue, continue to the cave, credits

	static void BuildMainMenu()
	{
		MainMenuManager manager = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
		GameObject root = manager.gameObject;
		GameObject buttons = Child("Buttons", root);

		HubMenuItem newGame = Button<HubMenuItem>("NewGame", buttons, new Vector3(-0.6f, 1.5f, 2f), "New game");
		// New game starts from a reset save and opens c_newGame.
		newGame.m_resetSave = true;
		Set(newGame, "m_sceneToLoadStr", c_newGame);
		HubMenuItem resume = Button<HubMenuItem>("Continue", buttons, new Vector3(0f, 1.5f, 2f), "Continue");
		resume.m_forceReloadSave = true;
		Set(resume, "m_sceneToLoadStr", c_hub);
		// Continue to the cave shares Continue's position and starts inactive.
		HubMenuItem toCave = Button<HubMenuItem>("ContinueToCave", buttons, new Vector3(0f, 1.5f, 2f), "Continue");
		toCave.m_forceReloadSave = true;
		Set(toCave, "m_sceneToLoadStr", c_cave);
		toCave.gameObject.SetActive(false);

		MenuItemLevelLoad legal = Button<MenuItemLevelLoad>("Legal", buttons, new Vector3(-0.6f, 1.1f, 2f), "Legal and support");
		Set(legal, "m_sceneToLoadStr", c_legal);
		MenuItemDontQuit quit = Button<MenuItemDontQuit>("Quit", buttons, new Vector3(0f, 1.1f, 2f), "Quit");
		// The rig's quit menu, so the main menu needs the rig Boot built.
		quit.m_quitMenu = QuitMenu.Instance;

		GameObject credits = Child("CreditsGroup", root);
		HubMenuItemShowHideGroup showCredits = Button<HubMenuItemShowHideGroup>("Credits", buttons, new Vector3(0.6f, 1.5f, 2f), "Credits");
		// The close button lives inside the credits group, so it is hidden and shown with it.
		HubMenuItemShowHideGroup hideCredits = Button<HubMenuItemShowHideGroup>("CloseCredits", credits, new Vector3(0f, 0.8f, 2f), "Back");
		// Show and hide swap the two groups: Credits hides the buttons and shows the credits, Back
		// does the reverse.
		showCredits.hideGroup = new[] { buttons };
		showCredits.showGroup = new[] { credits };
		hideCredits.hideGroup = new[] { credits };
		hideCredits.showGroup = new[] { buttons };
		BuildCredits(credits);
		// The credits are built while the group is active and hidden only afterwards.
		credits.SetActive(false);

		manager.m_newGame = newGame.gameObject;
		manager.m_continue = resume.gameObject;
		manager.m_continueToCave = toCave.gameObject;
		manager.m_credit = showCredits.gameObject;
		manager.m_noSaveNewGame = Child("NoSaveNewGame", root, new Vector3(-0.3f, 1.5f, 2f)).transform;
		manager.m_noSaveCredits = Child("NoSaveCredits", root, new Vector3(0.3f, 1.5f, 2f)).transform;
		manager.m_startAnimationRoot = IntroAnimator("StartAnimation", root);
		manager.m_buttonAnimationRoot = IntroAnimator("ButtonAnimation", buttons);
		// The video player starts inactive.
		manager.m_videoPlayer = Child("VideoPlayer", root);
		manager.m_videoPlayer.AddComponent<GvrVideoPlayerTexture>();
		manager.m_videoPlayer.AddComponent<GVRSample.AutoPlayVideo>();
		manager.m_videoPlayer.SetActive(false);
		manager.m_videoScreen = Child("VideoScreen", root).AddComponent<MeshRenderer>();
		manager.mainmenu_videoUrl = "mainmenu.mp4";

		LocalizedMaterial title = Child("Title", root, new Vector3(0f, 2.2f, 2f)).AddComponent<LocalizedMaterial>();
		title.m_parentMeshRenderer = title.gameObject.AddComponent<MeshRenderer>();
		title.m_parentMeshRenderer.sharedMaterial = NewMaterial("Title");
		// One material per Language member, in enum order, each named after it, e.g.
		// "Title_French"; a new language gets its entry with no change here.
		Array languages = Enum.GetValues(typeof(Localization.Language));
		title.m_LocalizedAssets = new LocalizedMaterial.LocalizedAsset[languages.Length];
		for (int i = 0; i < languages.Length; i++)
		{
			Localization.Language language = (Localization.Language)languages.GetValue(i);
			title.m_LocalizedAssets[i] = new LocalizedMaterial.LocalizedAsset { m_language = language, m_material = NewMaterial("Title_" + language) };
		}
	}

	static GameObject IntroAnimator(string _name, GameObject _parent)
	{
		GameObject go = Child(_name, _parent);
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddParameter("LightAnimation", AnimatorControllerParameterType.Trigger);
		controller.AddParameter("FullAnimation", AnimatorControllerParameterType.Trigger);
		controller.AddState("Hidden", 1f, true);
		controller.AddState("LightAnimation", 1f);
		// FullAnimation is given 4f where the other states get 1f; each trigger leads from Hidden
		// to its own state.
		controller.AddState("FullAnimation", 4f);
		controller.AddTransition("Hidden", "LightAnimation").AddCondition(AnimatorConditionMode.If, 0f, "LightAnimation");
		controller.AddTransition("Hidden", "FullAnimation").AddCondition(AnimatorConditionMode.If, 0f, "FullAnimation");
		go.AddComponent<Animator>().runtimeAnimatorController = controller;
		return go;
	}

	static void BuildCredits(GameObject _group)
	{
		Credits credits = Child("Credits", _group).AddComponent<Credits>();
		credits.m_textMesh = Child("CreditsText", credits.gameObject, new Vector3(0f, 1f, 3f)).AddComponent<TextMesh>();
		credits.m_buttonBackward = Button<MenuItemCredits_Backward>("Backward", _group, new Vector3(-0.6f, 1.1f, 2f), "<<");
		credits.m_buttonPlay = Button<MenuItemCredits_Play>("Play", _group, new Vector3(-0.2f, 1.1f, 2f), ">");
		credits.m_buttonPause = Button<MenuItemCredits_Pause>("Pause", _group, new Vector3(0.2f, 1.1f, 2f), "||");
		credits.m_buttonForward = Button<MenuItemCredits_Forward>("Forward", _group, new Vector3(0.6f, 1.1f, 2f), ">>");
		// Each button points back to the Credits that owns it.
		credits.m_buttonBackward.m_credits = credits;
		credits.m_buttonPlay.m_credits = credits;
		credits.m_buttonPause.m_credits = credits;
		credits.m_buttonForward.m_credits = credits;
	}

	// ---- building blocks

	// A VR button as the menus' prefab holds it: collider, interactive item, renderer, label, press/release animator.
	public static T Button<T>(string _name, GameObject _parent, Vector3 _position, string _label) where T : MenuItemBase
	{
		GameObject go = Child(_name, _parent, _position);
		go.layer = s_uiLayer;
		// A 0.3 by 0.15 by 0.05 box on UI3D is what the rays hit.
		go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.15f, 0.05f);
		VRInteractiveItem item = go.AddComponent<VRInteractiveItem>();
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = NewMaterial(_name);
		TextMesh label = Child("Label", go).AddComponent<TextMesh>();
		label.text = _label;
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddParameter("Press", AnimatorControllerParameterType.Trigger);
		controller.AddParameter("Release", AnimatorControllerParameterType.Trigger);
		// Press and Release triggers toggle between Released and Pressed.
		controller.AddState("Released", 1f, true);
		controller.AddState("Pressed", 1f, true);
		controller.AddTransition("Released", "Pressed").AddCondition(AnimatorConditionMode.If, 0f, "Press");
		controller.AddTransition("Pressed", "Released").AddCondition(AnimatorConditionMode.If, 0f, "Release");
		go.AddComponent<Animator>().runtimeAnimatorController = controller;

		// T is added while the object is inactive, so its Awake and OnEnable wait until its fields
		// are set; the previous active state, true for objects from Child, is restored afterwards.
		bool wasActive = go.activeSelf;
		go.SetActive(false);
		T button = go.AddComponent<T>();
		button.m_item = item;
		button.m_renderer = renderer;
		button.m_buttonText = label;
		// The normal material is the renderer's own instance, so switching back restores exactly
		// what the renderer started with.
		button.m_normalMaterial = renderer.sharedMaterial;
		button.m_highLightMaterial = NewMaterial(_name + "_Highlight");
		button.m_textColorHL = Color.yellow;
		// m_textColor is private, hence Set.
		Set(button, "m_textColor", Color.white);
		go.SetActive(wasActive);
		return button;
	}

	public static GameObject Child(string _name, GameObject _parent, Vector3 _localPosition = default(Vector3))
	{
		GameObject go = new GameObject(_name);
		// With false, the local values are kept, so _localPosition is relative to the parent; the
		// default is the parent's origin.
		go.transform.SetParent(_parent.transform, false);
		go.transform.localPosition = _localPosition;
		return go;
	}

	static GameObject Inactive(string _name)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		return go;
	}

	static GameObject Text(string _name, GameObject _parent, string _text)
	{
		GameObject go = Child(_name, _parent);
		go.AddComponent<TextMesh>().text = _text;
		return go;
	}

	static Material NewMaterial(string _name)
	{
		// Every call creates a new Material, so no two objects share one.
		return new Material(Shader.Find("Standard")) { name = _name };
	}

	static LayerMask Mask(params Constant.Layer[] _layers)
	{
		// Each layer sets its own bit: layers 2 and 8 give 4 | 256 = 260; no layers gives 0, a
		// mask of nothing.
		int mask = 0;
		foreach (Constant.Layer layer in _layers)
		{
			mask |= 1 << (int)layer;
		}
		return mask;
	}

	// Sets a serialized private field, as the scene file would.
	public static void Set(object _target, string _field, object _value)
	{
		Type type = _target.GetType();
		// Walks up from the runtime type because DeclaredOnly finds only fields declared on each
		// type itself, so a private field of a base class is found on that base; the most derived
		// match wins.
		while (type != null)
		{
			System.Reflection.FieldInfo field = type.GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (field != null)
			{
				// The value must fit the field's type, or SetValue throws.
				field.SetValue(_target, _value);
				return;
			}
			type = type.BaseType;
		}
		// Reached when no type in the chain declares the field.
		throw new MissingFieldException(_target.GetType().Name, _field);
	}
}
