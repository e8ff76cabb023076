/*
 * Static helpers for NPC movement and gameplay tests: turning and jumping NavMeshAgents across
 * off-mesh links, snapping points onto the NavMesh, picking points of interest from the scene
 * blackboard, and checking tags and layers. The class also holds global video and tutorial state.
 * PlayVideo sets m_videoTriggered and registers for VideoStartedEvent and VideoFinishedEvent. It
 * then waits until the finish event, the Wwise end-of-event callback or ResetVideoPlayed sets
 * m_videoIsFinished. PlayTutorial waits until m_tutoPlaying is invalid, starts its tutorial, and
 * waits again until OnTutoStopped or ResetTutoPlayed clears it.
 */
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using System.Collections;
using UnityEngine;
using Expansion.Serialisation;
using UnityEngine.Events;
using System.Collections.Generic;

public static class AIUtils
{
    /// <summary>
    /// True from the moment directPlayVideo or PlayVideo starts a video until PlayVideo's teardown
    /// or ResetVideoPlayed clears it; while it is true, later start calls skip setup.
    /// </summary>
    static bool m_videoTriggered = false;
    /// <summary>
    /// Set by VideoFinishedEvent, the Wwise end-of-event callback or ResetVideoPlayed; PlayVideo
    /// polls it each frame to know when to tear down.
    /// </summary>
    static bool m_videoIsFinished = false;
    /// <summary>
    /// Wwise event to post once the video reports it has started; zero means no audio is pending,
    /// and OnVideoStarted zeroes it after posting.
    /// </summary>
    static uint m_video_wwiseEventID = 0;
    static GameObject m_videoPlayer = null;
    /// <summary>
    /// Tutorial currently shown, or tutorialID.invalid when none; PlayTutorial waits on it so only
    /// one tutorial runs at a time.
    /// </summary>
    public static tutorialID m_tutoPlaying = tutorialID.invalid;
    /// <summary>
    /// Keeps OnTutoStopped subscribed to TutorialManager.OnTutoStop only once, instead of adding
    /// the handler again on every PlayTutorial call.
    /// </summary>
    private static bool m_tutoRegistered = false;
    public static GameObject getVideoPlayer()
    {
        return m_videoPlayer;
    }
    /// <summary>
    /// Indicate whether the NavMeshAgent is turned towards a position, it supposes the NavMeshAgent is not in a link 
    /// </summary>
    /// <param name="_agent"> the NavMeshAgent</param>
    /// <param name="_pos"> target position</param>
    /// <param name="_targetDir"> direction the npc need to turn to, close to Vector3.zero if the NavMeshAgent is turned towards the position</
    /// param>
    public static bool IsTurnedTowards(NavMeshAgent _agent, Vector3 _pos, out Vector3 _targetDir, float _precision = 1f)
    {
        // The offset is flattened onto the horizontal plane so only yaw is compared, and the angle
        // is in degrees. If _pos lies straight above or below the agent, the flattened vector is
        // zero, Vector3.Angle returns 0 and the agent counts as turned.
        _targetDir = Vector3.ProjectOnPlane(_pos - _agent.transform.position, Constant.Vector3.up);
        _targetDir.Normalize();
        float angleToTurn = Vector3.Angle(_targetDir, _agent.transform.forward);
        return angleToTurn <= _precision;
    }

   public static IEnumerator TurnTowardsPos(NavMeshAgent _agent, Vector3 _pos, float _angularSpeed)
    {
        Vector3 targetDir;
        while (!IsTurnedTowards(_agent, _pos, out targetDir))
        {
            RotateAgentTowards(_agent, targetDir, _angularSpeed);
            yield return null;
        }
    }

    public static IEnumerator TurnTowardsLink(NavMeshAgent _agent, float _angularSpeed)
    {
        // The link end is read once when the coroutine starts, so the turn aims at that point even
        // if the link data changes later.
        OffMeshLinkData data = _agent.currentOffMeshLinkData;
        Vector3 targetDir = data.endPos - _agent.transform.position;
        targetDir.y = 0;

        while (Vector3.Angle(targetDir, _agent.transform.forward) > 1f)
        {
            RotateAgentTowards(_agent, targetDir, _angularSpeed);
            yield return null;
        }
    }

    public static void RotateAgentTowards(NavMeshAgent _agent, Vector3 _targetDir, float _angularSpeed)
    {
        _targetDir.y = 0;
        _targetDir.Normalize();
        //for the instant blend way               
        if (Vector3.Angle(_targetDir, _agent.transform.forward) <= _angularSpeed * Constant.radtodeg* Time.deltaTime * 4)
        {
            // _angularSpeed is in radians per second; the test above lets the controller blend the
            // last stretch once the remaining angle is within four frames of turning. At 2 rad/s
            // and a 0.02 s frame the limit is 2 × 57.3 × 0.02 × 4 ≈ 9.2 degrees.
            _agent.GetComponent<NPC_Controller>().QuickBlendToTarget(_targetDir);
        }
        else
        {
            var forwardRotation = _agent.transform.rotation;
            var angularVelocity = new Vector3(0, _angularSpeed * Constant.radtodeg, 0);
            //rotate left or right
            if (Vector3.Dot(_targetDir, _agent.transform.right) < 0)
                angularVelocity.y = -angularVelocity.y;
            // A positive Y rotation turns toward transform.right, so the sign is flipped when the
            // target lies on the left (negative dot). At 2 rad/s and 0.02 s this turns about 2.3
            // degrees this frame.
            ApplyAngularVelocity(ref forwardRotation, angularVelocity, Time.deltaTime);
            _agent.transform.rotation = forwardRotation;
        }
    }

    public static IEnumerator JumpParabola(NavMeshAgent _agent, float _height, float _duration)
    {
        OffMeshLinkData data = _agent.currentOffMeshLinkData;

        Vector3 startPos = _agent.transform.position;
        Vector3 endPos = data.endPos + Vector3.up * _agent.baseOffset;

        NavMeshHit hitPoint;
        // If a NavMesh point lies within 0.5 units of the raised link end, that point becomes the
        // landing target instead.
        if (NavMesh.SamplePosition(endPos, out hitPoint, 0.5f, NavMesh.AllAreas))
        {
            endPos = hitPoint.position;
        }

        float normalizedTime = 0.0f;
        while (normalizedTime < 1.0f)
        {
            // The arc height follows 4h(t − t²), which is zero at t = 0 and t = 1 and peaks at
            // _height when t = 0.5. With _height 2, t = 0.5 gives 2 × 4 × 0.25 = 2 units above the
            // straight line.
            float yOffset = _height * 4.0f * (normalizedTime - normalizedTime * normalizedTime);
            _agent.transform.position = Vector3.Lerp(startPos, endPos, normalizedTime) + yOffset * Vector3.up;
            yield return null;
            normalizedTime += Time.deltaTime / _duration;
        }
        // The loop exits as soon as t passes 1 without placing the agent at t = 1, so the end
        // position is set explicitly.
        _agent.transform.position = endPos;
    }

    public static bool ComputeValidDestination(Vector3 _pos, out Vector3 _sampledPos, float _maxSampleDistance = 1.0f)
    {
        // On failure the out value is the infinite sentinel and false is returned; on success it
        // is the closest NavMesh point within _maxSampleDistance.
        _sampledPos = Constant.Vector3.invalid;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(_pos, out hit, _maxSampleDistance, NavMesh.AllAreas))
        {
            _sampledPos = hit.position;
            return true;
        }
        return false;
    }
    public static NPC_PointOfInterest GetNearestAvailablePOI(NPC_Controller _controller,
        Vector3 _pos, NPC_PointOfInterest.Priority _minPriority = NPC_PointOfInterest.Priority.Default,
        float _maxRadius = 100f)
    {
        List<NPC_PointOfInterest> POIs = SceneController.Instance.m_blackBoard.GetValue<List<NPC_PointOfInterest>>("PointsOfInterest");
        NPC_PointOfInterest res = null;
        // The 1e-3 slack lets any in-radius POI of the starting priority beat this value; with
        // _maxRadius 10 it starts at 100.001.
        float minSqrDist = _maxRadius * _maxRadius + 1e-3f;
        // Lower enum values rank higher, so a POI whose priority is above _minPriority never
        // passes the test below.
        NPC_PointOfInterest.Priority bestPriority = _minPriority;
        for (int i = 0; i < POIs.Count; ++i)
        {
            NPC_PointOfInterest poi = POIs[i];
            float poiSqrDist = (poi.transform.position - _pos).sqrMagnitude;
            NPC_PointOfInterest.Priority poiPriority = poi.m_priority;
            if (poi.IsAvailable(_controller) && poiSqrDist <= _maxRadius * _maxRadius)
            {
                // A strictly better priority wins regardless of distance, and ties go to the
                // closer POI. Example: a Default POI at 9 units is taken first; then a
                // better-priority POI at 9.9 units replaces it and minSqrDist becomes 98.01.
                if (poiPriority < bestPriority || (poiPriority == bestPriority && poiSqrDist < minSqrDist) )
                {
                    res = poi;
                    minSqrDist = poiSqrDist;
                    bestPriority = poiPriority;
                }
            }
        }
        return res;
    }

    public static NPC_PointOfInterest GetRandomAvailablePOI(NPC_Controller _controller,
        Vector3 _pos, NPC_PointOfInterest.Priority _minPriority = NPC_PointOfInterest.Priority.Default,
        float _maxRadius = 100f)
    {
        List<NPC_PointOfInterest> POIs = SceneController.Instance.m_blackBoard.GetValue<List<NPC_PointOfInterest>>("PointsOfInterest");
        List<NPC_PointOfInterest> selectedPOIs = new List<NPC_PointOfInterest>();
        // The first pass finds the best (lowest) priority among available in-radius POIs, starting
        // from _minPriority, so worse priorities are never picked.
        NPC_PointOfInterest.Priority bestPriority = _minPriority;
        for (int i = 0; i < POIs.Count; ++i)
        {
            if (POIs[i].IsAvailable(_controller) && (POIs[i].transform.position - _pos).sqrMagnitude <= _maxRadius * _maxRadius)
            {
                if (POIs[i].m_priority < bestPriority)
                {
                    bestPriority = POIs[i].m_priority;
                }
            } 
        }

        // The second pass keeps every available in-radius POI whose priority equals that best
        // value.
        for (int i = 0; i < POIs.Count; ++i)
        {
            NPC_PointOfInterest poi = POIs[i];
            float poiSqrDist = (poi.transform.position - _pos).sqrMagnitude;
            if (poiSqrDist > _maxRadius * _maxRadius)
                continue;
            NPC_PointOfInterest.Priority poiPriority = poi.m_priority;
            if (poi.IsAvailable(_controller))
            {
                if (poiPriority == bestPriority)
                {
                    selectedPOIs.Add(poi);
                }
            }
        }

        if (selectedPOIs.Count == 0)
            return null;

        // Unity's integer Random.Range excludes the upper bound, so each candidate is equally
        // likely.
        int randomIdx = Random.Range(0, selectedPOIs.Count);
        return selectedPOIs[randomIdx];
    }

    public static Transform FindPivotInChildren(Transform _transform)
    {
        // Only direct children are searched and the first one tagged Pivot wins; if none matches,
        // the input transform itself is returned.
        Transform res = _transform;
        for (int idx = 0; idx < res.childCount; ++idx)
        {
            if (res.GetChild(idx).CompareTag("Pivot"))
            {
                res = res.GetChild(idx);
                break;
            }
        }
        return res;
    }

    public static void ApplyAngularVelocity(ref Quaternion _input, Vector3 _angularVelocity, float _deltaTime)
    {
        // Degrees per second times seconds, converted to radians, gives a rotation vector whose
        // length is the angle and whose direction is the axis.
        _angularVelocity = _angularVelocity * _deltaTime * Constant.degtorad;
        var magnitude = _angularVelocity.magnitude;
        // A zero vector would divide by zero below, so the input is left unchanged.
        if (magnitude == 0f)
            return;
        var halfMagnitude = magnitude * 0.5f;
        var cos = Mathf.Cos(halfMagnitude);

        // Axis-angle to quaternion is (axis·sin(θ/2), cos(θ/2)); for 0.04 rad about Y this is (0,
        // 0.02, 0, 0.9998).
        var sin = _angularVelocity / magnitude * Mathf.Sin(halfMagnitude);

        Quaternion quat = new Quaternion(sin.x, sin.y, sin.z, cos);
        _input = _input * quat;
    }

    public static bool IsTool(GameObject _obj)
    {
        return _obj.CompareTag(Constant.toolTag);
    }

    public static bool IsToy(GameObject _obj)
    {
        return _obj.CompareTag(Constant.toyTag);
    }

    public static bool IsInventoryUI(GameObject _obj)
    {
        return _obj.CompareTag(Constant.inventoryUi);
    }

    public static bool IsRemote(GameObject _obj)
    {
        // Matches the GVRHalfHand object itself, its m_ourRemoteObject, or an object whose
        // usableItem has the ToolRemote tool type; without a usableItem the last test is simply
        // false.
        if (object.Equals(_obj, GVRHalfHand.Instance.gameObject))
        {
            return true;
        }

        if (object.Equals(_obj, GVRHalfHand.Instance.m_ourRemoteObject))
        {
            return true;
        }

        usableItem item = _obj.GetComponent<usableItem>();
        if (item && item.m_toolType == InventoryTools.ToolRemote)
        {
            return true;
        }

        return false;
    }

    public static bool IsChameleon(GameObject _obj)
    {
        usableItem item = _obj.GetComponent<usableItem>();
        if (item && item.m_toolType == InventoryTools.ToolChameleon)
        {
            return true;
        }

        return false;
    }

    public static bool IsRabbid(GameObject _obj)
    {
        return _obj.CompareTag(Constant.rabbidTag);
    }

    public static string GetTimeAsString(float _time)
    {
        // The time is split into whole minutes and seconds, each printed as two digits: 125.7
        // gives minute 2 and second 5, formatted as 02:05. Minutes over 99 print all their digits
        // because minute / 10 can exceed 9.
        int minute = (int)(_time / 60);
        int sec = (int)_time % 60;
        string time = string.Format("{0}{1}:{2}{3}", (minute / 10), (minute % 10), (sec / 10), (sec % 10));
        return time;
    }

    public static bool IsPlayerInteractive(int _layer)
    {
        return _layer == (int)Constant.Layer.Interactive ||
            _layer == (int)Constant.Layer.PlayerInteractive ||
            _layer == (int)Constant.Layer.Switch;
    }

    public static bool GiveTargetIsPlayer(NPC_Controller _controller)
    {
        return _controller.m_blackboard.GetValue<Transform>("GiveTarget") == SceneController.Instance.m_blackBoard.GetValue<Transform>("PlayerPos");
    }

    public static void ResetVideoPlayed()
    {
        // Setting the finished flag releases any PlayVideo that is still waiting, and that
        // coroutine then unregisters its listeners and clears the player.
        m_videoTriggered = false;
        m_videoIsFinished = true;
    }

    public static bool IsVideoPlaying()
    {
        return m_videoTriggered;
    }

    public static void directPlayVideo(GameObject _videoPlayer, string _videoURL)
    {
        // Starts a video without Wwise audio or event listeners: the audio ID is zeroed, and
        // m_videoTriggered stays true until PlayVideo's teardown or ResetVideoPlayed clears it.
        GvrVideoPlayerTexture player = _videoPlayer.GetComponent<GvrVideoPlayerTexture>();
        GVRSample.AutoPlayVideo autoPlayer = _videoPlayer.GetComponent<GVRSample.AutoPlayVideo>();
        Debug.Log("directPlayVideo - 1");

        if (m_videoTriggered == false)
        {
            Debug.Log("directPlayVideo - 2");
            m_videoTriggered = true;
            m_videoIsFinished = false;
            m_video_wwiseEventID = 0;

            m_videoPlayer = _videoPlayer;
            m_videoPlayer.SetActive(true);

            player.videoURL = _videoURL;

            if (player.isInitialized() == true)
            {
                Debug.Log("prepareForNextVideo and restart video");
                autoPlayer.prepareForNextVideo();
            }
            else
            {
                player.Init();
            }

            Debug.Log("video player initialized");
        }
    }


    public static IEnumerator PlayVideo(uint _videoWWiseID, GameObject _videoPlayer, string _videoURL)
    {
        GvrVideoPlayerTexture player = _videoPlayer.GetComponent<GvrVideoPlayerTexture>();
        GVRSample.AutoPlayVideo autoPlayer = _videoPlayer.GetComponent<GVRSample.AutoPlayVideo>();

        // A call made while a video is already triggered skips setup, waits on the same finish
        // flag, and then also runs the teardown.
        if (m_videoTriggered == false)
        {
            m_videoTriggered = true;
            m_videoIsFinished = false;
            m_video_wwiseEventID = _videoWWiseID;

            m_videoPlayer = _videoPlayer;

            EventManager.Instance.RegisterListener<VideoFinishedEvent>(OnVideoFinished);
            EventManager.Instance.RegisterListener<VideoStartedEvent>(OnVideoStarted);

            m_videoPlayer.SetActive(true);

            player.videoURL = _videoURL;

            if (player.isInitialized() == true)
            {
                Debug.Log("prepareForNextVideo and restart video");
                autoPlayer.prepareForNextVideo();
            }
            else
            {
                player.Init();
            }

            Debug.Log("video player initialized");
        }

        // The flag is polled once per frame; it is set by the finish event, by the end of the
        // Wwise audio, or by ResetVideoPlayed.
        while (m_videoIsFinished == false)
        {
            yield return false;
        }

        EventManager.Instance.UnregisterListener<VideoFinishedEvent>(OnVideoFinished);
        EventManager.Instance.UnregisterListener<VideoStartedEvent>(OnVideoStarted);

        m_videoTriggered = false;

        m_videoPlayer = null;
    }

    public static void PauseCurrentVideoPlayer()
    {
        if (m_videoPlayer != null)
        {
            AkSoundEngine.PostEvent(PauseMenu.Instance.m_pauseMovieOnID, m_videoPlayer);

            GvrVideoPlayerTexture player = m_videoPlayer.GetComponent<GvrVideoPlayerTexture>();
            player.Pause();
        }
    }

    public static void UnPauseCurrentVideoPlayer()
    {
        if (m_videoPlayer != null)
        {
            GvrVideoPlayerTexture player = m_videoPlayer.GetComponent<GvrVideoPlayerTexture>();
            player.Play();

            GVRSample.AutoPlayVideo autoPlayer = m_videoPlayer.GetComponent<GVRSample.AutoPlayVideo>();
            autoPlayer.waitForMovieRestart(PauseMenu.Instance.m_pauseMovieOffID, m_videoPlayer);
        }
    }

    private static void OnVideoStarted(GameplayEvent _event)
    {
        VideoStartedEvent e = (VideoStartedEvent)_event;

        if (e != null)
        {
            Debug.Log("Trigger OnVideoStarted Received - Starting Video AUDIO");
            // The audio is posted with an end-of-event callback, so the audio finishing also ends
            // PlayVideo. Zeroing the ID afterwards makes a repeated started event skip the post.
            if (m_video_wwiseEventID != 0)
            {
                AkSoundEngine.PostEvent(m_video_wwiseEventID, m_videoPlayer, (uint)AkCallbackType.AK_EndOfEvent, WWiseEventCallback, null);
            }
            else
            {
                Debug.Log("Trigger OnVideoStarted Received - Skipping SECOND AUDIO start");
            }
            m_video_wwiseEventID = 0;
        }
    }


    private static void OnVideoFinished(GameplayEvent _event)
    {
        VideoFinishedEvent e = (VideoFinishedEvent)_event;

        if (e != null)
        {
            m_videoIsFinished = true;
        }
    }

    static void WWiseEventCallback(object in_cookie, AkCallbackType in_type, object in_info)
    {
        if (in_type == AkCallbackType.AK_EndOfEvent)
        {
            m_videoIsFinished = true;
        }
    }

    public static bool IsTutorialPlaying()
    {
        return m_tutoPlaying != tutorialID.invalid;
    }

    public static IEnumerator PlayTutorial(tutorialID _tutoid, float _delay = 0)
    {
        // After the delay, the coroutine polls every 0.05 s until no tutorial is active, so
        // tutorials run one after another.
        yield return Yielders.Get(_delay);
        while (m_tutoPlaying != tutorialID.invalid)
        {
            yield return Yielders.Get(0.05f);
        }

        // When pause is not allowed, the tutorial is dropped and the coroutine ends without
        // playing it.
        if (loadingManager.Instance.isPauseAllowed())
        {
            if (!m_tutoRegistered)
            {
                TutorialManager.Instance.OnTutoStop += OnTutoStopped;
                m_tutoRegistered = true;
            }

            TutorialManager.Instance.PlayTutorial(_tutoid);
            m_tutoPlaying = _tutoid;
            while (m_tutoPlaying == _tutoid)
            {
                yield return Yielders.Get(0.05f);
            }
        }
    }

    public static void ResetTutoPlayed()
    {
        m_tutoPlaying = tutorialID.invalid;
        TutorialManager.Instance.ResetTutos();
    }

    public static void OnTutoStopped(tutorialID _tutoID)
    {
        // Stop notifications for any tutorial other than the current one are ignored.
        if (m_tutoPlaying == _tutoID)
        {
            m_tutoPlaying = tutorialID.invalid;
        }
    }
    public static bool IsSwitch(GameObject _gameObject)
    {
        return (_gameObject.layer == (int)Constant.Layer.Switch);
    }

    public static bool IsAudioPlaying()
    {
        return IsTutorialPlaying() || IsVideoPlaying() || TutorialManager.Instance.isTutorialPlaying();
    }
}
