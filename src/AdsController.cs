/*
 * Singleton that downloads a per-bundle XML settings document, applies it to ad-network choices
 * and per-scene flags, then drives banner, interstitial and video ads across scene loads. Control
 * flows from Init through LoadRemoteSettings to DownloadFinished or DownloadError, which falls
 * back to the cached XML file, and both end in ApplySettings, which sets inited; the ad methods
 * return early until then. A shared showing flag keeps two full-screen ads from overlapping and is
 * cleared by the close and finish callbacks. A quit request is cancelled so that one last video
 * can be tried before the application exits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using admob;
using UnityEngine.Advertisements;
using System.Xml;

public class AdsController : MonoBehaviour {

	/// <summary>
	/// The single shared instance, set by Awake or created on demand by Instance().
	/// </summary>
	private static AdsController instance;

	admob.Admob admob;

	/// <summary>
	/// Gates every Unity Ads branch; set to false when the settings carry USEUNITYADS with any
	/// value other than 1.
	/// </summary>
	bool useUnityAds=true;

	[Header("Unity ads")]
	public int unityAdsGameID=61740;
	public string unityAdsDefaultZone="defaultZone";
	public string unityAdsRewardedZone="rewardedVideoZone";

	[Header("Top banner settings")]
	public bool atTop=true;
	public bool smartBanner=false;
	public string topBannerUnitIdAndroid;
	public string topBannerUnitIdIOS;
	public bool useTopBanner=true;

	[Header("Large banner settings")]
	public bool useLargeBanners=true;
	public string largeBannerUnitIdAndroid;
	public string largeBannerUnitIdIOS;

	/// <summary>
	/// When false, scene loads only adjust the top banner and never try a full-screen ad.
	/// </summary>
	[HideInInspector]
	public bool showAdsOnLoad=true;
	public delegate void OnVideoFinished();
	public OnVideoFinished onVideoFinished;

	/// <summary>
	/// True while a full-screen ad is on screen; the Try methods return early while it is set, and
	/// BannerClosed, VideoFinished, ShowTopBannerIfNeed and the interstitial close event clear it.
	/// </summary>
	bool showing=false;

	[HideInInspector]
	public List<string> scenesList;
	/// <summary>
	/// Per-scene flags indexed by build index; scenes past the end of either list count as true.
	/// </summary>
	[HideInInspector]
	public List<bool> showAds;
	[HideInInspector]
	public List<bool> showTopBanner;

	[Header("PM function")]
	public float aderTime;

	public VideoAds videoAds;
	/// <summary>
	/// Compared against Random.Range(0,100), so 1 gives roughly a 1% chance of picking the own
	/// video when it is ready.
	/// </summary>
	public float ownAdChance=1;
	/// <summary>
	/// Forces the own video on the next attempt where it is ready, then clears itself.
	/// </summary>
	public bool ownAdFirst;

	/// <summary>
	/// Set only by ApplySettings.
	/// </summary>
	bool inited=false;

	private int bannerPosition;
	private admob.AdSize bannerSize;
	/// <summary>
	/// Polled by Update, which issues one interstitial load each time it is set; it is set again
	/// after an interstitial closes or fails to load.
	/// </summary>
	private bool requestLargeBanner=false;

	public Text console;

	bool quitting = false;
	bool coroutineRunning = false;
	/// <summary>
	/// Alternates the large-banner source: true prefers Unity Ads, and it becomes true again after
	/// an AdMob interstitial is shown.
	/// </summary>
	bool unityNow=true;

	public string adsSettingsURL = "https://ads-settings.example/get/game-meta?bundle_id=";
	public GMADownloader.ProgressProvider DownloadProgress;

	/// <summary>
	/// Lazily creates the controller on a new GameObject when none exists, so callers such as Ader
	/// can reach it from their Start.
	/// </summary>
	public static AdsController Instance(){
		if (instance == null){
			GameObject go = new GameObject ("AdsController");
			instance = go.AddComponent<AdsController> ();
			instance.Init ();
		}
		return instance;
	}

	/// <summary>
	/// Keeps the first instance alive across scene loads and destroys the GameObject of any later
	/// duplicate before it initialises.
	/// </summary>
	void Awake(){
		if (instance != null && instance != this) {
			DestroyImmediate(this.gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(instance.gameObject);
		if(!inited) {
			Init();
		}
		Log("Awake");
	}

	void Init(){

		// The first launch keeps the inspector values; later launches overwrite them with the
		// flags saved by StorePrefs before the new download arrives.
		if(PlayerPrefs.GetInt("AdsControllerFirstLaunch",1)!=1) {
			RestorePrefs();
		}

		// Settings arrive asynchronously, so inited stays false until DownloadFinished or
		// DownloadError reaches ApplySettings.
		LoadRemoteSettings();
	}

	void StorePrefs() {
		StoreBool("Ads.showAdsOnReload",showAdsOnLoad);
		// Each flag is stored under its index, e.g. Ads.showAds0, Ads.showAds1.
		for(int i=0;i<showAds.Count;i++) {
			StoreBool("Ads.showAds"+i,showAds[i]);
		}
		for(int i=0;i<showTopBanner.Count;i++) {
			StoreBool("Ads.showTopBanner"+i,showTopBanner[i]);
		}
	}

	void RestorePrefs() {
		
		Log("Restore prefs");
		if(showAds==null) {
			showAds = new List<bool>();
		}
		if(showTopBanner==null) {
			showTopBanner = new List<bool>();
		}
		showAdsOnLoad = RestoreBool("Ads.showAdsOnReload");
		// Only indexes already present in the lists are restored; the prefs never change the list
		// lengths.
		for(int i=0;i<showAds.Count;i++) {
			showAds[i] = RestoreBool("Ads.showAds"+i);
		}
		for(int i=0;i<showTopBanner.Count;i++) {
			showTopBanner[i] = RestoreBool("Ads.showTopBanner"+i);
		}
	}

	void StoreBool(string key,bool b) {
		if(b==true) {
			PlayerPrefs.SetInt(key,1);
		}else {
			PlayerPrefs.SetInt(key,0);
		}
	}

	bool RestoreBool(string key) {
		// A missing key defaults to 1, so an unsaved flag restores as true.
		if(PlayerPrefs.GetInt(key,1)==1)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Uses the iOS unit ids only on iPhone players and the Android ids otherwise; banner position
	/// and size are read here once, so this must run after ApplySettings has filled the ids and
	/// layout flags.
	/// </summary>
	void InitializeAdmob() {

		bool ios=Application.platform==RuntimePlatform.IPhonePlayer;
		string topBannerAdmobId=ios?topBannerUnitIdIOS:topBannerUnitIdAndroid;
		string largeBannerAdmobId=ios?largeBannerUnitIdIOS:largeBannerUnitIdAndroid;

		Log("Initialize admob "+topBannerAdmobId+" "+largeBannerAdmobId);

		this.admob = global::admob.Admob.Instance ();

		this.admob.bannerEventHandler += OnBannerEvent;
		this.admob.interstitialEventHandler += OnInterstitialEvent;
		this.admob.rewardedVideoEventHandler += OnRewardedVideoEvent;
		this.admob.initAdmob (topBannerAdmobId, largeBannerAdmobId);

		if(atTop) {
			bannerPosition = global::admob.AdPosition.TOP_CENTER;
		}else {
			bannerPosition = global::admob.AdPosition.BOTTOM_CENTER;
		}
		bannerSize = global::admob.AdSize.Banner;
		if(smartBanner) {
			bannerSize = global::admob.AdSize.SmartBanner;
		}

	}

	void OnBannerEvent(string eventName, string msg) {
		if (eventName == AdmobEvent.onAdLoaded) {
			Log("Banner loaded admob");
		}
		if (eventName == AdmobEvent.onAdOpened) {
			Log("Banner opened admob");
		}
		if (eventName == AdmobEvent.onAdFailedToLoad) {
			Log("Banner failed to load admob");
		}
		if (eventName == AdmobEvent.onAdClosed) {
			Log("Banner closed");
		}
	}

	void OnInterstitialEvent(string eventName, string msg) {
		if (eventName == AdmobEvent.onAdLoaded) {
			Log("Interstitial loaded admob");
		}
		if (eventName == AdmobEvent.onAdOpened) {
			Log("Interstitial opened admob");
		}
		if (eventName == AdmobEvent.onAdFailedToLoad) {
			// A failed load sets the request again, so Update retries on the next frame.
			requestLargeBanner = true;
			Log("Interstitial failed to load admob");
		}
		if (eventName == AdmobEvent.onAdClosed) {
			// Closing clears showing so another full-screen ad may start, and queues the next
			// interstitial load.
			showing=false;
			requestLargeBanner = true;
			Log("Interstitial closed");
		}
	}

	void OnRewardedVideoEvent(string eventName, string msg) {
		Debug.Log ("handler onRewardedVideoEvent---" + eventName + "   " + msg);
	}


	/// <summary>
	/// Serves as the callback for the own skippable video: it clears showing, then restores the top
	/// banner from the current scene's flag, showing it for scenes beyond the list.
	/// </summary>
	void ShowTopBannerIfNeed() {
		
		showing = false;

		int currentLevel = Application.loadedLevel;
		if(currentLevel<showTopBanner.Count) {
			if(showTopBanner[currentLevel]) {
				ShowTopBanner();
			}else {
				HideTopBanner();
			}
		}else {
			ShowTopBanner();
		}
	}

	public void ShowTopBanner() {
		Log("Show top banner");
		if(!inited || !useTopBanner) {
			return;
		}
		// The banner is tracked under the name defaultBanner, which HideTopBanner removes.
		admob.showBannerRelative(bannerSize,bannerPosition,0,"defaultBanner");
	}

	public void HideTopBanner() {
		Log("Hide top banner");
		if(!inited) {
			return;
		}
		admob.removeBanner("defaultBanner");
	}

	/// <summary>
	/// Only sets the flag; the actual load happens in Update once inited is true.
	/// </summary>
	public void InitLargeBanner() {
		requestLargeBanner = true;
	}

	void RequestLargeBanner() {
		if(!inited) {
			return;
		}
		requestLargeBanner=false;
		admob.loadInterstitial ();
	}

	void ShowLargeBanner() {
		if(!inited) {
			return;
		}
		admob.showInterstitial ();
	}

	/// <summary>
	/// Chooses between Unity Ads and an AdMob interstitial, alternating through unityNow. Example:
	/// with unityNow true and the default zone ready, Unity Ads shows and unityNow becomes false;
	/// the next call tries AdMob first, and if its interstitial is ready it shows it and sets
	/// unityNow back to true, otherwise it falls back to Unity Ads.
	/// </summary>
	public void TryToShowLargeBanner() {
		if(!inited) {
			return;
		}
		Log("TryToShowLargeBanner "+showing+" "+UnityAdsHelper.IsReady(unityAdsDefaultZone)+" "+admob.isInterstitialReady());
		if(showing) {
			return;
		}
		bool showedBanner = false;
		if(useUnityAds && unityNow && UnityAdsHelper.IsReady(unityAdsDefaultZone)) {
			showing = true;
			UnityAdsHelper.onFinished = BannerClosed;
			UnityAdsHelper.onSkipped = BannerClosed;
			UnityAdsHelper.ShowAd(unityAdsDefaultZone);
			unityNow = false;
			return;
		}
		showedBanner = false;
		if(admob.isInterstitialReady()) {
			showing = true;
			ShowLargeBanner();
			showedBanner = true;
			unityNow = true;
		}
		// Fallback when AdMob had nothing ready, whatever the value of unityNow.
		if(useUnityAds && showedBanner == false && UnityAdsHelper.IsReady(unityAdsDefaultZone)) {
			showing = true;
			UnityAdsHelper.onFinished = BannerClosed;
			UnityAdsHelper.onSkipped = BannerClosed;
			UnityAdsHelper.ShowAd(unityAdsDefaultZone);
			unityNow = false;
			return;
		}
	}

	/// <summary>
	/// Prefers the own unskippable video when it is ready and either ownAdFirst is set or the
	/// random roll falls under ownAdChance, and otherwise uses the Unity Ads rewarded zone; if
	/// neither is ready nothing is shown and showing stays false.
	/// </summary>
	public void TryToShowVideoBanner() {
		Log("Try to show video banner "+showing+" "+(videoAds!=null && videoAds.IsVideoReady()));
		if(!inited) {
			return;
		}
		if(showing) {
			return;
		}

		if(videoAds!=null && videoAds.IsVideoReady()) {
			if(ownAdFirst || UnityEngine.Random.Range(0f,100f)<ownAdChance) {
				ownAdFirst = false;
				showing = true;
				// The top banner is hidden during the own video, and VideoFinished restores it
				// through ShowTopBannerIfNeed.
				HideTopBanner();
				videoAds.SetCallback(VideoFinished);
				videoAds.ShownUnskipableVideo();
				return;
			}
		}
		if(useUnityAds && UnityAdsHelper.IsReady(unityAdsRewardedZone)) {
			showing = true;
			UnityAdsHelper.onFinished = VideoFinished;
			// A skipped rewarded video goes to BannerClosed, so onVideoFinished fires only for a
			// completed view.
			UnityAdsHelper.onSkipped = BannerClosed;
			UnityAdsHelper.ShowAd(unityAdsRewardedZone);
			return;
		}
	}

	/// <summary>
	/// Runs for completed unskippable or rewarded videos: it clears showing, restores the top
	/// banner, notifies onVideoFinished, and completes a pending quit once DelayedQuit has set
	/// quitting.
	/// </summary>
	public void VideoFinished() {
		Log("Video finished "+onVideoFinished);
		showing = false;
		ShowTopBannerIfNeed();
		if(onVideoFinished!=null) {
			onVideoFinished();
		}
		if(quitting) {
			Application.Quit();
		}
	}

	/// <summary>
	/// Ends a full-screen ad without touching the top banner, and completes a pending quit.
	/// </summary>
	public void BannerClosed() {
		showing = false;
		if(quitting) {
			Application.Quit();
		}
	}

	/// <summary>
	/// Makes the same choice as TryToShowVideoBanner, but uses the skippable own video and the
	/// Unity Ads default zone; it also clears unityNow, so the next large banner tries AdMob first.
	/// </summary>
	public void TryToShowVideoBannerSkippable() {
		Log("Try to show video banner skipable "+showing+" "+(videoAds!=null && videoAds.IsVideoReady()));
		if(!inited) {
			return;
		}
		if(showing) {
			return;
		}
		if(videoAds!=null && videoAds.IsVideoReady()) {
			if(ownAdFirst || UnityEngine.Random.Range(0f,100f)<ownAdChance) {
				ownAdFirst = false;
				showing = true;
				HideTopBanner();
				videoAds.SetCallback(ShowTopBannerIfNeed);
				Log("Callback setted");
				videoAds.ShownSkipableVideo(3.5f);
				return;
			}
		}
		if(useUnityAds && UnityAdsHelper.IsReady(unityAdsDefaultZone)) {
			showing = true;
			UnityAdsHelper.onFinished = BannerClosed;
			UnityAdsHelper.onSkipped = BannerClosed;
			UnityAdsHelper.ShowAd(unityAdsDefaultZone);
			unityNow = false;
			return;
		}
	}

	// Use this for initialization
	void Start () {
		Log("Start");
		// Every scene load after Start goes through OnLevelLoaded.
		SceneManager.sceneLoaded+=OnLevelLoaded;
	}

	/// <summary>
	/// Rebinds the on-screen log text in the new scene, sets the top banner from the scene's flag,
	/// then tries a large banner unless showAdsOnLoad is off or the scene's showAds entry is false.
	/// Example: with showAds of length 2, build index 5 still tries an ad.
	/// </summary>
	void OnLevelLoaded(Scene sc,LoadSceneMode mode) {
		if(!inited) {
			return;
		}
		int level = sc.buildIndex;
		try{
			// FindGameObjectWithTag throws when the Console tag is not defined, and the empty
			// catch absorbs that.
			GameObject consoleGO = GameObject.FindGameObjectWithTag("Console");
			if(consoleGO!=null) {
				console = consoleGO.GetComponent<Text>();
			}
		}catch{
			
		}
		if(level<showTopBanner.Count) {
			Log(""+showTopBanner[level]);
			if(showTopBanner[level]) {
				ShowTopBanner ();
			}else {
				HideTopBanner();
			}
		}else {
			ShowTopBanner ();
		}
		if(!showAdsOnLoad) {
			return;
		}
		if(level<showAds.Count && showAds[level]==false) {
			return;
		}
		TryToShowLargeBanner ();
	}

	// Update is called once per frame
	void Update () {
		if(Input.GetKey(KeyCode.Escape)) {
			
		}

		// Before inited, RequestLargeBanner returns without clearing the flag, so this check
		// repeats every frame until settings are applied.
		if(requestLargeBanner) {
			RequestLargeBanner();
		}
	}

	void OnDestroy() {

	}

	/// <summary>
	/// Appends to the bound UI Text when one exists, and always writes to the Unity console.
	/// </summary>
	public void Log(string str) {
		if(console!=null) {
			console.text+=" "+str+"\n";
		}
		Debug.Log(str);
	}

	/// <summary>
	/// While quitting is false the quit is cancelled, and DelayedQuit starts only the first time;
	/// coroutineRunning is never cleared, so later requests before quitting is set are only
	/// cancelled.
	/// </summary>
	void OnApplicationQuit() {
		Log("Try to quit "+quitting);
		if(!quitting) {
			Application.CancelQuit();
			if(!coroutineRunning) {
				StartCoroutine(DelayedQuit());
			}
		}
	}

	/// <summary>
	/// Tries one last video, waits one second, then sets quitting; if a video is still showing,
	/// VideoFinished or BannerClosed calls Application.Quit when it ends, otherwise the application
	/// quits now.
	/// </summary>
	IEnumerator DelayedQuit() {
		Log("Try to show last video before quiting");
		coroutineRunning = true;
		TryToShowVideoBanner ();
		yield return new WaitForSeconds(1f);
		quitting = true;
		if(!showing) {
			Application.Quit();
		}
	}

	/// <summary>
	/// Marks the controller initialised even when the XML is empty or cannot be parsed; after that,
	/// only keys present under META override the current values, so missing keys keep the inspector
	/// or restored values.
	/// </summary>
	public void ApplySettings(string settingsStr) {

		inited=true;

		try{
			GameObject consoleGO = GameObject.FindGameObjectWithTag("Console");
			if(consoleGO!=null) {
				console = consoleGO.GetComponent<Text>();
			}
		}catch{

		}
		Dictionary<string,string> parsedMeta = ParseMeta(settingsStr);

		if(parsedMeta.ContainsKey("USEUNITYADS")) {
			int t=0;
			// Boolean keys count as true only for the exact value 1; an unparsable value becomes
			// 0, which reads as false.
			int.TryParse(parsedMeta["USEUNITYADS"],out t);
			useUnityAds = t==1;
		}
		if(parsedMeta.ContainsKey("UNITYADSGAMEID")) {
			// On failure TryParse still assigns 0 to unityAdsGameID through the out argument, and
			// nothing is logged.
			if(int.TryParse(parsedMeta["UNITYADSGAMEID"],out unityAdsGameID)) {
				Log("New unityAdsGameID: "+unityAdsGameID);
			}
		}
		if(parsedMeta.ContainsKey("UADEFAULTZONE")) {
			unityAdsDefaultZone = parsedMeta["UADEFAULTZONE"];
		}
		if(parsedMeta.ContainsKey("UAREWARDEDZONE")) {
			unityAdsRewardedZone = parsedMeta["UAREWARDEDZONE"];
		}

		if(parsedMeta.ContainsKey("BANNERATTOP")) {
			int t=0;
			int.TryParse(parsedMeta["BANNERATTOP"],out t);
			atTop = t==1;
		}
		if(parsedMeta.ContainsKey("SMARTBANNER")) {
			int t=0;
			int.TryParse(parsedMeta["SMARTBANNER"],out t);
			smartBanner = t==1;
		}
		if(parsedMeta.ContainsKey("TOPBANNERIDANDROID")) {
			topBannerUnitIdAndroid = parsedMeta["TOPBANNERIDANDROID"];
		}
		if(parsedMeta.ContainsKey("TOPBANNERIDIOS")) {
			topBannerUnitIdIOS = parsedMeta["TOPBANNERIDIOS"];
		}
		if(parsedMeta.ContainsKey("LARGEBANNERIDANDROID")) {
			largeBannerUnitIdAndroid = parsedMeta["LARGEBANNERIDANDROID"];
		}
		if(parsedMeta.ContainsKey("LARGEBANNERIDIOS")) {
			largeBannerUnitIdIOS = parsedMeta["LARGEBANNERIDIOS"];
		}
		if(parsedMeta.ContainsKey("USETOPBANNER")) {
			int t=0;
			int.TryParse(parsedMeta["USETOPBANNER"],out t);
			useTopBanner = t==1;
		}
		if(parsedMeta.ContainsKey("USELARGEBANNER")) {
			int t=0;
			int.TryParse(parsedMeta["USELARGEBANNER"],out t);
			useLargeBanners = t==1;
		}
		if(parsedMeta.ContainsKey("SHOWADSONLOAD")) {
			int t=0;
			int.TryParse(parsedMeta["SHOWADSONLOAD"],out t);
			showAdsOnLoad = t==1;
		}
		// Comma-separated per-scene flags with spaces removed, e.g. "1, 0,1" gives true, false,
		// true. Existing entries are overwritten index by index and extra values are appended,
		// while a list longer than the value keeps its tail; an unparsable item sets t to 0
		// despite its initial 1, so it reads as false.
		if(parsedMeta.ContainsKey("SHOWADS")) {
			string stringVal = parsedMeta["SHOWADS"];
			stringVal = stringVal.Trim();
			stringVal = stringVal.Replace(" ",string.Empty);
			string[] arr = stringVal.Split(',');
			Log("SHOWADS Found "+arr.Length+" values");
			for(int i=0;i<showAds.Count && i<arr.Length;i++) {
				int t=1;
				int.TryParse(arr[i],out t);
				showAds[i] = t==1;
				Log(i+" "+(t==1));
			}
			for(int i=showAds.Count;i<arr.Length;i++) {
				int t=1;
				int.TryParse(arr[i],out t);
				showAds.Add(t==1);
				Log(i+" "+(t==1));
			}
		}
		if(parsedMeta.ContainsKey("SHOWTOPBANNER")) {
			string stringVal = parsedMeta["SHOWTOPBANNER"];
			stringVal = stringVal.Trim();
			stringVal = stringVal.Replace(" ",string.Empty);
			string[] arr = stringVal.Split(',');
			Log("SHOWTOPBANNER Found "+arr.Length+" values");
			for(int i=0;i<showTopBanner.Count && i<arr.Length;i++) {
				int t=1;
				int.TryParse(arr[i],out t);
				showTopBanner[i] = t==1;
				Log(i+" "+(t==1));
			}
			for(int i=showTopBanner.Count;i<arr.Length;i++) {
				int t=1;
				int.TryParse(arr[i],out t);
				showTopBanner.Add(t==1);
				Log(i+" "+(t==1));
			}
		}

		if(parsedMeta.ContainsKey("ADERTIME")) {
			// A non-numeric value leaves aderTime unchanged, because the assignment only follows a
			// successful parse.
			float t=aderTime;
			if(float.TryParse(parsedMeta["ADERTIME"],out t)) {
				aderTime = t;
			}
		}
		if(parsedMeta.ContainsKey("OWNADCHANCE")) {
			float t=ownAdChance;
			if(float.TryParse(parsedMeta["OWNADCHANCE"],out t)) {
				ownAdChance = t;
			}
		}
		if(parsedMeta.ContainsKey("OWNADFIRST")) {
			int t=0;
			int.TryParse(parsedMeta["OWNADFIRST"],out t);
			ownAdFirst = t==1;
		}

		if(parsedMeta.ContainsKey("GAMEURL")) {
			if(videoAds!=null) {
				videoAds.gameUrl = parsedMeta["GAMEURL"];
			}
		}

		// Persisting these values before clearing the first-launch flag lets the next Init restore
		// them.
		StorePrefs ();


		PlayerPrefs.SetInt("AdsControllerFirstLaunch",0);


		// Pushes the new interval into an existing Ader: a negative value removes it, a positive
		// value is raised to at least 10 (e.g. 4 becomes 10, in aderTime as well), and zero
		// changes nothing.
		Ader ader = FindObjectOfType<Ader> ();
		if(ader!=null) {
			if(aderTime<0) {
				Destroy(ader);
			}else if(aderTime>0) {
				if(aderTime<10) {
					aderTime = 10;
				}
				ader.adTime = aderTime;
			}
		}

		Log("Applying settings");
		Log(""+topBannerUnitIdAndroid+"\n"+largeBannerUnitIdAndroid);

		// Without a UnityAdsSettings asset in Resources the method stops here, so neither ad
		// network is initialised although inited is already true.
		UnityAdsSettings settings = (UnityAdsSettings)Resources.Load("UnityAdsSettings");
		if (settings == null) {
			Log("Failed to initialize Unity Ads. Settings file not found.");
			return;
		}
		// Set Unity Ad settings.
		settings.androidGameId = unityAdsGameID.ToString();
		settings.iosGameId = unityAdsGameID.ToString();

		UnityAdsHelper.Initialize();
		Log("Unity ads initialized");

		Log("Use top banner "+useTopBanner);
		Log("Use large banners "+useLargeBanners);

		// AdMob is set up only after all ids and layout flags are applied, because InitializeAdmob
		// reads them once.
		InitializeAdmob ();
		Log("Admob initialized");
		if(useLargeBanners) {
			InitLargeBanner ();
		}
		Log("Admob initialized 2");
		// The scene already open when the settings arrive gets the same top-banner rule as
		// OnLevelLoaded.
		int currentLevel = Application.loadedLevel;
		Log("Check if should show top banner "+currentLevel+" "+showTopBanner.Count);
		if(currentLevel<showTopBanner.Count) {
			Log(""+showTopBanner[currentLevel]);
			if(showTopBanner[currentLevel]) {
				ShowTopBanner ();
			}else {
				HideTopBanner();
			}
		}else {
			ShowTopBanner ();
		}
	}

	/// <summary>
	/// Falls back to the copy saved by the last successful download; with no file, ApplySettings
	/// receives an empty string, which parses to no keys.
	/// </summary>
	public void LoadLocalSettings() {
		string filePath = Application.persistentDataPath+"/Files/AdsSettings.xml";
		string data = "";
		if(File.Exists(filePath)) {
			data = File.ReadAllText(filePath);
		}
		ApplySettings(data);
	}

	public void LoadRemoteSettings()
	{
		// An http scheme is rewritten to https before the escaped bundle identifier is appended.
		string baseUrl = adsSettingsURL.Trim();
		if (baseUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) {
			baseUrl = "https://" + baseUrl.Substring("http://".Length);
		}
		string url = baseUrl + WWW.EscapeURL(Application.bundleIdentifier);
		Log("[GMAModelContent.DownloadRemote] Downloading " + url);
		// Download returns null when the same URL has already started, so DownloadProgress may be
		// null.
		DownloadProgress = GMADownloader.Instance().Download(url, DownloadFinished, DownloadError);
	}

	/// <summary>
	/// Replaces the cached XML with the raw response, creating the Files folder if needed, then
	/// applies it; a result that is not a WWW is ignored.
	/// </summary>
	public void DownloadFinished(object result)
	{
		DownloadProgress = null;
		if (!(result is WWW))
			return;
		WWW www = (WWW)result;

		string filePath = Application.persistentDataPath + "/Files/AdsSettings.xml";
		if (File.Exists (filePath)) {
			Log("[DownloadFinished] File exist");
			File.Delete (filePath);
		}
		if (!Directory.Exists (Application.persistentDataPath + "/Files")) {
			Directory.CreateDirectory (Application.persistentDataPath + "/Files");
		}

		File.WriteAllBytes (filePath, www.bytes);

		ApplySettings (www.text);
	}

	/// <summary>
	/// Reached after GMADownloader's retries are used up, and applies the cached XML instead.
	/// </summary>
	public void DownloadError(object result)
	{
		DownloadProgress = null;
		if (!(result is WWW))
			return;
		WWW www = (WWW)result;
		Log("[DownloadError] " + www.url + " failed:" + www.error);
		LoadLocalSettings ();
	}


	/// <summary>
	/// Collects the children of every META element as name-to-text pairs, skipping children with
	/// empty text, e.g. a META element holding ADERTIME 45 yields ADERTIME -&gt; "45". Empty or
	/// malformed XML returns an empty map; a repeated child name makes Add throw ArgumentException,
	/// which is not caught here.
	/// </summary>
	Dictionary<string, string> ParseMeta(string data)
	{
		Dictionary<string, string> meta = new Dictionary<string, string>();
		XmlDocument xml = new XmlDocument();
		// With a null resolver, external entities and DTDs are not fetched.
		xml.XmlResolver = null;
		try
		{
			xml.LoadXml(data);
		}
		catch
		{
			Log("[ParseMeta] XML empty");
			return meta;
		}


		XmlNodeList root = xml.GetElementsByTagName("META");
		//parse main elements;
		foreach (XmlNode node in root)
			foreach (XmlNode child in node.ChildNodes)
			if (child.InnerText != string.Empty)
				{
				meta.Add(child.LocalName, child.InnerText);
			}		
		Log("[ParseMeta] Parsing finished");

		return meta;
	}
}
