using UnityEngine;

// The medal won at the end of a mini game: one object per medal, indexed by UI_ScorePoints.eScoreMedals
// (bronze, silver, gold); showing one hides the others.
public class UI_Medal : MonoBehaviour
{
	public GameObject[] m_medals;

	public void ShowMedal(UI_ScorePoints.eScoreMedals _medal, bool _show)
	{
		for (int i = 0; i < m_medals.Length; i++)
		{
			m_medals[i].SetActive(_show && i == (int)_medal);
		}
	}
}
