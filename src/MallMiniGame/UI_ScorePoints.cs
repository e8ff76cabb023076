using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// The row of score points of a mini game (surgery, organ, mall checklist), one icon per action to do.
// Each point shows its status by its colour: still to do, success, error (a wrong try on it), mall error (lost);
// the current point is shown bigger.
// The games either go along the row (ReadyNext, AddSuccess, AddError) or set each point (Set...Index).
// The medal goes by the points won cleanly (successes less errors) out of the points available:
// all of them gold, at least 3 in 5 silver, else bronze.
public class UI_ScorePoints : MonoBehaviour
{
	public enum eScoreMedals
	{
		ScoreMedalsNone = -1,
		ScoreMedalsBronze,
		ScoreMedalsSilver,
		ScoreMedalsGold
	}

	public enum eBlinkMode
	{
		BlinkMode_Warning
	}

	private enum ePointStatus
	{
		Default,
		Success,
		Error,
		MallError
	}

	public static UI_ScorePoints Instance;

	public UI_Medal m_UI_Medal;

	// first icon of the row; the others are copies of it, m_pointSpacing apart
	public Image m_pointTemplate;
	public Vector3 m_pointSpacing = new Vector3(0.1f, 0f, 0f);
	public float m_currentScale = 1.3f;

	public Color m_defaultColor = Color.grey;
	public Color m_successColor = Color.green;
	public Color m_errorColor = Color.red;
	public Color m_mallErrorColor = Color.black;
	public Color m_warningColor = Color.yellow;
	public float m_blinkPeriod = 0.25f;

	private List<Image> m_points = new List<Image>();
	/// <summary>
	/// These arrays are empty until SetScoreMax, so the index calls fail before it.
	/// </summary>
	private ePointStatus[] m_status = new ePointStatus[0];
	private Coroutine[] m_blinks = new Coroutine[0];
	private bool[] m_stopBlinkAsked = new bool[0];
	private int m_currentIndex = -1;
	private int m_errorCount = 0;
	private Vector3 m_pointScale = Vector3.one;

	public int PointAvailable
	{
		get { return m_status.Length; }
	}

	public int PointCompleted
	{
		get
		{
			int count = 0;
			for (int i = 0; i < m_status.Length; i++)
			{
				if (m_status[i] == ePointStatus.Success)
				{
					count++;
				}
			}
			return count;
		}
	}

	private void Awake()
	{
		Instance = this;
		if (m_pointTemplate != null)
		{
			m_pointScale = m_pointTemplate.transform.localScale;
			// The template itself is point 0.
			m_points.Add(m_pointTemplate);
		}
	}

	// _readyFirst: the first point is made current at once
	public void SetScoreMax(int _max, bool _readyFirst = false)
	{
		// Running blinks are stopped first, since they would otherwise read and write the arrays
		// replaced below.
		for (int i = 0; i < m_blinks.Length; i++)
		{
			if (m_blinks[i] != null)
			{
				StopCoroutine(m_blinks[i]);
			}
		}

		// Points are only ever added; when _max shrinks, the extra ones are hidden. Point n sits n
		// spacings from the template, so point 3 is at +(0.3, 0, 0) by default.
		while (m_points.Count < _max)
		{
			Image point = Instantiate(m_pointTemplate);
			point.transform.SetParent(m_pointTemplate.transform.parent, false);
			point.transform.localPosition = m_pointTemplate.transform.localPosition + m_pointSpacing * m_points.Count;
			point.transform.localRotation = m_pointTemplate.transform.localRotation;
			m_points.Add(point);
		}
		for (int i = 0; i < m_points.Count; i++)
		{
			m_points[i].gameObject.SetActive(i < _max);
		}

		m_status = new ePointStatus[_max];
		m_blinks = new Coroutine[_max];
		m_stopBlinkAsked = new bool[_max];
		m_errorCount = 0;
		// Every status goes back to Default and no point is current.
		m_currentIndex = -1;

		for (int i = 0; i < _max; i++)
		{
			ShowPoint(i);
		}

		if (_readyFirst)
		{
			ReadyNext();
		}
	}

	// the first point not won yet becomes the current one
	public void ReadyNext()
	{
		int next = -1;
		for (int i = 0; i < m_status.Length; i++)
		{
			if (m_status[i] != ePointStatus.Success)
			{
				next = i;
				break;
			}
		}
		SetCurrentIndex(next);
	}

	public void AddSuccess()
	{
		if (m_currentIndex < 0)
		{
			return;
		}
		SetStatus(m_currentIndex, ePointStatus.Success);
		ReadyNext();
	}

	public void AddError()
	{
		// Errors are counted even without a current point. They stay counted for the medal after
		// the point is won.
		m_errorCount++;
		if (m_currentIndex >= 0)
		{
			SetStatus(m_currentIndex, ePointStatus.Error);
		}
	}

	public void SetCurrentIndex(int _index)
	{
		int previous = m_currentIndex;
		// Any index out of range clears the current point.
		m_currentIndex = (_index >= 0 && _index < m_status.Length) ? _index : -1;
		if (previous >= 0 && previous < m_status.Length)
		{
			ShowPoint(previous);
		}
		if (m_currentIndex >= 0)
		{
			ShowPoint(m_currentIndex);
		}
	}

	public void SetSuccessIndex(int _index)
	{
		SetStatus(_index, ePointStatus.Success);
	}

	public void SetDefaultStatusForIndex(int _index)
	{
		SetStatus(_index, ePointStatus.Default);
	}

	public void SetMallErrorIndex(int _index)
	{
		SetStatus(_index, ePointStatus.MallError);
	}

	public void StartBlinkingIndex(int _index, eBlinkMode _mode)
	{
		// Restarting replaces the running blink of that point.
		if (m_blinks[_index] != null)
		{
			StopCoroutine(m_blinks[_index]);
		}
		m_stopBlinkAsked[_index] = false;
		m_blinks[_index] = StartCoroutine(Blink(_index, BlinkColor(_mode)));
	}

	// _recovered: the point gets its status back, else it is lost (mall error);
	// _immediate: stops now, else at the end of the current blink
	public void StopBlinkingIndex(int _index, bool _recovered, bool _immediate)
	{
		if (!_recovered)
		{
			// Set directly, so a lost point stays lost even while its blink runs out.
			m_status[_index] = ePointStatus.MallError;
		}

		if (m_blinks[_index] == null)
		{
			ShowPoint(_index);
		}
		else if (_immediate)
		{
			StopCoroutine(m_blinks[_index]);
			m_blinks[_index] = null;
			ShowPoint(_index);
		}
		else
		{
			// The blink ends after its next return to the status colour.
			m_stopBlinkAsked[_index] = true;
		}
	}

	public eScoreMedals GetMedal()
	{
		int available = PointAvailable;
		if (available == 0)
		{
			return eScoreMedals.ScoreMedalsNone;
		}

		// Example: 5 points, 4 won and 1 error give 3 clean; 3 × 5 ≥ 5 × 3, so silver. Integer
		// products avoid rounding.
		int clean = Mathf.Max(PointCompleted - m_errorCount, 0);
		if (clean >= available)
		{
			return eScoreMedals.ScoreMedalsGold;
		}
		if (clean * 5 >= available * 3)
		{
			return eScoreMedals.ScoreMedalsSilver;
		}
		return eScoreMedals.ScoreMedalsBronze;
	}

	// _hidePoints: the row gives way to the medal
	public void ShowScoreMedal(bool _hidePoints = false)
	{
		eScoreMedals medal = GetMedal();
		if (m_UI_Medal != null && medal != eScoreMedals.ScoreMedalsNone)
		{
			m_UI_Medal.ShowMedal(medal, true);
		}

		if (_hidePoints)
		{
			for (int i = 0; i < m_points.Count; i++)
			{
				m_points[i].gameObject.SetActive(false);
			}
		}
	}

	private void SetStatus(int _index, ePointStatus _status)
	{
		m_status[_index] = _status;
		// While a point blinks, only its status changes; Blink shows it each cycle.
		if (m_blinks[_index] == null)
		{
			ShowPoint(_index);
		}
	}

	private void ShowPoint(int _index)
	{
		Image point = m_points[_index];
		point.color = StatusColor(m_status[_index]);
		point.transform.localScale = (_index == m_currentIndex) ? m_pointScale * m_currentScale : m_pointScale;
	}

	private Color StatusColor(ePointStatus _status)
	{
		switch (_status)
		{
			case ePointStatus.Success:
				return m_successColor;
			case ePointStatus.Error:
				return m_errorColor;
			case ePointStatus.MallError:
				return m_mallErrorColor;
			default:
				return m_defaultColor;
		}
	}

	private Color BlinkColor(eBlinkMode _mode)
	{
		return m_warningColor;
	}

	private IEnumerator Blink(int _index, Color _blinkColor)
	{
		while (true)
		{
			m_points[_index].color = _blinkColor;
			yield return Yielders.Get(m_blinkPeriod);

			m_points[_index].color = StatusColor(m_status[_index]);
			if (m_stopBlinkAsked[_index])
			{
				break;
			}
			yield return Yielders.Get(m_blinkPeriod);
		}
		// The flags are cleared before the redraw, so a new blink starts clean and the point gets
		// its current scale back.
		m_stopBlinkAsked[_index] = false;
		m_blinks[_index] = null;
		ShowPoint(_index);
	}
}
