/*
 * Runs a timed target challenge. Each frame, Update keeps one unhit PlungerTarget highlighted with
 * m_matToApply, restores m_oldMat when it moves on, and scores a point when the target's mb_hit is
 * set. The 60-second countdown starts only after the first hit. From then on, a target left unhit
 * for more than maxUpTime seconds is swapped for a new random one, and at zero the highlight is
 * removed and updates stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetHighlight : MonoBehaviour 
{
	private const float maxUpTime = 5f;

	public List<PlungerTarget> m_targetList;
	public Material m_matToApply;
	public Material m_oldMat;
	public TextMesh m_textMesh;
	public TextMesh m_timeMesh;

	private float m_challengeDuration = 60f;

	private PlungerTarget m_currentTarget = null;
	private float m_upTime = 0f;

	private int m_score = 0;
	private bool m_challengeStarted = false;
	private bool m_gameOver = false;

	private void Start()
	{
	}
	
	private void Update () 
	{
		if (m_gameOver) return;

		if (m_currentTarget == null || (m_upTime > maxUpTime && m_challengeStarted))
		{
			if (m_currentTarget)
				m_currentTarget.GetComponentInChildren<MeshRenderer>().material = m_oldMat;

			m_currentTarget = PickTarget();
			m_upTime = 0f;
		}

		if (m_currentTarget != null)
		{
			// Game over is checked only while a target is selected; once every target is hit,
			// PickTarget returns null and this branch is skipped.
			if (m_challengeDuration <= 0)
			{
				m_currentTarget.GetComponentInChildren<MeshRenderer>().material = m_oldMat;
				m_currentTarget = null;
				m_gameOver = true;
				m_timeMesh.text = "Game Over !";
			}
			else if (m_currentTarget.mb_hit)
			{
				// We reset target we hit
				m_currentTarget.GetComponentInChildren<MeshRenderer>().material = m_oldMat;
				++m_score;
				m_currentTarget = null;
				m_challengeStarted = true;
			}
			else
			{
				m_currentTarget.GetComponentInChildren<MeshRenderer>().material = m_matToApply;
			}
			m_upTime += Time.deltaTime;
		}

		if (!m_gameOver)
		{
			m_textMesh.text = "Score : " + m_score;
			m_timeMesh.text = "Time Left : " + (int)m_challengeDuration;
		}

		if (m_challengeStarted)
		{
			m_challengeDuration = Mathf.Max(0, m_challengeDuration - Time.deltaTime);
		}
	}

	private PlungerTarget PickTarget()
	{
		List<PlungerTarget> list = new List<PlungerTarget>();
		for (int i = 0; i < m_targetList.Count; i++)
		{
			if (!m_targetList[i].mb_hit)
				list.Add(m_targetList[i]);
		}

		if (list.Count > 0)
		{
			// Truncating a float in [0, Count - 0.0001] gives an index from 0 to Count - 1. For
			// example, with 3 candidates, values 0 to 2.9999 map to 0, 1 or 2.
			int nb = (int)Random.Range(0f, list.Count - 0.0001f);
			return list[nb];
		}
		return null;
	}
}
