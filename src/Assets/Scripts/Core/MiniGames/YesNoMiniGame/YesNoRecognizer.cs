/*
 * Detects head nods and head shakes from the main camera's orientation and raises OnYes or OnNo. A
 * coroutine samples the camera every incrementTime seconds. It turns each vertical and horizontal
 * change into a direction of +1, -1 or 0 and adds it as a key to one YesNoCurve per axis.
 * HeadAction counts the positive and negative keys in a curve to decide whether a back-and-forth
 * movement happened. ClearValues empties both curves and pauses sampling for lockTime, so a new
 * gaze target starts from fresh history. Only the first enabled instance claims Instance and runs
 * the sampling loop.
 */
using System.Collections;
using UnityEngine;

public class YesNoRecognizer : MonoBehaviour
{
    public const int c_listeningFrames = 10;
    public static YesNoRecognizer Instance;

    public bool mb_tutoWaitAnswer = false;
    public float SpeedThreshold;

    public float LowSpeedHistoryValid = 1f;
    public float VerticalThreshold = 0.025f;
    /// <summary>
    /// A step that reverses the previous direction by no more than this multiple of the threshold
    /// scores 0 rather than the opposite direction, so a small rebound after a swing is not counted
    /// as a new swing.
    /// </summary>
    public const float VerticalReturnFactor = 2f;
    public float HorizontalThreshold = 1.75f;
    public const float HorizontalReturnFactor = 4f;
    public float incrementTime = 0.04f;
    public float incrementTimeValidity = 0.2f;

    /// <summary>
    /// Minimum counts of keys in each direction that a curve must hold before HeadAction reports a
    /// yes or a no.
    /// </summary>
    public int YesAllerMin = 3;
    public int YesRetourMin = 3;
    public int NoAllerMin = 3;
    public int NoRetourMin = 3;

    YesNoCurve VerticalRecog = new YesNoCurve();
    YesNoCurve HorizontalRecog = new YesNoCurve();
    public float lockTime = 0.48f;

    bool m_stop = false;
    float m_lastHValue = 0;
    float m_lastVValue = 0;
    int m_lastVResult = 0;
    int m_lastHResult = 0;
    /// <summary>
    /// While true, RecordValues skips sampling and adds no keys; LockValues sets and clears it.
    /// </summary>
    [SerializeField] bool m_lock = false;
    Coroutine m_coroutine;

    public event System.Action OnYes;
    public event System.Action OnNo;

    private void OnEnable()
    {
        // Any later instance returns here, before subscribing to scene changes or starting the
        // sampling loop.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            return;
        }
        // Every scene change drops all OnYes and OnNo subscribers, so listeners must subscribe
        // again after a load.
        loadingManager.Instance.onSceneChange += ResetListeners;

        m_stop = false;
        m_lock = false;
        m_coroutine = StartCoroutine(Record());
    }

    private void OnDisable()
    {
        loadingManager.Instance.onSceneChange -= ResetListeners;
        m_stop = true;
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
    }

    private void ResetListeners()
    {
        OnYes = null;
        OnNo = null;
    }

    IEnumerator Record()
    {
        while (m_stop == false)
        {
            // One sample per tick; with the default 0.04 s that is 25 samples per second.
            yield return Yielders.Get(incrementTime);
            RecordValues();

            HeadActionType action = HeadActionType.None;

            // An action is chosen only when exactly one axis matches; if both curves qualify on
            // the same tick, nothing is raised.
            if (RecognizeYes())
            {
                if (!RecognizeNo())
                {
                    action = HeadActionType.Yes;
                }
            }
            else if (RecognizeNo())
            {
                if (!RecognizeYes())
                {
                    action = HeadActionType.No;
                }
            }

            // Réagir si tu as détecté le mouvement.
            if (action != HeadActionType.None)
            {
                if (action == HeadActionType.Yes)
                {
                    if (OnYes != null)
                    {
                        OnYes();
                    }
                }
                else if (action == HeadActionType.No)
                {
                    if (OnNo != null)
                    {
                        OnNo();
                    }
                }
            }
        }
    }

    bool RecognizeYes()
    {
        return HeadAction(VerticalRecog, YesAllerMin, YesRetourMin);
    }

    bool RecognizeNo()
    {
        return HeadAction(HorizontalRecog, NoAllerMin, NoRetourMin);
    }

    void RecordValues()
    {
        Transform curTransform = Camera.main.transform;
        if (m_lock)
        {
            return;
        }

        // Vertical
        float vValue = curTransform.forward.y;
        // forward.y ranges from -1 to 1. Example with threshold 0.025: the last value is 0.10 and
        // the new one is 0.14, so the rise exceeds the threshold and scores +1. If the previous
        // result was -1 and 0.14 <= 0.10 + 2 * 0.025 = 0.15, it scores 0 instead.
        if (vValue > m_lastVValue + VerticalThreshold)
        {
            m_lastVResult = (m_lastVResult == -1 && vValue <= m_lastVValue + YesNoRecognizer.VerticalReturnFactor * VerticalThreshold) ? 0 : 1;
        }
        else if (vValue < m_lastVValue - VerticalThreshold)
        {
            // This branch mirrors the rising case: a drop scores -1 unless it only slightly undoes
            // a previous +1.
            m_lastVResult = (m_lastVResult == 1 && vValue >= m_lastVValue - YesNoRecognizer.VerticalReturnFactor * VerticalThreshold) ? 0 : -1;
        }
        else
        {
            m_lastVResult = 0;
        }
        VerticalRecog.AddKey(Time.time, m_lastVResult);
        m_lastVValue = vValue;

        // Horizontal
        float hValue = curTransform.eulerAngles.y;
        float delta;
        // Yaw is in degrees, from 0 to 360, so a crossing of 0 is unwrapped. A last value of 350
        // and a new value of 5 give 5 + 360 - 350 = 15. A last value of 5 and a new value of 350
        // give 350 - 365 = -15.
        if (m_lastHValue > 270 && hValue < 90)
        {
            delta = hValue + 360 - m_lastHValue;
        }
        else if (hValue > 270 && m_lastHValue < 90)
        {
            delta = hValue - (m_lastHValue + 360);
        }
        else
        {
            delta = hValue - m_lastHValue;
        }

        // With the defaults 1.75 and 4, a delta of 3 right after a -1 step scores 0, because 3 <=
        // 7. A delta of 8 scores +1.
        if (delta > HorizontalThreshold)
        {
            m_lastHResult = (m_lastHResult == -1 && delta <= HorizontalReturnFactor * HorizontalThreshold) ? 0 : 1;
        }
        else if (delta < -HorizontalThreshold)
        {
            m_lastHResult = (m_lastHResult == 1 && delta >= HorizontalReturnFactor * -HorizontalThreshold) ? 0 : -1;
        }
        else
        {
            m_lastHResult = 0;
        }
        HorizontalRecog.AddKey(Time.time, m_lastHResult);
        m_lastHValue = hValue;
    }

    public void ClearValues()
    {
        // Both histories are emptied first, and LockValues then keeps old camera motion from
        // refilling them for lockTime.
        VerticalRecog.Clear();
        HorizontalRecog.Clear();
        StartCoroutine(LockValues());
    }

    IEnumerator LockValues()
    {
        // If a lock is already running, this waits for it to end and then takes its own, so
        // overlapping calls run one after another.
        while (m_lock)
        {
            yield return null;
        }
        m_lock = true;
        yield return Yielders.Get(lockTime);
        m_lock = false;
    }

    /// <summary>
    /// Counts the keys above and below zero and accepts either order of the two directions. The
    /// callers pass the same minimum for both sides, and with the defaults of 3 this needs at least
    /// three +1 and three -1 keys. For example, the keys +1,+1,+1,0,-1,-1,-1 give 3 and 3, which is
    /// accepted.
    /// </summary>
    bool HeadAction(YesNoCurve headMovements, int repeatCountUp = 1, int repeatCountDown = 1)
    {
        int upCount = 0;
        int downCount = 0;
        for (int i = 0; i < headMovements.length; i++)
        {
            if (headMovements.keys[i] > 0)
            {
                upCount++;
            }
            if (headMovements.keys[i] < 0)
            {
                downCount++;
            }
        }

        // Aller-retour
        if ((upCount >= repeatCountDown && downCount >= repeatCountUp)
            || (downCount >= repeatCountDown && upCount >= repeatCountUp))
        {
            return true;
        }
        return false;
    }
}
