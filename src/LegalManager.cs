/*
 * Drives a support menu by turning four groups of GameObjects on and off, so that one screen shows
 * at a time: legal acceptance, support buttons, a yes/no confirmation, or an exit notice.
 * ShowYesNoFor records which page the user asked for and shows the confirmation.
 * cancelYesNoRequest goes back to the legal or support screen, depending on the saved acceptance
 * flag. completeYesNoRequest shows the exit notice, waits five seconds, opens the URL for the
 * recorded request and then returns to the support buttons. Android helpers call the Daydream
 * exitFromVr method through JNI on the activity's UI thread.
 */
using UnityEngine;
using System.Collections;

public class LegalManager : MonoBehaviour 
{
    public enum YesNoRequest
    {
        forPrivacyPolicy,
        forFAQ,
        forCustomerSupport
    }

    public GameObject[] m_acceptLegalGroup;
    public GameObject[] m_supportButtonsGroup;
    public GameObject[] m_exitVRConfirmationGroup;
    public GameObject[] m_reallyexitVRGroup;

    protected AndroidJavaObject androidActivity;

    /// <summary>
    /// ShowYesNoFor sets this and completeRequestAfterDelay reads it five seconds later. If
    /// ShowYesNoFor runs again within that delay, the newer request is the one opened.
    /// </summary>
    YesNoRequest m_YesNoRequest;

    public string m_sceneToLoad;

    public void ShowYesNoFor(YesNoRequest _YesNoRequest)
    {
        setGroupDisplay(m_acceptLegalGroup, false);
        setGroupDisplay(m_supportButtonsGroup, false);
        setGroupDisplay(m_exitVRConfirmationGroup, true);
        setGroupDisplay(m_reallyexitVRGroup, false);
        m_YesNoRequest = _YesNoRequest;
    }

    /// <summary>
    /// The array and each element must be non-null. A null entry throws a NullReferenceException
    /// part way through, leaving the earlier objects already switched.
    /// </summary>
    void setGroupDisplay(GameObject[] _objs, bool _on)
    {
        foreach (GameObject go in _objs)
        {
            go.SetActive(_on);
        }
    }
    
    /// <summary>
    /// Re-reads the saved flag, so the user returns to the same screen that Start would pick.
    /// </summary>
    public void cancelYesNoRequest()
    {
        if (SaveData.getLegalAccepted())
        {
            ShowSupportButtons();
        }
        else
        {
            ShowLegalToAccept();
        }
    }

    void runExitFromVR()
    {
        runOnAndroidUiThread(exitFromVR);
    }
    /// <summary>
    /// Wraps target in an AndroidJavaRunnable and posts it to the current Unity activity's UI
    /// thread. It works only in an Android player.
    /// </summary>
    static void runOnAndroidUiThread(System.Action target)
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("runOnUiThread", new AndroidJavaRunnable(target));
            }
        }
    }

    void exitFromVR()
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                AndroidJavaClass dreamApi = new AndroidJavaClass("com.google.vr.ndk.base.DaydreamApi");
                if (dreamApi == null)
                {
                    Debug.Log("999999 API NULL");
                }
                else
                {
                    Debug.Log("999999 API OK");
                }
                // create takes the activity and returns the Daydream API object. The logs before
                // and after only report whether each Java object came back null.
                AndroidJavaObject daydreamApi = dreamApi.CallStatic<AndroidJavaObject>("create", obj_Activity);
                if (daydreamApi == null)
                {
                    Debug.Log("999999 DREAM NULL");
                }
                else
                {
                    Debug.Log("999999 DREAM OK");
                }
                int requestCode = 0;
                // Passes request code 0 and a null third argument.
                daydreamApi.Call("exitFromVr", obj_Activity, requestCode, null);
                Debug.Log("999999 kikette ");
                
            }
        }
    }

    void showRealVRExit()
    {
        setGroupDisplay(m_exitVRConfirmationGroup, false);
        setGroupDisplay(m_reallyexitVRGroup, true);
        StartCoroutine(completeRequestAfterDelay());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a time scale of 0 holds the request back. Each enum
    /// value maps to exactly one page, and the support buttons come back afterwards whatever the
    /// request was.
    /// </summary>
    IEnumerator completeRequestAfterDelay()
    {
        yield return new WaitForSeconds(5);
        switch(m_YesNoRequest)
        {
            case YesNoRequest.forCustomerSupport:completeCustomerSupportRequest();break;
            case YesNoRequest.forFAQ:completeFAQRequest();break;
            case YesNoRequest.forPrivacyPolicy:completePrivacyPolicyRequest();break;
        }
        ShowSupportButtons();
    }
    
    public void completeYesNoRequest()
    {
        showRealVRExit();
    }

    void Start()
    {
        if (SaveData.getLegalAccepted())
        {
            ShowSupportButtons();
        }
        else
        {
            ShowLegalToAccept();
        }
    }

    public void ShowLegalToAccept()
    {
        setGroupDisplay(m_acceptLegalGroup, true);
        setGroupDisplay(m_supportButtonsGroup, false);
        setGroupDisplay(m_exitVRConfirmationGroup, false);
    }

    public void ShowSupportButtons()
    {
        setGroupDisplay(m_acceptLegalGroup, false);
        setGroupDisplay(m_supportButtonsGroup, true);
        setGroupDisplay(m_exitVRConfirmationGroup, false);
        setGroupDisplay(m_reallyexitVRGroup, false);
    }

    void completeCustomerSupportRequest()
    {
        Application.OpenURL("https://support.example/");
    }

    void completeFAQRequest()
    {
        Application.OpenURL("https://support.example/virtualrabbidsthebigplan");
    }

    void completePrivacyPolicyRequest()
    {
        string lang = BootManager.GetSystemLanguage();
        string countryCode = BootManager.GetSystemCountryCode();
        // If BootManager returns en and US, the path ends in en-US.
        string url = "https://legal.example/privacypolicy/" + lang + "-" + countryCode;

        Application.OpenURL(url);
    }

}
