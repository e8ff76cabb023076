/*
 * Asset holding mall timing, speed and distance settings. The four Vector2 ranges are exposed as
 * properties that return a fresh Random.Range draw between x and y on every read, while the float
 * settings are returned as stored.
 */
using UnityEngine;

/// <summary>
/// Adds a MallConfig entry under MallMiniGame in the asset creation menu.
/// </summary>
[CreateAssetMenu(fileName = "MallConfig", menuName = "MallMiniGame/MallConfig")]
public class MallConfig : ScriptableObject
{
	[SerializeField]
	private Vector2 randomStayPOI;

	[SerializeField]
	private Vector2 randomStayBackInTheScene;

	[SerializeField]
	private Vector2 randomTimeStealIngredient;

	[SerializeField]
	private Vector2 randomSpeed;

	[SerializeField]
	private float tauntingThePlayer;

	[SerializeField]
	private float speedGoBack;

	[SerializeField]
	private float speedGoBackEndGame;

	[SerializeField]
	private float speedEatingIngredient;

	[SerializeField]
	private float teleporterNotUseReminderTime;

	[SerializeField]
	private float minDistancePlayIndicationTutorial;

	[SerializeField]
	private float delaySentencePlungersNotOnRabbids;


	/// <summary>
	/// Each read draws anew; with randomStayPOI = (2, 5), two reads might give 3.7 and 2.1. Keep
	/// the value in a local if the same draw is needed twice.
	/// </summary>
	public float RandomStayPOI { get { return Random.Range(randomStayPOI.x, randomStayPOI.y); } }
	public float RandomStayBackInTheScene { get { return Random.Range(randomStayBackInTheScene.x, randomStayBackInTheScene.y); } }
	public float RandomTimeStealIngredient { get { return Random.Range(randomTimeStealIngredient.x, randomTimeStealIngredient.y); } }
	public float RandomSpeed {get { return Random.Range(randomSpeed.x, randomSpeed.y); } }

	/// <summary>
	/// Fixed values are returned unchanged; Mall uses MinDistancePlayIndicationTutorial and
	/// DelaySentencePlungersNotOnRabbids, and the reminder timer reads
	/// TeleporterNotUseReminderTime.
	/// </summary>
	public float TauntingThePlayer { get { return tauntingThePlayer; } }
	public float SpeedGoBack { get { return speedGoBack; } }
	public float SpeedGoBackEndGame { get { return speedGoBackEndGame; } }
	public float SpeedEatingIngredient { get { return speedEatingIngredient; } }
	public float TeleporterNotUseReminderTime { get { return teleporterNotUseReminderTime; } }
	public float MinDistancePlayIndicationTutorial { get { return minDistancePlayIndicationTutorial; } }
	public float DelaySentencePlungersNotOnRabbids { get { return delaySentencePlungersNotOnRabbids; } }
}
