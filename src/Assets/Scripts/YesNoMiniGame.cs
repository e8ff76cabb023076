/*
 * Runs a head-gesture quiz. Enabling starts a tutorial coroutine that shows each Tuto text and
 * waits for a nod or shake from YesNoRecognizer. It then sets lives and activates a random target.
 * IncrementScore, BadAnswer and OnTargetDisable are the entry points used during play.
 * OnTargetDisable picks the next one or two targets once TargetCount is back to zero. Lives
 * reaching zero start the game-over display. YesNoCurve is a fixed ten-slot ring of values.
 */
using UnityEngine;
using System;
using System.Collections;

using VRStandardAssets.Shooting;
using VRStandardAssets.Utils;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class YesNoMiniGame : MiniGameBehavior
{
    public YesNoTarget[] Targets;
    public Text HeartsText;
    public int CurrentTextIndex;

    public AnimationCurve QuestionDuration;
    public AnimationCurve TimeToAnswerOverTime;
    public int AnsweredQuestions;

    public GameObject Instructions;

    /// <summary>
    /// Prefix for the life counter, followed by the number: with 3 lives the text reads this prefix
    /// then "3".
    /// </summary>
    public string HeartTextValue = "♥ x ";

    /// <summary>
    /// While fewer questions than this have been answered, each new round has a 50% chance of
    /// showing two targets.
    /// </summary>
    public int StartingTwiceTargets = 10;
    public int MaxLifePoints = 3, TwiceFactor = 3;

    public int TargetCount;

    #region Tutorial
    public GameObject TutoSphere, TutoCube, TutoGo;
    public TextMesh tutoMeshText, tutoAnswerMeshText;

    public Tuto[] Tutos;

    [Serializable]
    public class Tuto
    {
        public string text;
        public float duration;
        public HeadActionType waitType;
        public GameObject ToEnable;
    }
    #endregion

    public GameObject GameOver;

    public Text ScoreTextUI;
    public TextMesh ScoreText;

    bool m_gameOver;
    int m_index, m_secondIndex;
    bool m_twice;

    bool m_foundNo, m_foundYes;

    int m_life;

    /// <summary>
    /// Seconds since enable, minus the tutorial length. During the tutorial m_tutoDuration is 0, so
    /// time counts from enable. Enabled at t=10 with the tutorial ending at t=40 gives
    /// m_tutoDuration 30, so at t=55 this returns 15.
    /// </summary>
    public float TotalTime
    {
        get
        {
            return Time.time - m_startTime - m_tutoDuration;
        }
    }

    float m_tutoDuration;

    float m_startTime;

    public void IncrementScore()
    {
        AnsweredQuestions++;
        ScoreText.text = "Ton score : " + AnsweredQuestions.ToString();
        ScoreTextUI.text = "Score : " + AnsweredQuestions.ToString();
    }

    /// <summary>
    /// The base call subscribes input first. m_life is not set here; the tutorial coroutine sets it
    /// when it finishes.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (var target in Targets)
        {
            target.rendererToApply.enabled = true;
        }
        Instructions.SetActive(true);
        StartCoroutine(AddKeys());

        m_startTime = Time.time;
        m_tutoDuration = 0;
        AnsweredQuestions = 0;
        ScoreTextUI.text = "Score : " + AnsweredQuestions.ToString();

        TargetCount = 0;
        m_gameOver = false;
        YesNoRecognizer.Instance.OnYes += OnYesCB;
        YesNoRecognizer.Instance.OnNo += OnNoCB;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        TutoSphere.SetActive(false);
        TutoCube.SetActive(false);
        GameOver.SetActive(false);
        foreach (var target in Targets)
        {
            target.rendererToApply.enabled = false;
        }
        HeartsText.enabled = false;
        ScoreTextUI.enabled = false;

        foreach (var go in Targets)
        {
            go.gameObject.SetActive(false);
        }

        YesNoRecognizer.Instance.OnYes -= OnYesCB;
        YesNoRecognizer.Instance.OnNo -= OnNoCB;
    }

    /// <summary>
    /// Both curves are sampled at the answered count, so timings change as the score rises. After 5
    /// answers, this returns QuestionDuration at x = 5.
    /// </summary>
    public float GetQuestionDuration()
    {
        return QuestionDuration.Evaluate(AnsweredQuestions);
    }

    public float GetChronoDuration()
    {
        return TimeToAnswerOverTime.Evaluate(AnsweredQuestions);
    }

    public void BadAnswer()
    {
        m_life--;
        UpdateLifeCounter();
    }

    /// <summary>
    /// Game over starts only when life equals exactly 0.
    /// </summary>
    void UpdateLifeCounter()
    {
        HeartsText.text = HeartTextValue + m_life.ToString();
        if (m_life == 0)
        {
            StartCoroutine(GameOverCor());
        }
    }

    /// <summary>
    /// Hides instructions and targets at once, then shows the GameOver object at the end of the
    /// frame. m_gameOver stops OnTargetDisable from spawning new targets.
    /// </summary>
    IEnumerator GameOverCor()
    {
        m_gameOver = true;
        Instructions.SetActive(false);
        foreach(var target in Targets)
        {
            target.rendererToApply.enabled = false;
        }
        yield return Yielders.EndOfFrame;
        GameOver.SetActive(true);
        yield return Yielders.Get(10f);
    }


    /// <summary>
    /// The flag is set before the target check so the tutorial wait sees the nod even with no
    /// target focused. Otherwise the recognizer's values are cleared so the gesture does not carry
    /// over. CurrentTextIndex -1 means no current target.
    /// </summary>
    void OnYesCB()
    {
        m_foundYes = true;
        if (CurrentTextIndex != -1 && Targets[CurrentTextIndex].Focused)
        {
            Targets[CurrentTextIndex].Yes();
        }

        else
        {
            YesNoRecognizer.Instance.ClearValues();
        }
    }

    void OnNoCB()
    {
        m_foundNo = true;
        // Unlike the yes path, a shake also requires the current target's object to be active.
        if (CurrentTextIndex != -1 && Targets[CurrentTextIndex].Focused && Targets[CurrentTextIndex].gameObject.activeSelf)
        {
            Targets[CurrentTextIndex].No();
        }

        else
        {
            YesNoRecognizer.Instance.ClearValues();
        }
    }

    /// <summary>
    /// Each step hides the text for 1 s, shows it, waits its duration, then waits for its gesture.
    /// The answer text is hidden before yes-steps and shown again after them.
    /// </summary>
    IEnumerator AddKeys()
    {
        tutoAnswerMeshText.transform.parent.gameObject.SetActive(false);
        TutoGo.SetActive(true);
        foreach (var tuto in Tutos)
        {
            tutoMeshText.transform.parent.gameObject.SetActive(false);
            yield return Yielders.Get(1f);
            if (tuto.waitType == HeadActionType.Yes)
                tutoAnswerMeshText.transform.parent.gameObject.SetActive(false);
            tutoMeshText.transform.parent.gameObject.SetActive(true);
            if (tuto.ToEnable)
            {
                tuto.ToEnable.SetActive(true);
            }
            // Turns two-character backslash-n sequences typed in the Inspector into real newlines.
            tutoMeshText.text = tuto.text.Replace("\\n", "\n");
            yield return Yielders.Get(tuto.duration);
            yield return WaitAction(tuto.waitType);
            YesNoRecognizer.Instance.ClearValues();
            if (tuto.waitType == HeadActionType.Yes)
                tutoAnswerMeshText.transform.parent.gameObject.SetActive(true);
            if (tuto.ToEnable)
            {
                tuto.ToEnable.SetActive(false);
            }
        }
        TutoGo.SetActive(false);
        m_life = MaxLifePoints;
        UpdateLifeCounter();
        HeartsText.enabled = true;
        ScoreTextUI.enabled = true;
        m_index = UnityEngine.Random.Range(0, Targets.Length);
        // Recorded so TotalTime excludes the tutorial.
        m_tutoDuration = Time.time - m_startTime;
        StartCoroutine(EnableGo(Targets[m_index].gameObject, m_index));
    }

    public const float incrementTime = 0.1f;

    /// <summary>
    /// The count rises immediately while activation waits for the end of the frame. An
    /// OnTargetDisable call in between sees a nonzero count and returns.
    /// </summary>
    IEnumerator EnableGo(GameObject go, int index)
    {
        Debug.Log(m_index);
        TargetCount++;
        yield return Yielders.EndOfFrame;
        go.SetActive(true);
        Targets[index].StartTarget();
    }

    internal void OnTargetDisable()
    {
        if (TargetCount != 0 || m_gameOver)
            return;

        // After a two-target round, both targets are deactivated before choosing again.
        if (m_twice)
        {
            Targets[m_index].gameObject.SetActive(false);
            Targets[m_secondIndex].gameObject.SetActive(false);
        }

        // Random.Range with int bounds excludes the maximum, so it returns 0 or 1, giving a 50%
        // chance.
        if (AnsweredQuestions < StartingTwiceTargets && TargetCount == 0 && UnityEngine.Random.Range(0, 2) == 0)
        {
            m_index = UnityEngine.Random.Range(0, Targets.Length);
            m_secondIndex = UnityEngine.Random.Range(0, Targets.Length);
            // Needs at least two targets, or this loop never ends.
            while (m_secondIndex == m_index)
            {
                m_secondIndex = UnityEngine.Random.Range(0, Targets.Length);
            }
            StartCoroutine(EnableGo(Targets[m_index].gameObject, m_index));
            StartCoroutine(EnableGo(Targets[m_secondIndex].gameObject, m_secondIndex));
            m_twice = true;
        }

        else
        {
            // Excludes both previous indices. After a single round they are equal, so only one is
            // excluded. After a pair such as 2 and 5, any index but 2 or 5 can follow, which needs
            // at least three targets.
            var newIndex = m_index;
            while (newIndex == m_index || newIndex == m_secondIndex)
            {
                newIndex = UnityEngine.Random.Range(0, Targets.Length);
            }
            m_index = newIndex;
            // Equal indices mark a single-target round for the next exclusion check.
            m_secondIndex = m_index;
            StartCoroutine(EnableGo(Targets[m_index].gameObject, m_index));
            m_twice = false;
        }
    }

    /// <summary>
    /// A yes step waits indefinitely, polling every 0.1 s. A no step gives up after 1.5 s (15
    /// polls) and shows the answer either way.
    /// </summary>
    IEnumerator WaitAction(HeadActionType waitType)
    {
        if (waitType == HeadActionType.Yes)
        {
            tutoAnswerMeshText.transform.parent.gameObject.SetActive(true);
            m_foundYes = false;
            while (!m_foundYes)
            {
                yield return Yielders.Get(incrementTime);
            }

            tutoAnswerMeshText.text = "Oui !";
            StartCoroutine(ClearTuto());
        }

        else if (waitType == HeadActionType.No)
        {
            tutoAnswerMeshText.transform.parent.gameObject.SetActive(true);
            m_foundNo = false;
            float time = 0;
            while (!m_foundNo && time < 1.5f)
            {
                yield return Yielders.Get(incrementTime);
                time += incrementTime;
            }

            tutoAnswerMeshText.text = "Non !";
            StartCoroutine(ClearTuto());
        }

        yield break;
    }

    /// <summary>
    /// Clears both flags so a stale gesture does not satisfy the next step, then blanks the answer
    /// text after 1 s.
    /// </summary>
    IEnumerator ClearTuto()
    {
        m_foundNo = false;
        m_foundYes = false;
        yield return Yielders.Get(1f);
        tutoAnswerMeshText.text = string.Empty;
    }
}

public class YesNoCurve
{
    /// <summary>
    /// Returns the write position, not the number of stored values. After 10 adds it is 10, and the
    /// 11th add wraps to slot 0, so it becomes 1.
    /// </summary>
    public int length
    {
        get
        {
            return m_currentKey;
        }
    }

    public const int c_listeningFrames = 10;

    public float[] keys = new float[c_listeningFrames];

    int m_currentKey;

    public YesNoCurve()
    {
        Clear();
    }

    public void AddKey(float _time, float _value)
    {
        // Wraps to slot 0 once all ten slots are written, overwriting the oldest value.
        if (m_currentKey >= c_listeningFrames)
        {
            m_currentKey = 0;
        }
        keys[m_currentKey] = _value;
        m_currentKey++;
    }

    /// <summary>
    /// Zeroes the values but keeps the write position, so the next key continues from the same
    /// slot.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < c_listeningFrames; i++)
        {
            keys[i] = 0f;
        }
    }
}
