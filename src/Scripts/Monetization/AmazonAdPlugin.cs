/*
 * Adapts a second Java ad plugin to the PBAdPlugin overrides and does native work only on Android.
 * CreatePlugin and Awake set it up the same way as the other providers: register with AdManager,
 * load the Java class, name the object for callbacks, check the plugin version and initialize it
 * with the current activity. Update refreshes a visible banner every refreshRate seconds. While
 * the screen is in landscape, banners are hidden instead of being shown or requested. The
 * interstitial is created in Java once, on the first request, and isInterstitialReady reports
 * false until then.
 */
using UnityEngine;

public class AmazonAdPlugin : PBAdPlugin
{
	public const string pluginName = "com.valranix.unity.AmazonAdPlugin";
	const string pluginVersion = "1.2.1";
	
    private static AndroidJavaClass pluginClass = null;
	/// <summary>
	/// Guards the one-time createInterstitialAd call. It is only ever set to true, so later
	/// requests reuse the interstitial already created.
	/// </summary>
	private bool didCallCreateInterstitial = false;
	
	public AmazonAdPlugin () : base()
	{
	}

    public static void CreatePlugin(GameObject adManagerObject)
    {
        GameObject amazonGameObject = new GameObject();
        AmazonAdPlugin plugin = amazonGameObject.AddComponent<AmazonAdPlugin>();

        if (adManagerObject != null)
        {
            amazonGameObject.transform.parent = adManagerObject.transform;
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
		providerName = PB_AmazonAds;
		bannerAppID = PBProjectProperties.AmazonAppID;
		interstitialAppID = PBProjectProperties.AmazonAppID;
		
		gameObject.name = "_" + this.GetType().ToString();

        SetCallbackHandlerName(gameObject.name);

        DontDestroyOnLoad(this);

        lastTime = Time.realtimeSinceStartup;
        // Sets 60 seconds between automatic banner refreshes in Update; a value of 0 turns
        // refreshing off.
        refreshRate = 60;

        // set up the plugin
        if(Application.platform == RuntimePlatform.Android)
        {
            string version = pluginClass.GetStatic<string>( "VERSION");
		    // A version mismatch returns before initializePlugin, so the Java side is never handed
		    // the activity.
		    if (version!=pluginVersion)
            {
                Debug.LogError( "com.valranix.unity.AmazonAdPlugin version is : "+version+", expected "+pluginVersion);
				return;
            }
			
			Debug.Log("com.valranix.unity.AmazonAdPlugin version is : " +version);
            AndroidJavaClass activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject actObj = activity.GetStatic<AndroidJavaObject>("currentActivity" );
			pluginClass.CallStatic("initializePlugin", actObj );
			actObj.Dispose();
			activity.Dispose();
        }
    }
	
	
	// Update is called once per frame
	void Update () 
	{
		// Refreshes only while the banner is created, valid and visible. Each request resets
		// lastTime, so with refreshRate 60 a banner requested at 10 s is requested again on the
		// first frame after 70 s.
		if (bannerEnabled && !bannerInvalid && adVisible && refreshRate != 0)
		{
			float diffTime = Time.realtimeSinceStartup - lastTime;
			if (diffTime > refreshRate)
			{
				RequestBannerAd(false);
			}
		}
	}
	
	/// <summary>
	/// This provider passes no test device IDs on.
	/// </summary>
	public override void SetTestDeviceIDs(string[] deviceIDs)
	{
	}

	public override void CreateBannerView(string publisherId, string adSize, bool positionAtTop)
	{	
		// Cleared first so the banner stays disabled off Android, which also makes OnReceiveAd and
		// OnFailedToReceiveAd return early. adSize is never sent to Java.
		bannerEnabled = false;
		
		if(Application.platform == RuntimePlatform.Android)
		{
			//create an ad banner view
            pluginClass.CallStatic("createBannerView", publisherId, positionAtTop);
			bannerEnabled = true;
			adVisible = false;
			bannerInvalid = false;
			lastTime = Time.realtimeSinceStartup;
		}
	}

	public override void RecreateBannerView()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// Recreation is left to Java; no stored size, position or ID is passed.
			pluginClass.CallStatic("reCreateBannerView");
			bannerEnabled = true;
			adVisible = false;
			bannerInvalid = false;
			lastTime = Time.realtimeSinceStartup;
		}
	}
	
	public override int GetAdHeight()
	{
		// Returns 90 off Android, for an invalid banner, or when the Java string lacks the
		// expected form.
		int adHeight = 90;
		
		if (Application.platform != RuntimePlatform.Android || bannerInvalid)
		{
			return adHeight;
		}
        string adSize = pluginClass.CallStatic<string>("getAdSize");
		Vector2 mSize = Vector2.zero;
		// Expects "SIZE: width,height". For example, "SIZE: 320,50" becomes "320,50", then
		// ["320","50"], giving height 50. If a conversion throws, y stays 0 and the assignment
		// after the catch still runs, so 0 is returned.
		if (adSize.StartsWith("SIZE: ") && adSize.Length > 9)
		{
			adSize = adSize.Substring(6);
			string[] arr = adSize.Split(new char[]{','});
			if (arr.Length == 2)
			{
				try {
					mSize.x = System.Convert.ToInt32(arr[0]);
					mSize.y = System.Convert.ToInt32(arr[1]);
				} catch
				{
					Debug.Log("Error with conversion:" + adSize);
				}
				adHeight = (int) mSize.y;
			}
		}
		return adHeight;
	}
    
	//loads Amazon ad
	public override void RequestBannerAd(bool isTesting, string extras = null)
	{
		if (Application.platform == RuntimePlatform.Android && bannerEnabled && !bannerInvalid)
		{
			didRequestAd = true;
			lastTime = Time.realtimeSinceStartup;
			lastBannerRequestFailed = false;
			// In landscape the request becomes a hide, which sets adVisible to false and stops
			// Update from refreshing until ShowBannerView runs in portrait. lastTime is still
			// reset either way.
			if (Screen.orientation == UnityEngine.ScreenOrientation.LandscapeLeft || 
				Screen.orientation == UnityEngine.ScreenOrientation.LandscapeRight) 
			{
				HideBannerView();
			} else {
				pluginClass.CallStatic("requestBannerAd", isTesting);
			}
        }
    }

	//used for Android plugin
	public override void SetCallbackHandlerName(string callbackHandlerName)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			pluginClass.CallStatic("setCallbackHandlerName", callbackHandlerName );
		}
	}
    
    //hides Amazon ad
	public override void HideBannerView()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			pluginClass.CallStatic("hideBannerView");
			adVisible = false;
		}
	}
	
	//shows Amazon ad
	public override void ShowBannerView()
	{
		// Requires a created banner. In landscape it hides the banner; otherwise it shows only a
		// valid one. Both timers are reset in either case.
		if (bannerEnabled && Application.platform == RuntimePlatform.Android) 
		{
			if (Screen.orientation == UnityEngine.ScreenOrientation.LandscapeLeft ||
				Screen.orientation == UnityEngine.ScreenOrientation.LandscapeRight) {
				HideBannerView();
			} else if (!bannerInvalid) {
			
				pluginClass.CallStatic("showBannerView");
				adVisible = true;
			}
			lastTime = Time.realtimeSinceStartup;
			displayedTime = Time.realtimeSinceStartup;
		}
	}

	public void OnReceiveAd(string unusedMessage)
	{
		// Banner callbacks are ignored while the banner is disabled, which is always the case off
		// Android.
		if (!bannerEnabled)
		{
			return;
		}
		onRecieveAd ();
	}
	
	public void OnFailedToReceiveAd(string message)
	{
		if (!bannerEnabled) 
		{
			return;
		}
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
	
	
	// loads Amazon ad
	public override void RequestInterstitialAd(bool isTesting, string AdID) 
	{
		// The activity and AdID are used only on the first call, so a different AdID passed later
		// has no effect.
		if (!didCallCreateInterstitial && Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject actObj = activity.GetStatic<AndroidJavaObject>("currentActivity" );
			pluginClass.CallStatic("createInterstitialAd" , actObj, AdID);
			actObj.Dispose();
			activity.Dispose();
			didCallCreateInterstitial = true;
		}
		
		// These flags are set on every platform, because the only platform check above guards
		// creation.
		interstitialEnabled = true;
		isInterstitialReady();
		
		didRequestInterstitial = true;
		lastInterstitialRequestTime = Time.realtimeSinceStartup;
	}
	
	// returns true if the Amazon ad is ready to show.
	public override bool isInterstitialReady()
	{
		// Also false until createInterstitialAd has been called. The cooldown after it compares
		// elapsed seconds since the last display with minTimeBetweenInterstitials.
		if (Application.platform != RuntimePlatform.Android || !interstitialEnabled || !didCallCreateInterstitial)
		{
			return false;
		}
		if ((Time.realtimeSinceStartup - lastTimeInterstitialDisplayed) < minTimeBetweenInterstitials)
		{
			return false;
		}
		return pluginClass.CallStatic<bool>("isInterstitialReady");
	}
	
	// shows the Amazon ad
	public override bool showInterstitial(bool isTesting)
	{
		if (Application.platform != RuntimePlatform.Android || !interstitialEnabled)
		{
			return false;
		}
		// isTesting is not passed to Java here.
		pluginClass.CallStatic("showInterstitialAd");
		
		return true;
	}
	
	public override bool didShowInterstitial()
	{
		// Reports false until an interstitial has been requested.
		if (Application.platform != RuntimePlatform.Android || !interstitialEnabled)
		{
			return false;
		}
		return pluginClass.GetStatic<bool>( "DidShowInterstitial");
	}
}
