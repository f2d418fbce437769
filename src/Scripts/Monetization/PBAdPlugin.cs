/*
 * Defines the common base for ad-provider components: subclasses implement the banner and
 * interstitial calls, while the shared fields hold request timing, load and visibility state.
 * CreatePluginCalled maps a provider code to the matching plugin's CreatePlugin and attaches the
 * plugin to the AdManager's GameObject. Provider callbacks arrive through the on... methods, which
 * record the reporting plugin in the static currentAdPlugin before raising the matching event.
 * checkAdHeight passes the measured banner height to AdManager, and disable drops all listeners
 * and turns the plugin off.
 */
using System;
using UnityEngine;

public abstract class PBAdPlugin : MonoBehaviour
{
	/// <summary>
	/// Provider codes accepted by CreatePluginCalled; PB_IADS has no case there, so passing it logs
	/// a warning and returns false.
	/// </summary>
	public const string PB_AdMob="ADMOB";
	public const string PB_AmazonAds="AMZN";
	public const string PB_EditorAds="EDITMODE";
	public const string PB_IADS="IADS";
	
	/// <summary>
	/// Every callback method below sets this, so it names whichever plugin reported most recently.
	/// </summary>
	public static PBAdPlugin currentAdPlugin = null;
	public string providerName = null;
	public string bannerAppID = null;
	public string interstitialAppID = null;
	public string bannerAdSize = null;
	public bool bannerAdPosition = false;
    public int adHeight = 0;
    public bool adLoaded = false;
	public bool adVisible = false;
	public bool bannerEnabled = false;
	public bool interstitialEnabled = false;
	public bool lastBannerRequestFailed = false;
	public float lastTime = 0;
	public bool didRequestAd = false;
	public float refreshRate = 0;
	public float lastInterstitialRequestTime = 0;
	public bool didRequestInterstitial = false;
	public float displayedTime = 0;
	public float lastEventTime = 0;
	public string lastEvent = null;
	protected bool wasTesting = false;
	public bool bannerInvalid = false;
	
	/// <summary>
	/// Each event starts with an empty delegate, so raising it never needs a null check; disable
	/// resets them the same way to drop all subscribers.
	/// </summary>
	public event System.Action            ReceivedAd = delegate { };
	public event System.Action<string>    FailedToReceiveAd = delegate { };
	public event System.Action         	ShowingOverlay = delegate { };
	public event System.Action            DismissedOverlay = delegate { };
	public event System.Action         	LeavingApplication = delegate { };
	
	protected string callbackname = null;
	protected int actualHeight = 0;
	public float minTimeBetweenInterstitials = 0f;
	public float lastTimeInterstitialDisplayed = 0f;
	
	protected PBAdPlugin () : base()
	{
	}
	
	public abstract void CreateBannerView( string publisherId, string adSize, bool positionAtTop);
	public abstract void RecreateBannerView();
	public abstract void SetTestDeviceIDs(string[] deviceIDs);
	public abstract int GetAdHeight();
	public abstract void RequestBannerAd(bool isTesting, string extras = null);
	public abstract void SetCallbackHandlerName(string callbackHandlerName);
	public abstract void HideBannerView();
	public abstract void ShowBannerView();
	
	
	public abstract void RequestInterstitialAd(bool isTesting, string AdID);
	public abstract bool isInterstitialReady();
	public abstract bool showInterstitial(bool isTesting);
	public abstract bool didShowInterstitial();
	
	/// <summary>
	/// Returns true when a known code created a plugin, and false after logging a warning for any
	/// other value, including null, which falls to default.
	/// </summary>
	public static bool CreatePluginCalled(string pluginName)
	{
		switch (pluginName)
		{
			case PB_AdMob:
				AdMobPlugin.CreatePlugin(AdManager.getTransform().gameObject);
				break;
			case PB_AmazonAds:
				AmazonAdPlugin.CreatePlugin(AdManager.getTransform().gameObject);
				break;
			case PB_EditorAds:
				EditAdsPlugin.CreatePlugin(AdManager.getTransform().gameObject);
				break;
			default:
				Debug.LogWarning("Unknown plugin type: " + pluginName);
				return false;
		}
		return true;
	}

	public void onRecieveAd()
	{
		currentAdPlugin = this;
		lastBannerRequestFailed = false;
		ReceivedAd();
	}	
	public void onFailedToReceiveAd(string message)
	{
		currentAdPlugin = this;
		// The flag is set before the event is raised, so handlers already see the failure
		// recorded.
		lastBannerRequestFailed = true;
		FailedToReceiveAd(message);
	}	
	public void onShowingOverlay()
	{
		currentAdPlugin = this;
		ShowingOverlay();
	}	
	public void onDismissedOverlay()
	{
		currentAdPlugin = this;
		DismissedOverlay();
	}
	public void onLeavingApplication()
	{
		currentAdPlugin = this;
		LeavingApplication();
	}
	
	/// <summary>
	/// Measures the banner only once, after a load and while adHeight is still 0. Example:
	/// GetAdHeight returns 50 and AdManager.adHeight is 0, so both become 50 and
	/// PBInfo.onOrientationChanged runs to lay out again; a result of 0 leaves adHeight at 0, so
	/// the next call measures again.
	/// </summary>
	public void checkAdHeight()
	{
		if (adLoaded && adHeight == 0)
		{
			actualHeight = GetAdHeight();
			if (actualHeight > adHeight)
			{
				adHeight = actualHeight;
			}
			if (adHeight > AdManager.adHeight)
			{
				AdManager.adHeight = actualHeight;
				PBInfo.onOrientationChanged();
			}

		}
	}

	public virtual void disable() {
		FailedToReceiveAd = delegate { };
		ReceivedAd = delegate { };
		ShowingOverlay = delegate { };
		DismissedOverlay = delegate { };
		LeavingApplication = delegate { };
		adVisible = true;
		HideBannerView();
		adLoaded = false;
		bannerEnabled = false;
		interstitialEnabled = false;
		SetCallbackHandlerName(string.Empty);
	}
}
