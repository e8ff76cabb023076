using UnityEngine;

// The medal won at the end of a mini game: one object per medal, indexed by UI_ScorePoints.eScoreMedals
// (bronze, silver, gold); showing one hides the others, and the synthetic voice congratulates the player on it
// (Tuto_Common_SYN_155, 156, 157: the Stadium waits for the end of that line to start the final dance).
public class UI_Medal : MonoBehaviour
{
	public GameObject[] m_medals;

	public void ShowMedal(UI_ScorePoints.eScoreMedals _medal, bool _show)
	{
		for (int i = 0; i < m_medals.Length; i++)
		{
			m_medals[i].SetActive(_show && i == (int)_medal);
		}
		if (_show)
		{
			// Relies on SYN_155, 156 and 157 following each other in tutorialID in bronze, silver,
			// gold order.
			TutorialManager.Instance.PlayTutorial(tutorialID.Tuto_Common_SYN_155 + (int)_medal);
		}
	}
}
