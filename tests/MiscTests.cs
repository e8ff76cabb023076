using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

// The leftovers: lighting scenarios, surface animations, the animation-mix bench, the nod quiz, gaze and snap prototypes.
public class MiscTests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so this reset runs before each test and no state
	/// carries over from an earlier one.
	/// </summary>
	public MiscTests()
	{
		TestGame.Reset();
	}

	/// <summary>
	/// Two probes, each with 27 distinct values (probe * 100 + channel * 10 + coefficient). For
	/// example, Probes(1000f)[1][2, 8] = 1000 + 100 + 20 + 8 = 1128. One set's offsets reach at
	/// most 128, so a base of 0 and a base of 1000 never share a value.
	/// </summary>
	static SphericalHarmonicsL2[] Probes(float _base)
	{
		SphericalHarmonicsL2[] probes = new SphericalHarmonicsL2[2];
		for (int p = 0; p < probes.Length; p++)
		{
			for (int rgb = 0; rgb < 3; rgb++)
			{
				for (int c = 0; c < 9; c++)
				{
					probes[p][rgb, c] = _base + p * 100f + rgb * 10f + c;
				}
			}
		}
		return probes;
	}

	[Fact]
	public void LightingSwitcherAppliesAScenarioAndRestoresTheSceneProbesWhenDisabled()
	{
		// two baked scenarios (day, night), stored as the editor's baking stores them
		Texture2D[] lightmaps = { new Texture2D(512, 512) { name = "Day" }, new Texture2D(512, 512) { name = "Night" } };
		// Scenario i gets Probes(i * 1000f), so the asserts below can tell which scenario's probes
		// are current.
		BakedProbs[] probes = new BakedProbs[2];
		for (int i = 0; i < 2; i++)
		{
			probes[i] = ScriptableObject.CreateInstance<BakedProbs>();
			probes[i].SetSettings(Probes(i * 1000f));
		}
		MeshRenderer wall = new GameObject("Wall").AddComponent<MeshRenderer>();
		Material[] wallMaterials = { MiscScene.NewMaterial("WallDay"), MiscScene.NewMaterial("WallNight") };
		Light lamp = new GameObject("Lamp").AddComponent<Light>();

		GameObject go = new GameObject("LightingSwitcher");
		// The object stays inactive while the switcher is built, so the component's enabling
		// callbacks only run at the SetActive(true) below, with all three switchers set.
		go.SetActive(false);
		LightingSwitcher switcher = go.AddComponent<LightingSwitcher>();
		switcher.index = 0;
		switcher.LightMapSwitcher = new LightMapSwitcher { LightMaps = lightmaps };
		switcher.LightProbeSwitcher = new LightProbeSwitcher { BakedProbes = probes };
		switcher.MaterialSwitcher = new MaterialSwitcher
		{
			Renderers = new[] { new MaterialSwitcher.MaterialGroup { ToSwitch = new Renderer[] { wall }, SwitchMaterials = wallMaterials } },
			Lights = new[] { new MaterialSwitcher.LightGroup { ToSwitch = new[] { lamp }, SwitchColors = new[]
			{
				new MaterialSwitcher.LightSetting { Color = Color.white, Intensity = 1f },
				new MaterialSwitcher.LightSetting { Color = Color.blue, Intensity = 0.3f },
			} } },
		};
		go.SetActive(true);
		Engine.Step();

		switcher.ApplySwitch(1);
		// The chosen scenario's lightmap takes the first lightmap slot.
		Assert.Same(lightmaps[1], LightmapSettings.lightmaps[0].lightmapFar);
		Assert.Equal(Probes(1000f), LightmapSettings.lightProbes.bakedProbes);
		Assert.Same(wallMaterials[1], wall.sharedMaterial);
		Assert.Equal(Color.blue, lamp.color);
		Assert.Equal(0.3f, lamp.intensity);

		go.SetActive(false);
		// After disabling, the expected probes are Probes(0f), the set of scenario 0, which index
		// 0 selected when the switcher was enabled.
		Assert.Equal(Probes(0f), LightmapSettings.lightProbes.bakedProbes);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SurfacesAnimateEachFrame()
	{
		// a flipbook on the second material of a screen, two frames a second
		MeshRenderer screen = new GameObject("Screen").AddComponent<MeshRenderer>();
		screen.sharedMaterials = new[] { MiscScene.NewMaterial("Frame"), MiscScene.NewMaterial("Picture") };
		TextureSwitcher flipbook = screen.gameObject.AddComponent<TextureSwitcher>();
		flipbook.m_applyTo = screen;
		// Only the second material gets the flipbook; the first must keep no _MainTex, as asserted
		// below.
		flipbook.m_index = 1;
		flipbook.m_frequency = 2f;
		flipbook.m_textures = new[] { new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8) };

		// a wobbling sprite: its top corners circle around their place, the bottom ones stay
		GameObject sprite = new GameObject("Sprite");
		SpriteVertexAnim wobble = sprite.AddComponent<SpriteVertexAnim>();
		wobble._material = MiscScene.NewMaterial("Sprite");
		wobble._texture = new Texture2D(64, 64);

		// a shelf whose mesh gets one vertex colour, then another when asked
		GameObject shelf = new GameObject("Shelf");
		// The mesh needs vertices: with none, colors32 would be empty and Assert.All would pass
		// without checking a colour.
		shelf.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3] };
		VertexColorAttributer colorer = shelf.AddComponent<VertexColorAttributer>();
		colorer.VertexColor = Color.red;

		// a panel that keeps its place in front of the head
		GameObject panel = new GameObject("Panel");
		RectTransform panelTransform = panel.AddComponent<RectTransform>();
		panelTransform.localPosition = new Vector3(0f, 0f, 2f);
		GameObject head = new GameObject("Head");
		CameraUIPositionner follower = panel.AddComponent<CameraUIPositionner>();
		follower.m_refTransform = head.transform;
		follower.m_myTransform = panelTransform;

		Engine.RunSeconds(1.1f);
		// The head turns after the run, so a single step must be enough for the panel to follow. A
		// 90 degree turn about y moves (0, 0, 2) to (2, 0, 0).
		head.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.Step();

		Assert.Same(flipbook.m_textures[1], screen.sharedMaterials[1].GetTexture("_MainTex"));
		Assert.Null(screen.sharedMaterials[0].GetTexture("_MainTex"));

		Vector3[] corners = sprite.GetComponent<MeshFilter>().sharedMesh.vertices;
		// The top-left corner circles with radius 1 around (-1, 1), using Time.time as the angle.
		// Corner 3, at the bottom, stays at (1, -1).
		Assert.True(Vector3.Distance(new Vector3(-1f + Mathf.Cos(Time.time), 1f + Mathf.Sin(Time.time), 0f), corners[0]) < 1e-4f);
		Assert.Equal(new Vector3(1f, -1f, 0f), corners[3]);
		Assert.Same(wobble._texture, sprite.GetComponent<Renderer>().sharedMaterial.mainTexture);

		Assert.All(shelf.GetComponent<MeshFilter>().sharedMesh.colors32, c => Assert.Equal((Color32)Color.red, c));
		colorer.VertexColor = Color.green;
		colorer.AttributeColor = true;
		Engine.Step();
		Assert.All(shelf.GetComponent<MeshFilter>().sharedMesh.colors32, c => Assert.Equal((Color32)Color.green, c));
		// AttributeColor is a one-shot request, cleared once the colour is applied.
		Assert.False(colorer.AttributeColor);

		Assert.True(Vector3.Distance(new Vector3(2f, 0f, 0f), panelTransform.localPosition) < 1e-4f);
		Assert.True(Quaternion.Angle(head.transform.rotation, panelTransform.rotation) < 0.1f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnimTesterMixesLayersFromTheHeadRoll()
	{
		Scenes.BuildRig();
		GameObject rabbid = new GameObject("Rabbid");
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		// Layer 0 has Idle; layer 1, "Tilt", has Idle and TiltLeft; layer 2, "Straight", has no
		// state and is only weighted.
		controller.AddState("Idle", 1f, true);
		controller.AddLayer("Tilt");
		controller.AddState("Idle", 1f, true, 1);
		controller.AddState("TiltLeft", 1f, false, 1);
		controller.AddLayer("Straight");
		Animator animator = rabbid.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;

		TestableAnimation tilt = new TestableAnimation { m_clipName = "TiltLeft", m_layerIndex = 1, m_threshold = 0.01f };
		// The hash has to be that of the state name "TiltLeft" added on layer 1, or the tester
		// cannot find the state.
		Scenes.Set(tilt, "m_clipHash", Animator.StringToHash("TiltLeft"));
		AnimTester tester = rabbid.AddComponent<AnimTester>();
		tester.m_animations = new[] { tilt };
		// The two curves are mirrored, so at a percent p layer 1 weighs p and layer 2 weighs 1 -
		// p. At 0.25 that gives 0.25 and 0.75, as asserted below.
		tester.m_weights = new FunctionWeights
		{
			m_layerWeights = new[]
			{
				new LayerWeight { m_targetLayers = new[] { 1 }, m_weightCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f) },
				new LayerWeight { m_targetLayers = new[] { 2 }, m_weightCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f) },
			},
		};
		Scenes.Set(tester, "m_anim", animator);
		rabbid.AddComponent<TestTilt>().m_animTester = tester;

		// the player leans the head 30 degrees to the left: the right ear goes up by half
		MiscScene.Head.localRotation = Quaternion.Euler(0f, 0f, 30f);
		Engine.RunFrames(3);

		Assert.Equal(0.25f, tilt.m_animPercent, 3);
		Assert.True(MiscScene.IsIn(animator, "TiltLeft", 1));
		// The range allows the clip's normalized time to be up to 0.02 past the percent.
		Assert.InRange(animator.GetCurrentAnimatorStateInfo(1).normalizedTime, 0.25f, 0.27f);
		Assert.Equal(0.25f, animator.GetLayerWeight(1), 3);
		Assert.Equal(0.75f, animator.GetLayerWeight(2), 3);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Array.Find returns null when no target is active, so Shown(game) != null means a question is
	/// on.
	/// </summary>
	static YesNoTarget Shown(YesNoMiniGame _game)
	{
		return System.Array.Find(_game.Targets, t => t.gameObject.activeSelf);
	}

	[Fact]
	public void NodQuizTeachesYesAndNoThenCountsAnswersUntilTheLastLifeIsLost()
	{
		Scenes.BuildRig();
		YesNoMiniGame game = MiscScene.Quiz();
		game.gameObject.SetActive(true);

		Assert.True(Engine.RunUntil(() => game.tutoMeshText.text == "Nod to say yes", 2f));
		Assert.True(game.TutoSphere.activeSelf);
		Engine.RunSeconds(1f);
		MiscScene.Nod();
		Assert.True(Engine.RunUntil(() => game.tutoAnswerMeshText.text == "Oui !", 1f));
		Assert.True(Engine.RunUntil(() => game.tutoMeshText.text == "Shake to say no", 3f));
		Engine.RunSeconds(1f);
		MiscScene.Shake();
		Assert.Equal("Non !", game.tutoAnswerMeshText.text);

		// a target asks for a yes (green sphere) or a no (red cube): the player looks at it and answers
		Assert.True(Engine.RunUntil(() => Shown(game) != null, 3f));
		Assert.False(game.TutoGo.activeSelf);
		// The questions start with one life.
		Assert.Equal("\u2665 x 1", game.HeartsText.text);
		YesNoTarget target = Shown(game);
		MiscScene.LookAt(target.gameObject);
		Engine.RunSeconds(0.5f);
		// The answer has to match the target: a nod for the green sphere, a shake otherwise.
		if (target.GreenSphere.activeSelf)
		{
			MiscScene.Nod();
		}
		else
		{
			MiscScene.Shake();
		}
		Assert.Equal(1, game.AnsweredQuestions);
		Assert.Equal("Score : 1", game.ScoreTextUI.text);
		Assert.True(Engine.RunUntil(() => !target.gameObject.activeSelf, 2f));

		// the next target(s) are left unanswered: their time runs out and takes the last life (two at once go below 0)
		Assert.True(Engine.RunUntil(() => Shown(game) != null, 1f));
		Assert.True(Engine.RunUntil(() => game.GameOver.activeSelf, 8f));
		// Substring(4) skips the heart, space, "x" and space, leaving the count. The count can go
		// negative when two targets expire together, hence <= 0 rather than == 0.
		Assert.True(int.Parse(game.HeartsText.text.Substring(4)) <= 0);
		Assert.False(game.Instructions.activeSelf);

		// back (cancel) leaves the quiz for what it was started from
		game.ToEnableOnCancel = new GameObject("Menu");
		game.ToEnableOnCancel.SetActive(false);
		PlayerInput.Back();
		Assert.False(game.gameObject.activeSelf);
		Assert.True(game.ToEnableOnCancel.activeSelf);
		Assert.All(game.Targets, t => Assert.False(t.gameObject.activeSelf));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NoStepOfTheTutorialGoesOnAfterItsTimeWithoutAShake()
	{
		Scenes.BuildRig();
		YesNoMiniGame game = MiscScene.Quiz();
		// Only the "no" step is kept, and no shake is made at all.
		game.Tutos = new[] { game.Tutos[1] };
		game.gameObject.SetActive(true);

		Assert.True(Engine.RunUntil(() => game.tutoMeshText.text == "Shake to say no", 2f));
		Engine.RunSeconds(1f);
		// The answer shows once the step's time runs out, without a gesture.
		Assert.True(Engine.RunUntil(() => game.tutoAnswerMeshText.text == "Non !", 2f));
		Assert.False(game.TutoGo.activeSelf);
	}

	[Fact]
	public void GazeRabbidsTurnToTheLookAndTheRemoteSnapsAPlugAndOpensADoor()
	{
		Scenes.BuildRig();
		new GameObject("YesNoRecognizer").AddComponent<YesNoRecognizer>();
		RabbidControllerG rabbid = MiscScene.GazeRabbid<RabbidControllerG>("Rabbid", new Vector3(-2f, 1.6f, 3f));
		RabbidControllerNurse nurse = MiscScene.GazeRabbid<RabbidControllerNurse>("Nurse", new Vector3(2f, 1.6f, 3f));

		// looked at for half a second, the rabbid turns to the player; looked away from, it turns back
		MiscScene.LookAt(rabbid.gameObject);
		// 0.6 s leaves a margin over the half second of gaze the rabbid needs.
		Engine.RunSeconds(0.6f);
		Assert.True(rabbid.m_animator.GetBool("Looked"));
		Assert.True(MiscScene.IsIn(rabbid.m_animator, "Looking"));
		MiscScene.LookAt(nurse.gameObject);
		Engine.RunSeconds(0.6f);
		Assert.False(rabbid.m_animator.GetBool("Looked"));
		Assert.True(MiscScene.IsIn(rabbid.m_animator, "Idle"));

		// the nurse turns at once, and nods back to the player's nod
		Assert.True(MiscScene.IsIn(nurse.m_animator, "Looking"));
		MiscScene.Nod();
		Assert.True(MiscScene.IsIn(nurse.m_animator, "Yes"));

		// a plug held in the hand: touching the pad while the remote points at the socket lights it, letting go snaps it
		MiscScene.LookAt(rabbid.gameObject);
		SnappingObject plug = MiscScene.Plug(new Vector3(0.4f, 1.1f, 1.5f));
		plug.Catch();
		GvrController.SetTouch(new Vector2(0.5f, 0.5f));
		Assert.True(PlayerInput.PointAt(plug.m_snapItem.gameObject));
		Engine.RunFrames(2);
		Assert.Same(plug.m_snapHighLight, plug.m_snapRenderer.sharedMaterial);
		Assert.False(plug.snapped);
		GvrController.ReleaseTouch();
		Engine.RunFrames(2);
		Assert.True(plug.snapped);
		// A snapped plug leaves the hand: it has no parent and takes the socket's pose.
		Assert.Null(plug.transform.parent);
		Assert.Equal(plug.SnapPosition.position, plug.transform.position);
		Assert.True(Quaternion.Angle(plug.SnapPosition.rotation, plug.transform.rotation) < 0.1f);
		Assert.False(plug.orientator.enabled);

		// caught again and let go (Uncatch) while the remote still points at the socket: the released plug does not snap,
		// caught once more it does
		plug.Catch();
		// Released while the remote still points at the socket, the plug must not snap; only a
		// catch brings the snap back.
		plug.Uncatch();
		Engine.RunFrames(2);
		Assert.False(plug.snapped);
		plug.Catch();
		Engine.RunFrames(2);
		Assert.True(plug.snapped);

		// the door button: outlined when pointed at, clicked it opens the door, which closes 10 s later
		DoorOpening door = MiscScene.Door(new Vector3(-0.6f, 1.1f, 1.5f));
		// One step so the door's setup runs before it is pointed at.
		Engine.Step();
		MeshRenderer button = door.GetComponent<MeshRenderer>();
		Assert.True(PlayerInput.PointAt(door.gameObject));
		Assert.Equal("Outline", button.sharedMaterial.shader.name);
		PlayerInput.Click();
		Assert.Equal("Standard", button.sharedMaterial.shader.name);
		Assert.True(MiscScene.IsIn(door.GetComponent<Animator>(), "Press"));
		Assert.True(MiscScene.IsIn(door.m_doorAnimator, "Open"));
		Engine.RunSeconds(10f);
		Assert.True(MiscScene.IsIn(door.m_doorAnimator, "Close"));
		Assert.Empty(Engine.exceptions);
	}
}
