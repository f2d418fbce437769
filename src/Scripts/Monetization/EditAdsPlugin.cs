/*
 * A provider that makes no native calls. It registers with AdManager like the others and fills its
 * IDs from the MoPub properties, but every banner and interstitial override does nothing or
 * returns false, and the banner height is fixed at 90. Only the overlay, leave-application and
 * OnAdLoaded/OnAdFailed methods pass events on to the base-class handlers.
 */
using UnityEngine;

public class EditAdsPlugin : PBAdPlugin
{
	public const string pluginName = "com.valranix.editorAds";

	public EditAdsPlugin () : base()
	{
	}

	public static void CreatePlugin(GameObject adManagerObject)
	{
		GameObject editsAdsGameObject = new GameObject();
		EditAdsPlugin plugin = editsAdsGameObject.AddComponent<EditAdsPlugin>();
		
		if (adManagerObject != null)
		{
			editsAdsGameObject.transform.parent = adManagerObject.transform;
		}
		
		AdManager.AddPluginToList(plugin);
	}

	// Use this for initialization
	void Awake ()
	{
		providerName = PB_EditorAds;
		bannerAppID = PBProjectProperties.MoPubBannerID;
		interstitialAppID = PBProjectProperties.MoPubInterstitialID;
		
		gameObject.name = "_" + this.GetType().ToString();
		
		SetCallbackHandlerName(gameObject.name);
		
		DontDestroyOnLoad(this);
		
		lastTime = Time.realtimeSinceStartup;
		refreshRate = 60;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	public override void SetTestDeviceIDs(string[] deviceIDs)
	{
	}
	
	public override void CreateBannerView(string publisherId, string adSize, bool positionAtTop)
	{	
		// The banner stays disabled whenever it is created.
		bannerEnabled = false;
	}
	
	public override void RecreateBannerView()
	{
	}
	
	public override int GetAdHeight()
	{
		int adHeight = 90;
		return adHeight;
	}
	
	public override void RequestBannerAd(bool isTesting, string extras = null)
	{
	}
	
	public override void SetCallbackHandlerName(string callbackHandlerName)
	{
	}
	
	public override void HideBannerView()
	{
	}
	
	public override void ShowBannerView()
	{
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
	
	
	public override void RequestInterstitialAd(bool isTesting, string AdID) 
	{
	}
	
	public override bool isInterstitialReady()
	{
		return false;
	}
	
	public override bool showInterstitial(bool isTesting)
	{
		return false;
	}
	
	public override bool didShowInterstitial()
	{
		return false;
	}
	
	public void OnInterstitialLoaded()
	{
	}
	
	public void OnInterstitialShown()
	{
	}
	
	
	public void OnAdLoaded()
	{
		didRequestAd = false;
		adLoaded = true;
		// A loaded banner sets the height field to 0, while GetAdHeight still returns 90.
		adHeight = 0;
		onRecieveAd();
	}
	public void OnAdFailed()
	{
		didRequestAd = false;
		adLoaded = false;
		// HideBannerView is empty here, so only the flags and the fixed failure message take
		// effect.
		HideBannerView();
		onFailedToReceiveAd("MoPub Banner Failed to Load");
	}
}
