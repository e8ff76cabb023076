/*
 * A gaze target in the yes/no mini-game. After StartTarget it randomly shows a green sphere (which
 * expects yes) or a red cube (which expects no) and counts down the game's chrono duration.
 * Outside callers invoke Yes or No: a matching answer increments the score and deactivates the
 * target after TimeToWait. A wrong answer or a timeout shows FaultMtl for TimeToWait, then
 * deactivates it and calls game.BadAnswer. Looking at the target reports its index to the game,
 * and OnDisable lowers game.TargetCount each time the target is deactivated.
 */
using System.Collections;
using UnityEngine;
using VRStandardAssets.Utils;

public class YesNoTarget : MonoBehaviour
{
    public const float TimeToWait = 1f;

    public VRInteractiveItem item;
    public TextMesh timer;
    public TextMesh result;
    public YesNoMiniGame game;
    public MeshRenderer rendererToApply;
    public Material HighlightMtl;
    public Material NormalMtl;
    public Material FaultMtl;
    public GameObject Counter;
    public GameObject ResultParent;
    public GameObject GreenSphere;
    public GameObject RedCube;

    public bool Focused = false;
    public int index = 0;

    bool m_over = false;
    /// <summary>
    /// Stays true from enable until Starting, so Yes and No calls before the target starts are
    /// ignored.
    /// </summary>
    bool m_locked = true;
    Coroutine ChronoCoroutine;
    /// <summary>
    /// Set while WinCoroutine runs; it blocks further answers and makes Chrono stop at its next
    /// tick.
    /// </summary>
    bool m_answered = false;
    bool m_needYes;
    float m_timer;

    protected virtual void OnEnable()
    {
        item.OnOver += OnOverCallback;// handle the mouse looking at this object
        item.OnOut += OnOutCallback;// hande the mouse looking away from this object

        if (ChronoCoroutine != null)
        {
            StopCoroutine(ChronoCoroutine);
        }

        // Each enable resets the state so a reused target starts fresh. Clear runs while
        // m_answered is false, so the result text is wiped.
        m_timer = 0;
        m_answered = false;
        m_over = false;
        Clear();
        m_locked = true;
        Counter.SetActive(false);
        ResultParent.SetActive(false);
        rendererToApply.material = HighlightMtl;
    }

    protected virtual void OnDisable()
    {
        item.OnOver -= OnOverCallback;// handle the mouse looking at this object
        item.OnOut -= OnOutCallback;// hande the mouse looking away from this object

        GreenSphere.SetActive(false);
        RedCube.SetActive(false);

        m_locked = true;
        if (ChronoCoroutine != null)
        {
            StopCoroutine(ChronoCoroutine);
        }
        m_timer = 0;
        rendererToApply.material = NormalMtl;

        // Runs on every deactivation, including those from FaultCor and WinCoroutine.
        game.TargetCount--;
        game.OnTargetDisable();
    }

    void OnOverCallback()
    {
        game.CurrentTextIndex = this.index;
        Focused = true;
        // Only the first gaze after an enable clears the recognizer's history; later gazes only
        // update focus and the text index.
        if (m_over)
        {
            return;
        }
        YesNoRecognizer.Instance.ClearValues();
        m_over = true;
    }

    public void StartTarget()
    {
        timer.text = string.Empty;
        Starting();
    }

    void OnOutCallback()
    {
        game.CurrentTextIndex = -1;
        Focused = false;
    }

    void Starting()
    {
        m_locked = false;
        // The integer Random.Range excludes its upper bound, so this picks 0 or 1 with equal
        // chance.
        m_needYes = Random.Range(0, 2) == 0;
        if (m_needYes)
        {
            GreenSphere.SetActive(true);
        }
        else
        {
            RedCube.SetActive(true);
        }
        ChronoCoroutine = StartCoroutine(Chrono());
        Counter.SetActive(true);
        ResultParent.SetActive(true);
    }

    IEnumerator Chrono()
    {
        m_timer = game.GetChronoDuration();
        timer.text = m_timer.ToString("0");
        // Decrements once per second. For a duration of 5 the timer shows 5, then 4 and so on down
        // to 0, then the loop exits and an unanswered target takes BadAnswer. An answer exits
        // early through yield break.
        while (m_timer > 0)
        {
            yield return Yielders.Get(TimeToWait);
            if (!m_answered && m_timer > 0)
            {
                m_timer--;
                timer.text = m_timer.ToString("0");
            }
            else
            {
                yield break;
            }
        }
        if (!m_answered)
        {
            BadAnswer();
        }
    }

    void BadAnswer()
    {
        StartCoroutine(FaultCor());
    }

    IEnumerator FaultCor()
    {
        rendererToApply.material = FaultMtl;
        yield return Yielders.Get(TimeToWait);
        rendererToApply.material = NormalMtl;
        gameObject.SetActive(false);
        game.BadAnswer();
    }

    public void Yes()
    {
        // Ignored once answered, before StartTarget, or while inactive.
        if (m_answered || m_locked || !gameObject.activeSelf)
        {
            return;
        }
        // The chosen word is shown before the check, so a wrong answer is displayed as well.
        result.text = "Oui";
        if (!m_needYes)
        {
            BadAnswer();
            return;
        }
        StartCoroutine(WinCoroutine());
    }

    public void Clear()
    {
        if (m_answered)
        {
            return;
        }
        result.text = string.Empty;
    }

    public void No()
    {
        if (m_answered || m_locked || !gameObject.activeSelf)
        {
            return;
        }
        result.text = "Non";
        if (m_needYes)
        {
            BadAnswer();
            return;
        }
        Debug.Log(gameObject.activeSelf + ", " + gameObject.activeInHierarchy);
        StartCoroutine(WinCoroutine());
    }

    /// <summary>
    /// Clears the shown answer unless one has already been accepted.
    /// </summary>
    public void YesAndNo()
    {
        if (m_answered)
        {
            return;
        }
        result.text = string.Empty;
    }

    IEnumerator WinCoroutine()
    {
        game.IncrementScore();
        m_answered = true;
        timer.text = string.Empty;
        yield return Yielders.Get(TimeToWait);
        m_answered = false;
        result.text = string.Empty;
        gameObject.SetActive(false);
    }
}
