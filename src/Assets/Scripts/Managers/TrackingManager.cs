using UnityEngine;

#if UNITY_ANDROID
#endif
using System.Net.NetworkInformation;

using System;
using System.Collections;
using System.Collections.Generic;

/*
===========================================================================
TrackingManager
===========================================================================
*/

public class TrackingManager : MonoBehaviour {

    private enum ConnectionType : int {
        NoConnected = -1,
        Mobile
        , WiFi
        , MobileMMS
        , MobileSupl
        , MobileDun
        , MobileHipri
        , WiMax
        , Ethernet
        , VPN = 11
    }

    public enum TrackingSolution {
        Flurry  = 1,
        Dna     = 2,
        Unity   = 4
    };

    private static TrackingManager s_Instance = null;

    private bool m_initDone = false;
    private bool m_needToSendSessionStart = false;

    private bool m_sessionStarted = false;
    public float m_sessionPlayTime;
    private List<TrackingInterface> m_trackingInterfaces = new List<TrackingInterface>();

    public static TrackingManager Instance { get { return s_Instance; } }

    void Init(int platform) {
        if (Convert.ToBoolean(platform & (int)TrackingSolution.Unity)) {
            TrackingUnity lTrackingtoadd = new TrackingUnity();
            m_trackingInterfaces.Add(lTrackingtoadd);
        }

        if (Convert.ToBoolean(platform & (int)TrackingSolution.Flurry)) {
            TrackingFlurry lTrackingtoadd = new TrackingFlurry();
            m_trackingInterfaces.Add(lTrackingtoadd);
        }

        m_initDone = true;
        Application.runInBackground = true;
    }

    void StartSession()
    {
        foreach (TrackingInterface lTracking in m_trackingInterfaces)
        {
            lTracking.StartSession();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            SendEventStopSession();
            Debug.Log("OnApplicationPause - start PauseRoutine");
            StartCoroutine(PauseRoutine());     
        } else {
            m_needToSendSessionStart = true;
        }
    }

    void OnApplicationFocus(bool bFocus) {
        if (bFocus) {
            Application.runInBackground = true;
        }
    }

    void OnApplicationQuit() {
        SaveData.SaveTracking();
    }

    private IEnumerator PauseRoutine() {
        yield return new WaitForSeconds(5f);
        Debug.Log("end PauseRoutine");
        Application.runInBackground = false;
    }

    void Awake() {
        s_Instance = this;
        Init((int)TrackingSolution.Flurry + (int)TrackingSolution.Unity);
    }

    public void SendEvent(string eventName, Dictionary<string, object> eventParams, int platform = (int)TrackingSolution.Flurry + (int)TrackingSolution.Unity) {
        foreach (TrackingInterface lTracking in m_trackingInterfaces) {
            if (Convert.ToBoolean(platform & (int)lTracking.m_trackingType)) {
                lTracking.SendEvent(eventName, eventParams);
            }
        }
    }

    void OnEnable() {
        m_needToSendSessionStart = true;
    }

    void OnDisable() {
    }

    void Update() {
        if (m_sessionStarted) {
            m_sessionPlayTime += Time.deltaTime;
        } else if (m_needToSendSessionStart) {
            SendEventStartSession();
        }
    }

    void SendEventStartSession() {
        if (PlayerManager.Instance == null) {
            return;
        }

        if (m_sessionStarted) {
            return;
        }

        StartSession();
        m_sessionStarted = true;
        m_needToSendSessionStart = false;

        SaveData.IncrementSessionNumber();

        string language = "Unavailable";
        string connectionType = "Unavailable";
        foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
            if (adapter.OperationalStatus == OperationalStatus.Up) {
                connectionType = adapter.NetworkInterfaceType.ToString();
                break;
            }
        }

#if UNITY_ANDROID
        using (AndroidJavaClass ajc = new AndroidJavaClass("java.util.Locale")) {
            using (AndroidJavaObject defLocale = ajc.CallStatic<AndroidJavaObject>("getDefault")) {
                language = defLocale.Call<string>("getDisplayLanguage");
            }
        }
#endif

        ConnectionType connectionActive = ConnectionType.NoConnected;
#if UNITY_ANDROID && !UNITY_EDITOR
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject connectivity = currentActivity.Call<AndroidJavaObject>("getSystemService", "connectivity");
            try {
                AndroidJavaObject connInfo = connectivity.Call<AndroidJavaObject>("getActiveNetworkInfo");
                connectionActive = (ConnectionType) connInfo.Call<int>("getType");
            } catch (Exception) {
                connectionActive = ConnectionType.NoConnected;
            }
        }
        connectionType = connectionActive.ToString();
#endif

        Debug.Log("connectionType : " + connectionType);

        SendEvent("01_START_SESSION", new Dictionary<string, object> {
            {"totalPlayTime", (int)SaveData.GetPlayTime() },
            {"Session_nb", SaveData.GetSessionNumber() },
            {"Connection_Type", connectionType},
            {"buildVersion", Application.version},
            {"Game_Language", Application.systemLanguage.ToString()},
#if UNITY_ANDROID
            {"User_Country", language},
#else
                {"User_Country", ""},
#endif
            {"device", SystemInfo.deviceModel },
            {"Operating_System", SystemInfo.operatingSystem},
            {"nbkey", SaveData.GetObtainedCodeCount()},
            { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 }
        });
    }

    void EndSession() {
        foreach (TrackingInterface lTracking in m_trackingInterfaces) {
            lTracking.EndSession();
        }

        SaveData.SaveTracking();
    }
        
    string GetMapShortName(string _map)
    {
        if (loadingManager.m_mapName.ContainsKey(_map))
        {
            return loadingManager.m_mapName[_map];
        }
        else
        {
            return _map;
        }
    }

    void SendEventStopSession() {
        if (m_sessionStarted) {
            Debug.Log(" Sending sendEventStopSession");

            SendEvent("02_SESSION_END", new Dictionary<string, object> {
                {"totalPlayTime", (int)SaveData.GetPlayTime() },
                {"Session_nb", SaveData.GetSessionNumber() },
                {"sessionPlayTime", (int)Time.time },
                {"nbKey", SaveData.GetObtainedCodeCount() },
                {"nbtoy", SaveData.GetObtainedGiftsCount() },
                {"LastMap", GetMapShortName(loadingManager.Instance.m_currentScene) },
                { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 }
            });
            m_sessionStarted = false;
        }
        EndSession();
    }

    public void SendEventToyAcquisition(string _toyName, int _nbToysAcquired)
	{
        SendEvent("Toy.acquisition", new Dictionary<string, object> {
            {"totalPlayTime", (int)SaveData.GetPlayTime() },
            {"nbKey", SaveData.GetObtainedCodeCount() },
            { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 },
            {"toyName", _toyName },
            {"nbtoy", _nbToysAcquired }
		});
		
	}

	public void SendEventToyUse(string _toyName, int _usedTime, int _nbToysAcquired)
	{
        SendEvent("Toy.use", new Dictionary<string, object> {
            {"totalPlayTime", (int)SaveData.GetPlayTime() },
            {"nbKey", SaveData.GetObtainedCodeCount() },
            {"toyName", _toyName },
            {"nbtoy", _nbToysAcquired },
            {"toyUsedPlaytime", _usedTime },
            { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 }
        });
	}

	public void SendEventExitScene(string _previousSceneName, int _timeInScene, bool _autoLoad)
	{
        int score_completed = 0;
        int score_available = 0;
        int medalObtained = 0;
        if( UI_ScorePoints.Instance )
        {
            score_completed = UI_ScorePoints.Instance.PointCompleted;
            score_available = UI_ScorePoints.Instance.PointAvailable;
            medalObtained = (int)UI_ScorePoints.Instance.GetMedal() + 1;
        }

        SendEvent("scene.exit", new Dictionary<string, object> {
            { "scene", _previousSceneName },
            {"scenePlaytime", _timeInScene },
            {"nbKey", SaveData.GetObtainedCodeCount() },
            {"totalPlayTime", (int)SaveData.GetPlayTime() },
            { "actionCompleted", score_completed},
            { "actionAvailable", score_available},
            { "medalObtained", medalObtained},
            { "autoExit", _autoLoad ? 1 : 0 },
            { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 }
        });
	}

	public void SendEventItemChange(InventoryTools _item, bool bymenu)
	{
        SendEvent("tool.change", new Dictionary<string, object> {
            { "totalPlayTime",  (int)SaveData.GetPlayTime() + loadingManager.Instance.GetCurrentMapPlayTime() },
            { "nbKey",  SaveData.GetObtainedCodeCount() },
            { "lastScene", GetMapShortName(loadingManager.Instance.m_currentScene) },
            { "toolName", _item.ToString() },
            { "toolUsedPlaytime", SaveData.GetToolPlaytime(_item) },
            { "toolchangeReason", bymenu ? "MenuSelection" : "Reward" },

            { "gameCompleted", SaveData.IsWorldSaved() ? 1 : 0 }
        });
	}
}
