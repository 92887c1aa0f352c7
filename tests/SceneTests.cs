/*
 * Plays through the menu (scene 0), level select (1) and game (2) scenes with the served settings
 * and own ad loaded by Start. It checks scene indices, PlayerPrefs values, log lines and the
 * engine's quit flag. Where an action waits on an ad, the test closes the ad itself to let it go
 * on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SceneTests : GameTest {
	[Fact]
	public void StartScreenOpensLevelSelectAndEscapeQuitsAfterTheAds() {
		AdsController ads = Start();
		Find<StartController>().NewStart();
		Engine.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Load(0);
		// Escape on the menu starts the own ad. Closing it logs a quit attempt that does not quit,
		// while a close more than a second later quits.
		Press(KeyCode.Escape);
		Assert.Equal(1, Count("OwnAds/VideoStarted"));
		ads.videoAds.Close();
		Assert.Equal(1, Count("Try to quit False"));
		Engine.Wait(1.1f);
		ads.videoAds.Close();
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void LevelSelectUnlocksUpToTheSavedLevelAndOneMoreAfterAnAd() {
		AdsController ads = Start();
		// With lvl saved as 1, the first two buttons are open and show the open sprite, and the
		// third is locked.
		PlayerPrefs.SetInt("lvl", 1);
		Load(1);
		Engine.Frame();
		SelectLevel select = Find<SelectLevel>();
		Assert.Equal(new[] { true, true, false }, select.buttonLevel.Select(b => b.interactable));
		Assert.Equal(new[] { select.opLvl, select.opLvl, select.lockLvl }, select.bLvl.Select(i => i.sprite));
		// Function plays an ad. Once it is closed, lvl rises by one and the next button unlocks.
		select.Function();
		ads.videoAds.Close();
		Assert.Equal(2, PlayerPrefs.GetInt("lvl"));
		Assert.True(select.buttonLevel[2].interactable);
		select.Function();
		ads.videoAds.Close();
		Assert.Equal(3, PlayerPrefs.GetInt("lvl"));
		// OpenLevel loads the game, and Escape on level select returns to the menu.
		select.OpenLevel();
		Engine.Frame();
		Assert.Equal(2, Application.loadedLevel);
		Load(1);
		Press(KeyCode.Escape);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void GameRestartsAndShowsAnAdBeforeEveryThirdRestart() {
		AdsController ads = Start("SHOWADS=0,0,0");
		Load(2);
		GameController game = null;
		for (int i = 1; i <= 3; i++) {
			Engine.Frame();
			game = Find<GameController>();
			game.Restart();
			Engine.Frame();
			// The res pref counts restarts modulo 3. The first two restarts reload the game at
			// once, destroying the old controller. The third sets res to 0 and starts an ad, and
			// the reload waits for that ad's close.
			Assert.Equal(i % 3, PlayerPrefs.GetInt("res"));
			Assert.Equal(i < 3, game == null);
		}
		Assert.Equal(1, Count("OwnAds/VideoStarted"));
		ads.videoAds.Close();
		Engine.Frame();
		Assert.True(game == null);
		Engine.Frame();
		// LevelWin raises lvl from 0 to 1, and ExitGame goes back to level select.
		Find<GameController>().LevelWin();
		Assert.Equal(1, PlayerPrefs.GetInt("lvl"));
		Find<GameController>().ExitGame();
		Engine.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Load(2);
		Press(KeyCode.Escape);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void SceneButtonsLoadScenesByIndexAndNameAndQuit() {
		// Empty is added before the Test scene that Build adds, so it holds index 3.
		Engine.AddScene("Empty", () => { });
		Build(() => Scenes.Add<LoadController>("Loader").scn = 3);
		Engine.Frame();
		Assert.Equal(3, Application.loadedLevel);
		OpenScene open = Scenes.Add<OpenScene>("Buttons");
		// The button object survives the loads, so the same OpenScene can load by name, by index
		// and then quit.
		UnityEngine.Object.DontDestroyOnLoad(open.gameObject);
		open.Open("SelectLevel");
		Engine.Frame();
		Assert.Equal(1, Application.loadedLevel);
		open.Open(3);
		Engine.Frame();
		Assert.Equal(3, Application.loadedLevel);
		open.Quit();
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void GoToURLOpensItsAddress() {
		GoToURL link = Scenes.Add<GoToURL>("Link");
		link.url = "https://game.example/more";
		link.Go();
		// The opened address is checked through the log line.
		Assert.Equal(1, Count("OpenURL https://game.example/more"));
	}

	[Fact]
	public void UnityAdsExampleInitializesTheHelper() {
		// The helper is not ready until the example component has run for a frame.
		Assert.False(UnityAdsHelper.IsReady("defaultZone"));
		Scenes.Add<UnityAdsExample>("Ads");
		Engine.Frame();
		Assert.True(UnityAdsHelper.IsReady("defaultZone"));
	}

	[Fact]
	public void TheReadmePlayThroughRunsFromTheMenuToTheQuit() {
		string readme = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../README.md"));
		TextWriter stdout = Console.Out;
		var output = new StringWriter();
		// The console input is the first text block of the README. XDG_DATA_HOME points at this
		// test's folder, so the saved prefs land there.
		Console.SetIn(new StringReader(Regex.Match(readme, "```text\n(.*?)```", RegexOptions.Singleline).Groups[1].Value));
		Console.SetOut(output);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
		try {
			Program.Main();
		} finally {
			// Output and the variable are restored in finally, even if Main throws.
			Console.SetOut(stdout);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
		}
		string[] expected = { "Applying settings", "videoad.mp4 (64x36", "Scene 1 (SelectLevel) loaded", "Levels open: Level0, Level1",
			"Scene 2 (Game) loaded", "Scene 0 (Menu) loaded", "Try to quit False", "Application quit" };
		foreach (string part in expected) Assert.Contains(part, output.ToString());
		Assert.Equal(4, Count("OwnAds/VideoStarted"));
		Assert.True(File.Exists(Path.Combine(data, "com.example.game", "PlayerPrefs.txt")));
	}
}
