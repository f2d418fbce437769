/*
 * Chooses the platform's ad plugins in Start, AdMob and Amazon on Android and the editor plugin
 * elsewhere, then asks every listed plugin for a banner and an interstitial. Plugins reach the
 * list only through AddPluginToList, which uses the static instance that Awake sets. Update lets
 * each plugin check its ad height every frame, and showInterstitial is throttled by one
 * lastInterstitialTime shared by all plugins.
 */
using System.Collections.Generic;
using UnityEngine;

// The scene object that owns the platform's ad plugins and asks them for their ads.
public class AdManager : MonoBehaviour
{
	public static int adHeight;
	public float minTimeBetweenInterstitials = 60f;
	public bool testAds;

	private static AdManager instance;
	private readonly List<PBAdPlugin> plugins = new List<PBAdPlugin>();
	private float lastInterstitialTime;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PBAdPlugin.CreatePluginCalled(PBAdPlugin.PB_AdMob);
			PBAdPlugin.CreatePluginCalled(PBAdPlugin.PB_AmazonAds);
		}
		else
		{
			PBAdPlugin.CreatePluginCalled(PBAdPlugin.PB_EditorAds);
		}
		// Only plugins that are already in the list when this loop runs get their settings and
		// first requests.
		foreach (PBAdPlugin plugin in plugins)
		{
			plugin.minTimeBetweenInterstitials = minTimeBetweenInterstitials;
			plugin.CreateBannerView(plugin.bannerAppID, "SMART_BANNER", false);
			plugin.RequestBannerAd(testAds);
			plugin.RequestInterstitialAd(testAds, plugin.interstitialAppID);
		}
	}

	void Update()
	{
		foreach (PBAdPlugin plugin in plugins)
		{
			plugin.checkAdHeight();
		}
	}

	public static Transform getTransform()
	{
		return instance.transform;
	}

	public static void AddPluginToList(PBAdPlugin plugin)
	{
		instance.plugins.Add(plugin);
	}

	// the next interstitial waits minTimeBetweenInterstitials from now
	public static void resetInterstitialTime()
	{
		if (instance != null)
		{
			instance.lastInterstitialTime = Time.realtimeSinceStartup;
		}
	}

	// shows a ready plugin's interstitial, no sooner than minTimeBetweenInterstitials after the last one
	public static void showInterstitial()
	{
		// lastInterstitialTime starts at 0, so no interstitial shows in the first 60 seconds; with
		// the last one at 100 s, a call at 150 s returns because 50 is under 60.
		if (instance == null || Time.realtimeSinceStartup - instance.lastInterstitialTime < instance.minTimeBetweenInterstitials)
		{
			return;
		}
		foreach (PBAdPlugin plugin in instance.plugins)
		{
			if (plugin.isInterstitialReady() && plugin.showInterstitial(instance.testAds))
			{
				// The first plugin that is ready and shows wins; both timers take the same time,
				// and that plugin is asked for its next interstitial straight away.
				instance.lastInterstitialTime = plugin.lastTimeInterstitialDisplayed = Time.realtimeSinceStartup;
				plugin.RequestInterstitialAd(instance.testAds, plugin.interstitialAppID);
				return;
			}
		}
	}
}
