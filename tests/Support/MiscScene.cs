using System;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Utils;

// What the misc prototypes' scenes hold (the nod quiz, the gaze rabbids) and the player's head, which the headset turns.
public static class MiscScene
{
	// ---- the player's head: the headset sets the camera's rotation each frame

	public static Transform Head
	{
		// Camera.main is null when no camera is tagged MainCamera.
		get { return Camera.main.transform; }
	}

	// Turns the head by the Euler angles the function gives for the time since the start, for _seconds.
	public static void MoveHead(Func<float, Vector3> _euler, float _seconds)
	{
		// The rotation is set before each step, so every frame sees it. There are about _seconds /
		// k_defaultDeltaTime steps.
		for (float t = 0f; t < _seconds; t += Engine.k_defaultDeltaTime)
		{
			Head.localRotation = Quaternion.Euler(_euler(t));
			Engine.Step();
		}
	}

	// Three nods (pitch) or three shakes (yaw) of 8 degrees around the yaw the head has, in 1.2 s.
	public static void Nod()
	{
		// The yaw is read once, so the motion is around where the head pointed at the start.
		float yaw = Head.localEulerAngles.y;
		// sin(t·5π) has a 0.4 s period, so 1.2 s is three full cycles. At t = 0.1 the pitch is
		// +8°.
		MoveHead(t => new Vector3(8f * Mathf.Sin(t * 5f * Mathf.PI), yaw, 0f), 1.2f);
	}

	public static void Shake()
	{
		float yaw = Head.localEulerAngles.y;
		MoveHead(t => new Vector3(0f, yaw + 8f * Mathf.Sin(t * 5f * Mathf.PI), 0f), 1.2f);
	}

	public static void LookAt(GameObject _target)
	{
		// This sets the world rotation, not the local one, and one step lets the frame see it.
		Head.rotation = Quaternion.LookRotation(_target.transform.position - Head.position);
		Engine.Step();
	}

	// An object the camera's ray (gaze) selects.
	public static VRInteractiveItem GazeItem(GameObject _go)
	{
		// The gaze ray needs a collider to hit: 1 × 1 m, 0.1 m deep.
		_go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		VRInteractiveItem item = _go.AddComponent<VRInteractiveItem>();
		item.m_raycastInput = RaycastManager.RaycastInput.Camera;
		return item;
	}

	public static Material NewMaterial(string _name)
	{
		return new Material(Shader.Find("Standard")) { name = _name };
	}

	// ---- the nod quiz: a recognizer on the head, three targets around the player, a tutorial of a nod then a shake

	public static YesNoMiniGame Quiz()
	{
		new GameObject("YesNoRecognizer").AddComponent<YesNoRecognizer>();
		GameObject root = new GameObject("YesNoMiniGame");
		// Components added to an inactive object wake only on activation, so the fields are all
		// set first. The game is returned inactive.
		root.SetActive(false);
		YesNoMiniGame game = root.AddComponent<YesNoMiniGame>();
		game.input = VRInput.Instance;
		game.HeartsText = root.AddComponent<Text>();
		game.ScoreTextUI = Scenes.Child("ScoreUI", root).AddComponent<Text>();
		game.ScoreText = Scenes.Child("Score", root).AddComponent<TextMesh>();
		game.Instructions = Scenes.Child("Instructions", root);
		game.GameOver = Scenes.Child("GameOver", root);
		game.TutoSphere = Scenes.Child("TutoSphere", root);
		game.TutoCube = Scenes.Child("TutoCube", root);
		game.TutoGo = Scenes.Child("Tuto", root);
		game.GameOver.SetActive(false);
		game.TutoSphere.SetActive(false);
		game.TutoCube.SetActive(false);
		game.tutoMeshText = Scenes.Child("Text", Scenes.Child("TutoPanel", game.TutoGo)).AddComponent<TextMesh>();
		game.tutoAnswerMeshText = Scenes.Child("Text", Scenes.Child("AnswerPanel", game.TutoGo)).AddComponent<TextMesh>();
		game.Tutos = new[]
		{
			new YesNoMiniGame.Tuto { text = "Nod to say yes", duration = 1f, waitType = HeadActionType.Yes, ToEnable = game.TutoSphere },
			new YesNoMiniGame.Tuto { text = "Shake to say no", duration = 1f, waitType = HeadActionType.No, ToEnable = game.TutoCube },
		};
		// Flat curves give a 5 s question and 4 s to answer at any time from 0 to 10.
		game.QuestionDuration = AnimationCurve.Linear(0f, 5f, 10f, 5f);
		game.TimeToAnswerOverTime = AnimationCurve.Linear(0f, 4f, 10f, 4f);
		game.MaxLifePoints = 1;
		game.Targets = new YesNoTarget[3];
		for (int i = 0; i < 3; i++)
		{
			// The targets are 3 m out at head height 1.6 m, turned -40°, 0° and +40° for i = 0, 1,
			// 2.
			GameObject go = Scenes.Child("Target" + i, root, Quaternion.Euler(0f, 40f * (i - 1), 0f) * new Vector3(0f, 1.6f, 3f));
			go.SetActive(false);
			YesNoTarget target = go.AddComponent<YesNoTarget>();
			target.index = i;
			target.game = game;
			target.item = GazeItem(go);
			target.timer = Scenes.Child("Timer", go).AddComponent<TextMesh>();
			target.result = Scenes.Child("Result", go).AddComponent<TextMesh>();
			target.rendererToApply = go.AddComponent<MeshRenderer>();
			target.NormalMtl = NewMaterial("Normal");
			target.HighlightMtl = NewMaterial("Highlight");
			target.FaultMtl = NewMaterial("Fault");
			target.Counter = Scenes.Child("Counter", go);
			target.ResultParent = Scenes.Child("ResultParent", go);
			target.GreenSphere = Scenes.Child("GreenSphere", go);
			target.GreenSphere.SetActive(false);
			target.RedCube = Scenes.Child("RedCube", go);
			target.RedCube.SetActive(false);
			game.Targets[i] = target;
		}
		return game;
	}

	// A rabbid's animator: looked at, it turns to the player (Looked) and nods or shakes its head back (Yes, No).
	public static Animator RabbidAnimator(GameObject _go)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		foreach (string trigger in new[] { "LookAt", "LeaveLook", "Yes", "No", "Click" })
		{
			controller.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
		}
		controller.AddParameter("Looked", AnimatorControllerParameterType.Bool);
		controller.AddState("Idle", 1f, true);
		controller.AddState("Looking", 1f, true);
		controller.AddState("Yes", 1f);
		controller.AddState("No", 1f);
		// Only the Looked bool moves between Idle and Looking. The Yes and No triggers act only
		// from Looking. LookAt, LeaveLook and Click drive no transition here.
		controller.AddTransition("Idle", "Looking").AddCondition(AnimatorConditionMode.If, 0f, "Looked");
		controller.AddTransition("Looking", "Idle").AddCondition(AnimatorConditionMode.IfNot, 0f, "Looked");
		controller.AddTransition("Looking", "Yes").AddCondition(AnimatorConditionMode.If, 0f, "Yes");
		controller.AddTransition("Looking", "No").AddCondition(AnimatorConditionMode.If, 0f, "No");
		// After one normalized play Yes and No return to Looking.
		controller.AddTransition("Yes", "Looking").SetExitTime(1f);
		controller.AddTransition("No", "Looking").SetExitTime(1f);
		Animator animator = _go.AddComponent<Animator>();
		animator.runtimeAnimatorController = controller;
		return animator;
	}

	public static bool IsIn(Animator _animator, string _state, int _layer = 0)
	{
		// This reads the current state only. During a transition it still names the source state.
		return _animator.GetCurrentAnimatorStateInfo(_layer).IsName(_state);
	}

	// ---- gaze and snap prototypes

	// A rabbid the player's gaze selects; the controller (RabbidControllerG or Nurse) gets its fields as the scene sets them.
	public static T GazeRabbid<T>(string _name, Vector3 _position) where T : MonoBehaviour
	{
		GameObject go = new GameObject(_name);
		go.transform.position = _position;
		// The object stays inactive until its fields are set by name, so the controller's Awake
		// and OnEnable see them.
		go.SetActive(false);
		Animator animator = RabbidAnimator(go);
		VRInteractiveItem item = GazeItem(go);
		T controller = go.AddComponent<T>();
		Scenes.Set(controller, "m_animator", animator);
		Scenes.Set(controller, "m_item", item);
		Scenes.Set(controller, "m_cameraPos", Head);
		go.SetActive(true);
		return controller;
	}

	// A socket the remote points at, and a plug, held in the hand, that snaps into it by its up axis.
	public static SnappingObject Plug(Vector3 _socketPosition)
	{
		GameObject socket = new GameObject("Socket");
		socket.transform.position = _socketPosition;
		socket.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		// Socket and plug stay inactive until the SnappingObject is wired, then the socket is
		// activated first.
		socket.SetActive(false);
		GameObject plug = new GameObject("Plug");
		plug.SetActive(false);
		SnappingObject snapping = plug.AddComponent<SnappingObject>();
		snapping.m_snapItem = socket.AddComponent<VRInteractiveItem>();
		snapping.m_snapRenderer = socket.AddComponent<MeshRenderer>();
		snapping.m_snapNormal = NewMaterial("SocketNormal");
		snapping.m_snapHighLight = NewMaterial("SocketHighlight");
		// The socket starts with its normal material.
		snapping.m_snapRenderer.sharedMaterial = snapping.m_snapNormal;
		snapping.SnapPosition = Scenes.Child("SnapPosition", socket).transform;
		snapping.SnapPosition.localRotation = Quaternion.Euler(0f, 30f, 0f);
		snapping.CatchPosition = RaycastManager.Instance.m_remoteTransform;
		snapping.orientator = plug.AddComponent<ControllerOrientation>();
		snapping.values = new AnimationCurve();
		snapping.dir = Extensions.Direction.Up;
		snapping.m_minDistance = 2f;
		socket.SetActive(true);
		plug.SetActive(true);
		return snapping;
	}

	// A button (pressed by its own animator) that opens a door (its animator) for a while.
	public static DoorOpening Door(Vector3 _buttonPosition)
	{
		GameObject button = new GameObject("DoorButton");
		button.transform.position = _buttonPosition;
		button.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
		button.AddComponent<VRInteractiveItem>();
		button.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("Button");
		// The animator's state names must match m_buttonAnim, m_doorOpeningAnim and
		// m_doorClosingAnim below.
		button.AddComponent<Animator>().runtimeAnimatorController = Controller("Idle", "Press");
		DoorOpening opening = button.AddComponent<DoorOpening>();
		opening.m_buttonAnim = "Press";
		opening.m_doorOpeningAnim = "Open";
		opening.m_doorClosingAnim = "Close";
		opening.m_defaultShader = Shader.Find("Standard");
		opening.m_outlineShader = Shader.Find("Outline");
		opening.m_doorAnimator = new GameObject("Door").AddComponent<Animator>();
		opening.m_doorAnimator.runtimeAnimatorController = Controller("Closed", "Open", "Close");
		return opening;
	}

	static RuntimeAnimatorController Controller(params string[] _states)
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		foreach (string state in _states)
		{
			controller.AddState(state, 1f);
		}
		return controller;
	}
}
