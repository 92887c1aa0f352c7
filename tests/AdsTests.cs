using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest {
	[Fact]
	public void RemoteSettingsAreDownloadedSavedAndApplied() {
		AdsController ads = Start("SMARTBANNER=1", "BANNERATTOP=0", "SHOWTOPBANNER=1,0");
		Assert.Equal(61741, ads.unityAdsGameID);
		Assert.Equal("top-banner-android", ads.topBannerUnitIdAndroid);
		Assert.Equal("large-banner-ios", ads.largeBannerUnitIdIOS);
		Assert.Equal(new[] { false, false, true }, ads.showAds);
		Assert.Equal(new[] { true, false }, ads.showTopBanner);
		Assert.Equal(100, ads.ownAdChance);
		Assert.True(ads.ownAdFirst);
		Assert.Equal("https://game.example/download", ads.videoAds.gameUrl);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Files/AdsSettings.xml")));
		// The default of 1 passed to GetInt makes a missing key fail these checks, so both prefs
		// must have been written as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("AdsControllerFirstLaunch", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("Ads.showAds1", 1));
		Assert.Equal(1, Count("Unity Ads: initialized with game ID 61741"));
		Assert.Equal(1, Count("AdMob: banner defaultBanner shown, SmartBanner at bottom"));
		Assert.Equal(1, Count("AdMob: interstitial loaded"));

		// A single SHOWADS value replaces only the first entry, turning {false,false,true} into
		// {true,false,true}, while three SHOWTOPBANNER values replace the whole two-entry array.
		ads.ApplySettings("<S><META><SHOWADS>1</SHOWADS><SHOWTOPBANNER>0,1,0</SHOWTOPBANNER></META></S>");
		Assert.Equal(new[] { true, false, true }, ads.showAds);
		Assert.Equal(new[] { false, true, false }, ads.showTopBanner);
		Application.platform = RuntimePlatform.IPhonePlayer;
		// On iOS, USETOPBANNER 0 keeps the banner count at 1 despite SHOWTOPBANNER 1, and AdMob is
		// initialized again with the iOS unit ids.
		ads.ApplySettings("<S><META><USETOPBANNER>0</USETOPBANNER><SHOWTOPBANNER>1</SHOWTOPBANNER></META></S>");
		Assert.Equal(1, Count("AdMob: banner defaultBanner shown"));
		Assert.Equal(1, Count("banner top-banner-ios and interstitial large-banner-ios"));
	}

	[Fact]
	public void AderTimeFollowsSettings() {
		AdsController ads = Start();
		Load(2);
		Engine.Frame();
		Assert.Equal(60, Find<Ader>().adTime);
		ads.ApplySettings("<S><META><ADERTIME>5</ADERTIME></META></S>");
		// An ADERTIME of 5 comes out as 10, against the default 60; a negative one removes the
		// Ader after the next frame.
		Assert.Equal(10, Find<Ader>().adTime);
		ads.ApplySettings("<S><META><ADERTIME>-1</ADERTIME></META></S>");
		Engine.Frame();
		Assert.Null(Find<Ader>());
	}

	[Fact]
	public void MalformedSettingsKeepTheDefaults() {
		// The server's copy breaks off mid-element, so parsing fails and 61740 and defaultZone
		// remain, against 61741 after the well-formed download in the first fact.
		File.WriteAllText(Path.Combine(server, "settings", "com.example.game"), "<META><SHOWADS>0");
		AdsController ads = Start();
		Assert.Equal(1, Count("[ParseMeta] XML empty"));
		Assert.Equal(61740, ads.unityAdsGameID);
		Assert.Equal("defaultZone", ads.unityAdsDefaultZone);
		Assert.Empty(ads.showAds);
		Assert.Equal(1, Count("Unity Ads: initialized with game ID 61740"));
	}

	[Fact]
	public void FailedDownloadFallsBackToTheSavedSettingsAndStoredPrefs() {
		Start("SHOWADSONLOAD=0", "TOPBANNERIDANDROID=saved-banner");
		File.Delete(Path.Combine(server, "settings", "com.example.game"));
		Launch();
		AdsController ads = Start();
		// showAdsOnLoad is already false right after Start, but the saved file's banner id appears
		// only after 3.5 seconds, once the download errors are logged.
		Assert.False(ads.showAdsOnLoad);
		Assert.Equal("", ads.topBannerUnitIdAndroid);
		ads.TryToShowVideoBanner();
		Assert.Equal(0, Count("Unity Ads: showing") + Count("OwnAds/VideoStarted"));
		Engine.Wait(3.5f);
		Assert.Equal(1, Count("] 3 error"));
		Assert.Equal(1, Count("Last error"));
		Assert.Equal(1, Count("[DownloadError]"));
		Assert.Equal("saved-banner", ads.topBannerUnitIdAndroid);
	}

	[Fact]
	public void SceneLoadsShowTheTopBannerAndTakeTurnsWithLargeAds() {
		AdsController ads = Start("SHOWADS=1,0,1");
		// Level 1 shows only the top banner; the level 2 loads then give Unity Ads, a logged
		// TryToShowLargeBanner True, and the interstitial, which reloads 3.1 seconds later.
		Load(1);
		Assert.Equal(1, Count("AdMob: banner defaultBanner shown"));
		Assert.Equal(0, Count("TryToShowLargeBanner"));
		Load(2);
		Assert.Equal(1, Count("Unity Ads: showing zone defaultZone"));
		Load(2);
		Assert.Equal(1, Count("TryToShowLargeBanner True"));
		Engine.Wait(3);
		Load(2);
		Assert.Equal(1, Count("AdMob: showing interstitial"));
		Engine.Wait(3.1f);
		Assert.Equal(2, Count("AdMob: interstitial loaded"));
		Load(0);
		Assert.Equal(2, Count("Unity Ads: showing zone defaultZone"));
		Engine.Wait(3);
		ads.ApplySettings("<S><META><SHOWADSONLOAD>0</SHOWADSONLOAD></META></S>");
		Load(2);
		Assert.Equal(4, Count("TryToShowLargeBanner"));
	}

	[Fact]
	public void RewardedVideoShowsTheOwnAdFirstOrByChanceElseUnityAds() {
		AdsController ads = Start("OWNADCHANCE=0");
		Load(1);
		int finished = 0;
		ads.onVideoFinished = () => finished++;
		ads.TryToShowVideoBanner();
		// The second call comes while the own ad is open and starts none; ownAdFirst then stays
		// false, so with OWNADCHANCE 0 the next call goes to Unity Ads.
		ads.TryToShowVideoBanner();
		Assert.Equal(1, Count("OwnAds/VideoStarted"));
		Assert.False(ads.ownAdFirst);
		ads.videoAds.Close();
		Assert.Equal(1, finished);
		Assert.Equal(2, Count("AdMob: banner defaultBanner shown"));
		ads.TryToShowVideoBanner();
		Assert.Equal(1, Count("Unity Ads: showing zone rewardedVideoZone"));
		Engine.Wait(3);
		Assert.Equal(2, finished);
		ads.ownAdChance = 100;
		ads.TryToShowVideoBanner();
		Assert.Equal(2, Count("OwnAds/VideoStarted"));
	}

	[Fact]
	public void SkippableVideoIsTheOwnAdSkippableAfterThreeAndAHalfSecondsElseUnityAds() {
		AdsController ads = Start();
		ads.TryToShowVideoBannerSkippable();
		Engine.Frame();
		// Checked a frame after the start, the label counts down, and it reads Skip video once 3.5
		// seconds have passed.
		Assert.Equal("Skip in 3 seconds", ads.videoAds.lbl.text);
		Engine.Wait(3.5f);
		Assert.Equal("Skip video", ads.videoAds.lbl.text);
		ads.videoAds.Close();
		ads.ownAdChance = 0;
		ads.TryToShowVideoBannerSkippable();
		Assert.Equal(1, Count("Unity Ads: showing zone defaultZone"));
	}

	[Fact]
	public void QuitIsCancelledForALastAdAndHappensWhenItEnds() {
		AdsController ads = Start();
		Application.Quit();
		// Both calls are cancelled, but only one own video starts; closing it lets the quit go
		// through.
		Application.Quit();
		Assert.False(Engine.HasQuit);
		Assert.Equal(1, Count("OwnAds/VideoStarted"));
		Engine.Wait(1.1f);
		ads.videoAds.Close();
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void AderShowsAnAdEveryAdTimeAndInAnotherModeEveryFourthUnskippable() {
		Start("OWNADCHANCE=0", "OWNADFIRST=0", "ADERTIME=10", "SHOWADS=0,0,0");
		Load(2);
		Engine.Wait(10.1f);
		Find<Ader>().anotherMode = true;
		Engine.Wait(51);
		// Substring(24) drops the 24-character prefix "Unity Ads: showing zone "; once anotherMode
		// is set, the first ad and then every fourth go to rewardedVideoZone.
		string[] zones = log.Where(l => l.StartsWith("Unity Ads: showing zone ")).Select(l => l.Substring(24)).ToArray();
		Assert.Equal(new[] { "defaultZone", "rewardedVideoZone", "defaultZone", "defaultZone", "defaultZone", "rewardedVideoZone" }, zones);
	}
}
