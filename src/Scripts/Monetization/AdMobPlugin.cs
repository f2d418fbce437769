/*
 * Wraps a Java ad plugin behind the PBAdPlugin overrides for banners and interstitials, and does
 * native work only on Android. CreatePlugin builds a GameObject carrying this component and
 * registers it with AdManager. Awake then loads the Java class, sets the provider IDs and a
 * density-scaled banner height, registers this object's name for callbacks, and checks the plugin
 * version before initializing it with the current activity. The public On... methods pass Java
 * callbacks on to the base-class handlers.
 */
using UnityEngine;

public class AdMobPlugin : PBAdPlugin
{
	private const string pluginName = "com.google.unity.GPAdMobPluginPB";
	const string pluginVersion = "1.2.1";
	/// <summary>
	/// This is static, so every instance shares it. It stays null off Android, which is why each
	/// native call below is behind a platform check.
	/// </summary>
	private static AndroidJavaClass pluginClass = null;
	public AdMobPlugin () : base()
	{
	}

	public static void CreatePlugin(GameObject adManagerObject)
	{
		GameObject admobGameObject = new GameObject();
		AdMobPlugin plugin = admobGameObject.AddComponent<AdMobPlugin>();
		
		if (adManagerObject != null)
		{
			admobGameObject.transform.parent = adManagerObject.transform;
		}

		AdManager.AddPluginToList(plugin);
	}

	// Use this for initialization
	void Awake () 
	{
		if (UnityEngine.Application.platform == RuntimePlatform.Android)
		{
			pluginClass = new AndroidJavaClass (pluginName);
		}
		providerName = PB_AdMob;
        bannerAppID = PBProjectProperties.AdMobBannerID;
		interstitialAppID = PBProjectProperties.AdMobInterstitialID;

		// The height is 50 scaled by density relative to 160 dpi, with .9 added before truncation.
		// For example, 320 dpi gives 100.9, stored as 100, and 213 dpi gives about 67.46, stored
		// as 67. A reported dpi of 0 falls back to 50.
		if (Screen.dpi == 0)
		{
			adHeight = 50;
		}
		else
		{
			adHeight = (int)(.9f + 50 * Screen.dpi / 160);
		}

		// The object name is what gets registered with the Java side, so it must be set first.
		// Here it becomes "_AdMobPlugin".
		gameObject.name = "_" + this.GetType().ToString();
		callbackname = gameObject.name;
		SetCallbackHandlerName(gameObject.name);
		
		DontDestroyOnLoad(this);
		
		didRequestAd = false;
		lastTime = Time.realtimeSinceStartup;
		
		// set up the plugin
		if(Application.platform == RuntimePlatform.Android)
		{
			string version = pluginClass.GetStatic<string>( "VERSION");
			// On a version mismatch the method returns before initializePlugin, so the Java plugin
			// never receives the activity.
			if (version!= pluginVersion)
			{
				Debug.LogError( "com.google.unity.GPAdMobPluginPB version is : "+version+", expected "+pluginVersion);
				return;
			}
			
			Debug.Log("com.google.unity.GPAdMobPluginPB version is : " +version);
			AndroidJavaClass activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject actObj = activity.GetStatic<AndroidJavaObject>("currentActivity");
			pluginClass.CallStatic("initializePlugin", actObj );
			actObj.Dispose();
			activity.Dispose();
		}
	}
	
	
	public override void CreateBannerView(string publisherId, string adSize, bool positionAtTop)
	{
		// The caller's size and position are stored before the platform check so that
		// RecreateBannerView can replay them.
		bannerAdSize = adSize;
		bannerAdPosition = positionAtTop;
		
		// On Android the size sent to Java is always replaced with "SMART_BANNER", while
		// bannerAdSize keeps the caller's value.
		if(Application.platform == RuntimePlatform.Android)
		{
			//create an ad banner view
			adSize = "SMART_BANNER";
			SetCallbackHandlerName(callbackname);
			pluginClass.CallStatic( "createBannerView", publisherId, adSize, positionAtTop);
			bannerEnabled = true;
			bannerInvalid = false;
			
			lastTime = Time.realtimeSinceStartup;
		}
		adVisible = false;
	}
	
	// This clears the banner and creates it a new one (to ensure its hidden properly)
	public override void RecreateBannerView()
	{
		Debug.Log ("Recreating the banner view!");
		// This replays the size and position from the last CreateBannerView, but always uses
		// bannerAppID as the publisher ID.
		CreateBannerView(bannerAppID, bannerAdSize, bannerAdPosition);
	}
	
	public override void SetTestDeviceIDs(string[] deviceIDs)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// The cast to object makes the array reach the Java method as one argument instead of
			// being spread across the params list.
			pluginClass.CallStatic("setTestDeviceIDs", (object)deviceIDs );
		}
    }
	
	public override int GetAdHeight()
	{
		// This local shadows the adHeight field set in Awake. The result is 50 off Android or for
		// an invalid banner; otherwise it is the Java static AdHeight.
		int adHeight = 50;
		if (Application.platform != RuntimePlatform.Android || bannerInvalid)
		{
			return adHeight;
		}
		adHeight = pluginClass.GetStatic<int>("AdHeight");
			
		return adHeight;
	}
    
	//loads admob ad
	public override void RequestBannerAd(bool isTesting, string extras = null)
	{
		if (Application.platform != RuntimePlatform.Android || bannerInvalid)
		{
			return;
		}
		didRequestAd = true;
		lastTime = Time.realtimeSinceStartup;
		lastBannerRequestFailed = false;
		bannerEnabled = true;
		pluginClass.CallStatic("requestBannerAd", isTesting, extras);
	}
	
	//used for Android plugin
	public override void SetCallbackHandlerName(string callbackHandlerName)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			pluginClass.CallStatic("setCallbackHandlerName", callbackHandlerName );
		}
	}
    
	//hides Admob ad
	public override void HideBannerView()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		pluginClass.CallStatic("hideBannerView");
		adVisible = false;
		// A displayedTime of 0 means not shown; ShowBannerView sets it to the time of showing.
		displayedTime = 0;
	}
	
	//shows Admob ad
	public override void ShowBannerView()
	{
		if(Application.platform != RuntimePlatform.Android || bannerInvalid) 
		{
			return;
		}
		pluginClass.CallStatic("showBannerView");
		adVisible = true;
		displayedTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Each callback takes one string and reaches this object through the name registered in Awake.
	/// Only the failure callback passes its message on.
	/// </summary>
	public void OnReceiveAd(string unusedMessage)
	{
		onRecieveAd ();
	}
	
	public void OnFailedToReceiveAd(string message)
	{
		onFailedToReceiveAd( message);
	}
	public void OnPresentScreen(string unusedMessage)
	{
		onShowingOverlay ();
	}
	
	public void OnDismissScreen(string unusedMessage)
	{
		onDismissedOverlay ();
	}
	
	public void OnLeaveApplication(string unusedMessage)
	{
		onLeavingApplication ();
	}
	
	
	// loads admob ad
	public override void RequestInterstitialAd(bool isTesting, string AdMobID) 
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		interstitialEnabled = true;
		pluginClass.CallStatic("requestInterstitialView", isTesting, AdMobID);
		
		didRequestInterstitial = true;
		lastInterstitialRequestTime = Time.realtimeSinceStartup;
	}
	
	// returns true if the admob ad is ready to show.
	public override bool isInterstitialReady()
	{
		if (Application.platform != RuntimePlatform.Android || !interstitialEnabled)
		{
			return false;
		}
		
		// This cooldown applies before Java is asked. For example, with
		// minTimeBetweenInterstitials at 30 and the last display at 100 s, a check at 120 s gives
		// 20 < 30 and returns false.
		if ((Time.realtimeSinceStartup - lastTimeInterstitialDisplayed) < minTimeBetweenInterstitials)
		{
			return false;
		}
		return pluginClass.CallStatic<bool> ("interstitialReady");
	}
	
	// shows the admob ad
	public override bool showInterstitial(bool isTesting)
	{
		if (Application.platform != RuntimePlatform.Android || !interstitialEnabled)
		{
			return false;
		}
		// Returns true as soon as the show call is made, without checking readiness;
		// didShowInterstitial reads the outcome from Java.
		pluginClass.CallStatic("showInterstitial", isTesting );
		
		return true;
	}
	
	public override bool didShowInterstitial()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return false;
		}
		return pluginClass.GetStatic<bool>( "DidShowInterstitial");
	}
	
}
