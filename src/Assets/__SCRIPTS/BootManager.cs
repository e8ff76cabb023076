/*
 * Sets up the game's language at startup from the Android default locale, picks the scene to load
 * once it is told it may proceed, and holds Android helpers for storage permission and system UI
 * flags. Start runs setupLanguages. That method maps the locale's language code to a Localization
 * language and a sound-engine language name, then caches the language and country codes that the
 * static getters return. Update waits for canProceedToMainMenu to set a one-shot flag, then loads
 * the legal scene or the first scene depending on whether the legal terms were accepted. When
 * their Java calls throw inside their try blocks, the locale lookups return the string "Error".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BootManager : MonoBehaviour 
{
	/// <summary>
	/// When true, Update still consumes the proceed signal but loads no scene.
	/// </summary>
	public bool m_disableAutoLoad;
	/// <summary>
	/// Update loads this scene once the legal terms are accepted; while they are not, it loads
	/// m_legalSceneName instead.
	/// </summary>
	public string m_firstSceneName;
	public string m_legalSceneName;
	/// <summary>
	/// One-shot flag set by canProceedToMainMenu and cleared by the next Update, so each call
	/// triggers at most one scene load.
	/// </summary>
	bool canProceed = false;

	/// <summary>
	/// Returns the language code of the JVM default locale, for example "fr". Any exception from
	/// the Java bridge yields "Error".
	/// </summary>
	public static string GetLanguage()
	{
		try
		{
			AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject  locale_default = cls.CallStatic<AndroidJavaObject>("getDefault");
			string locale_lang = locale_default.Call<string>("getLanguage");
			return locale_lang;
		}
		catch (Exception)
		{
			// Error case when it is not possible to know the current local
			return "Error";
		}
	}

	/// <summary>
	/// Returns the default locale's display language, named in the locale built from "english" and
	/// "US". Exceptions yield "Error".
	/// </summary>
	public static string GetDisplayLanguage()
	{
		// Example how to get information about the locale
		try
		{
			AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject lang_english = new AndroidJavaObject ("java.util.Locale" , "english" , "US" );
			AndroidJavaObject  locale_default = cls.CallStatic<AndroidJavaObject>("getDefault");
			string locale_display_lang = locale_default.Call<string>("getDisplayLanguage" , lang_english );
			return locale_display_lang;
		}
		catch (Exception)
		{
			// Error case when it is not possible to know the current local
			return "Error";
		}
	}

	/// <summary>
	/// Returns the three-letter language code of the default locale through getISO3Language, or
	/// "Error" if the Java call throws.
	/// </summary>
	public static string GetISO3Language()
	{
		// Example how to get information about the locale
		try
		{
			AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject  locale_default = cls.CallStatic<AndroidJavaObject>("getDefault");
			string locale_iso3_lang = locale_default.Call<string>("getISO3Language");
			return locale_iso3_lang;
		}
		catch (Exception)
		{
			// Error case when it is not possible to know the current local
			return "Error";
		}
	}

	/// <summary>
	/// Reads the network country code from the current activity's phone service. Only the
	/// getNetworkCountryIso call is inside the try, so an exception from the activity lookup or
	/// from getSystemService reaches the caller.
	/// </summary>
	static string getNetWorkCountry()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject manager = jo.Call<AndroidJavaObject>("getSystemService", "phone");
			try
			{
				string country = manager.Call<string>("getNetworkCountryIso");
				Debug.Log("getCountry from NetWork " + country);
				return country;
			}
			catch (Exception)
			{
				// Error case when it is not possible to know the current local
				return "Error";
			}
		}
	}

	/// <summary>
	/// Prefers the network country and falls back to the default locale's country when the network
	/// result is "Error" or empty. For example, a network result of "" with a locale country of
	/// "FR" returns "FR".
	/// </summary>
	static string getSystemCountryISO()
	{
		string country = getNetWorkCountry();
		if (country != "Error" && country != "")
			return country;

		try
		{
			AndroidJavaClass cls = new AndroidJavaClass("java.util.Locale");
			AndroidJavaObject  locale_default = cls.CallStatic<AndroidJavaObject>("getDefault");
			string country2 = locale_default.Call<string>("getCountry");
			Debug.Log("getCountry from Locale " + country2);
			return country2;
		}
		catch (Exception)
		{
			// Error case when it is not possible to know the current local
			return "Error";
		}
	}

	/// <summary>
	/// setupLanguages fills both fields, and both stay null until Start has run, so the getters
	/// below return null before then.
	/// </summary>
	static string currentCountryCode;
	static string currentSystemLanguage;

	public static string GetSystemCountryCode()
	{
		return currentCountryCode;
	}

	public static string GetSystemLanguage()
	{
		return currentSystemLanguage;
	}
	
	/// <summary>
	/// Maps the code from GetLanguage onto a SystemLanguage. Only "de", "fr", "es" and "ja" are
	/// recognised; every other code, including "Error", yields English. For example, "es" gives
	/// Spanish.
	/// </summary>
	public static SystemLanguage getRealSystemLanguage()
	{
		SystemLanguage lang = SystemLanguage.English;

		string languageCode = GetLanguage();
		if (languageCode == "de")
			lang = SystemLanguage.German;
		if (languageCode == "fr")
			lang = SystemLanguage.French;
		if (languageCode == "es")
			lang = SystemLanguage.Spanish;
		if (languageCode == "ja")
			lang = SystemLanguage.Japanese;

		Debug.Log("GetLanguage returned " + languageCode);
		Debug.Log("GetRealsystemLanguage returned " + lang.ToString());
		return lang;
	}

	/// <summary>
	/// Applies the detected language to the text localisation and to the sound engine, which takes
	/// a language name string. For example, a "de" locale sets Localization German and sound
	/// language "German", while an unrecognised locale sets English and "English(US)". It must run
	/// before anything reads GetSystemLanguage or GetSystemCountryCode.
	/// </summary>
	void setupLanguages()
	{
		SystemLanguage systemLanguage = getRealSystemLanguage();

		Localization.Language lang = Localization.Language.English;

		string pCurrentCountryLanguage;

		switch (systemLanguage)
		{
			case SystemLanguage.French:
			{
				lang = Localization.Language.French;
				pCurrentCountryLanguage = "French(France)";
			}
			break;

			case SystemLanguage.German:
			{
				lang = Localization.Language.German;
				pCurrentCountryLanguage = "German";
			}
			break;

			// Basque and Catalan share the Spanish text and the Spanish(Mexico) sound language.
			case SystemLanguage.Basque:
			case SystemLanguage.Catalan:
			case SystemLanguage.Spanish:
			{
				lang = Localization.Language.Spanish;
				pCurrentCountryLanguage = "Spanish(Mexico)";
			}
			break;

			case SystemLanguage.Japanese:
			{
				lang = Localization.Language.Japanese;
				pCurrentCountryLanguage = "Japanese";
			}
			break;

			default:
			{
				// English default
				lang = Localization.Language.English;
				pCurrentCountryLanguage = "English(US)";
			}
			break;
		}

		Localization.Strings.CurrentLanguage = lang;

		AkSoundEngine.SetCurrentLanguage (pCurrentCountryLanguage);
		// The cached code is read again from the locale rather than taken from systemLanguage, so
		// it keeps codes the switch folds into English, such as "it".
		currentSystemLanguage = GetLanguage();
		currentCountryCode = getSystemCountryISO();
		Debug.Log ("Code LL-CC : " + currentSystemLanguage + "-" + currentCountryCode);
	}

	private void Awake()
	{
	}

	private void OnPause()
	{
	}

	/// <summary>
	/// Unity calls OnApplicationPause and OnApplicationFocus on pause and focus changes. They and
	/// OnResume each forward to HideSystemBar whatever the flag value.
	/// </summary>
	private void OnResume()
	{
		HideSystemBar();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		HideSystemBar();
	}
	
	void OnApplicationFocus(bool hasFocus)
	{
		HideSystemBar();
	}

	/// <summary>
	/// checkPermissions and askPermissions test only the first entry. permissionList holds the
	/// statuses from the latest request callback and is shared by every call.
	/// </summary>
	static string[] permissionNames = { "android.permission.READ_EXTERNAL_STORAGE" };
	static List<GvrPermissionsRequester.PermissionStatus> permissionList = new List<GvrPermissionsRequester.PermissionStatus>();

	void Start () 
	{
		string chain = Localization.Strings.Get(Localization.StringID.ID_69);

		// Language setup runs here, so the cached codes exist only from this object's Start on.
		setupLanguages ();
	}

	/// <summary>
	/// Can be called at any time; the scene load itself happens in the next Update.
	/// </summary>
	public void canProceedToMainMenu()
	{
		canProceed = true;
	}

	void Update () 
	{
		if (canProceed)
		{
			canProceed = false;

			if(!m_disableAutoLoad)
			{
				// The legal-accepted flag from SaveData decides the target scene: accepted loads
				// m_firstSceneName, otherwise m_legalSceneName.
				if(SaveData.getLegalAccepted())
					loadingManager.Instance.LoadScene(m_firstSceneName, true);
				else
					loadingManager.Instance.LoadScene(m_legalSceneName, true);
			}
		}
	}

	/// <summary>
	/// Reports whether storage read permission is already granted, without asking for it. Returns
	/// false both when the permission is denied and when GvrPermissionsRequester.Instance is null.
	/// </summary>
	internal static bool checkPermissions()
	{
		GvrPermissionsRequester permissionsRequester = GvrPermissionsRequester.Instance;
		bool previouslyGranted = false;
		if (permissionsRequester != null)
		{
			previouslyGranted = permissionsRequester.IsPermissionGranted(permissionNames[0]);
			if (previouslyGranted)
			{
				Debug.Log ("****** ExternalStorage permission already granted! ****");
				return true ;
			}
			else
			{
				Debug.Log ("****** !!!!!!!!!!! no granted ****");
				return false ;
			}
		}
		Debug.Log ("****** Permission requester cannot be initialized. ****");
		return false ;
	}

	/// <summary>
	/// Returns true at once if the permission is already granted. Otherwise it starts a request
	/// whose callback refills permissionList, then answers from that list as it stands when the
	/// request call returns: true only if its first status is granted, false if the list is empty
	/// or denied.
	/// </summary>
	internal static bool askPermissions()
	{
		GvrPermissionsRequester permissionsRequester = GvrPermissionsRequester.Instance;
		bool previouslyGranted = false;
		if (permissionsRequester != null)
		{
			previouslyGranted = permissionsRequester.IsPermissionGranted(permissionNames[0]);
			if (previouslyGranted)
			{
				Debug.Log ("****** ExternalStorage permission already granted! ****");
				return true ;
			}
			else
			{
				Debug.Log ("****** !!!!!!!!!!! no granted ****");
			}
		}
		else
		{
			Debug.Log ("****** Permission requester cannot be initialized. ****");
		}

		if (!previouslyGranted && permissionsRequester != null)
		{
			// ShouldShowRational only adds a log line here; the request is made either way.
			if (permissionsRequester.ShouldShowRational(permissionNames[0])) 
			{
				Debug.Log ("****** Please grant permission when prompted ****");
			} 
		
			permissionsRequester.RequestPermissions(permissionNames,
				(GvrPermissionsRequester.PermissionStatus[] permissionResults) =>
				{
					// Cleared first so the list holds only this request's results.
					permissionList.Clear();
					permissionList.AddRange(permissionResults);
					string result = string.Empty;
					foreach (GvrPermissionsRequester.PermissionStatus status in permissionList) {
						result += status.Name + ": " + (status.Granted ? "Granted" : "Denied") + "\n";
					}
					Debug.Log ("******List ******");
					Debug.Log (result);
					Debug.Log ("******end ******");
				});
		}
		Debug.Log ("****** Getting result  ******");
		// An empty list means no callback has filled it yet, which yields false.
		if (permissionList.Count > 0)
		{
			GvrPermissionsRequester.PermissionStatus perm = permissionList[0];
			if (!perm.Granted)
			{
				Debug.Log ("****** NO GRANTED !!!!!!!!!!!!!!!!!!!!!!!!! ******");
			}
			else
			{
				Debug.Log ("****** GRANTED YOUPI ******");
				return true;
			}
		}
		else
		{
			Debug.Log ("****** NONE ******");
		}
		return false ;
	}

	/// <summary>
	/// HideSystemBarOnThread applies this flag set. The summed values match HIDE_NAVIGATION,
	/// FULLSCREEN, LAYOUT_STABLE, LAYOUT_FULLSCREEN and IMMERSIVE_STICKY below.
	/// </summary>
	private static int systemUiVisibilityValue = 5382; // 2 + 4 + 256 + 1024 + 4096

	/// <summary>
	/// Values of Android's View.SYSTEM_UI_FLAG constants, used in composing
	/// systemUiVisibilityValue.
	/// </summary>
	private const int VIEW_SYSTEM_UI_FLAG_VISIBLE                     = 0x00000000;
	private const int VIEW_SYSTEM_UI_FLAG_LOW_PROFILE                 = 0x00000001;
	private const int VIEW_SYSTEM_UI_FLAG_HIDE_NAVIGATION             = 0x00000002;
	private const int VIEW_SYSTEM_UI_FLAG_FULLSCREEN                  = 0x00000004;
	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_STABLE               = 0x00000100;
	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION      = 0x00000200;
	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN           = 0x00000400;
	private const int VIEW_SYSTEM_UI_FLAG_IMMERSIVE                   = 0x00000800;
	private const int VIEW_SYSTEM_UI_FLAG_IMMERSIVE_STICKY            = 0x00001000;
	
	/// <summary>
	/// Wraps the action in a Java Runnable and posts it to the current activity's UI thread. The
	/// Java handles are disposed once the call is posted, and the action runs later on that thread.
	/// </summary>
	private static void runOnAndroidUiThread(Action target)
	{
		using (var activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity      = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			activity.Call("runOnUiThread", new AndroidJavaRunnable(target));
		}
	}

	void HideSystemBar()
	{
	}
	
	/// <summary>
	/// Sets the system UI visibility flags on the activity's decor view. Android requires view
	/// changes on the UI thread, so this needs to run there, for example through
	/// runOnAndroidUiThread.
	/// </summary>
	void HideSystemBarOnThread()
	{
		using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (var window = currentActivity.Call<AndroidJavaObject>("getWindow"))
		using (var view = window.Call<AndroidJavaObject>("getDecorView"))
		{
			view.Call("setSystemUiVisibility", systemUiVisibilityValue);
		}
	}
}
