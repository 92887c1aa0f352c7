// Stand-ins for the ad services the game calls: the AdMob plug-in (namespace admob) and the Unity
// Ads helper with its settings asset. They show nothing: each logs what it would show through
// Debug.Log, and a full-screen ad "plays" for AdPlayback.Seconds of game time before it closes.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>A full-screen ad on screen: closes after its length and calls back.</summary>
class AdPlayback : MonoBehaviour {
	public const float Seconds = 3f;

	public static void Play(string what, Action closed) {
		Debug.Log(what);
		GameObject go = new GameObject("Ad on screen");
		DontDestroyOnLoad(go);
		go.AddComponent<AdPlayback>().StartCoroutine(Close(go, closed));
	}

	static IEnumerator Close(GameObject go, Action closed) {
		yield return new WaitForSeconds(Seconds);
		Destroy(go);
		closed();
	}
}

namespace UnityEngine.Advertisements {
	/// <summary>The Unity Ads settings asset, loaded from Resources.</summary>
	public class UnityAdsSettings : ScriptableObject {
		public string androidGameId;
		public string iosGameId;
	}
}

public static class UnityAdsHelper {
	static bool initialized;
	public static Action onFinished, onSkipped;

	public static void Initialize() {
		UnityAdsSettings settings = (UnityAdsSettings)Resources.Load("UnityAdsSettings");
		if (settings == null) {
			Debug.LogError("Unity Ads: settings asset not found");
			return;
		}
		initialized = true;
		Debug.Log("Unity Ads: initialized with game ID " + settings.androidGameId);
	}

	/// <summary>
	/// Ignores the zone and reports ready once Initialize has found the settings; the real helper
	/// asks Unity Ads whether that zone has an ad ready.
	/// </summary>
	public static bool IsReady(string zone = null) { return initialized; }

	public static void ShowAd(string zone = null) {
		if (!initialized) return;
		Action finished = onFinished;
		// Only onFinished, read when the ad starts, is called; onSkipped never is, where the real
		// helper calls it when the viewer skips.
		AdPlayback.Play("Unity Ads: showing zone " + zone, () => { if (finished != null) finished(); });
	}

	internal static void Reset() { initialized = false; onFinished = onSkipped = null; }
}

namespace admob {
	public delegate void AdmobEventHandler(string eventName, string msg);

	public class AdmobEvent {
		public const string onAdLoaded = "onAdLoaded";
		public const string onAdOpened = "onAdOpened";
		public const string onAdFailedToLoad = "onAdFailedToLoad";
		public const string onAdClosed = "onAdClosed";
	}

	public class AdPosition {
		public const int TOP_CENTER = 1;
		public const int BOTTOM_CENTER = 4;
	}

	public class AdSize {
		public static readonly AdSize Banner = new AdSize("Banner");
		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");
		readonly string name;
		AdSize(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class Admob {
		static Admob instance;
		bool interstitialReady;
		public event AdmobEventHandler bannerEventHandler, interstitialEventHandler, rewardedVideoEventHandler;

		public static Admob Instance() { return instance ?? (instance = new Admob()); }

		public void initAdmob(string bannerId, string interstitialId) { Debug.Log("AdMob: initialized with banner " + bannerId + " and interstitial " + interstitialId); }

		public void showBannerRelative(AdSize size, int position, int marginY, string instanceName) {
			Debug.Log("AdMob: banner " + instanceName + " shown, " + size + " at " + (position == AdPosition.TOP_CENTER ? "top" : "bottom"));
			Raise(bannerEventHandler, AdmobEvent.onAdLoaded);
		}

		public void removeBanner(string instanceName) { Debug.Log("AdMob: banner " + instanceName + " removed"); }

		public void loadInterstitial() {
			interstitialReady = true;
			Debug.Log("AdMob: interstitial loaded");
			Raise(interstitialEventHandler, AdmobEvent.onAdLoaded);
		}

		public bool isInterstitialReady() { return interstitialReady; }

		public void showInterstitial() {
			if (!interstitialReady) return;
			interstitialReady = false;
			Raise(interstitialEventHandler, AdmobEvent.onAdOpened);
			AdPlayback.Play("AdMob: showing interstitial", () => Raise(interstitialEventHandler, AdmobEvent.onAdClosed));
		}

		static void Raise(AdmobEventHandler handler, string eventName) { if (handler != null) handler(eventName, ""); }

		internal static void Reset() { instance = null; }
	}
}
