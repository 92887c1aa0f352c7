/*
 * Covers the own ad from preload through showing, skipping and closing, then the video player
 * wrapper, the downloader queue, the on-screen logger and a component that fetches an image over
 * HTTP. Most tests call Start, which loads the menu and downloads the served settings and the own
 * ad into the app's persistent data. Deleting a file from the server copy beforehand makes that
 * part of the ad absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = MediaPlayerCtrl.MEDIAPLAYER_STATE;

public class VideoAndDownloadTests : GameTest {
	[Fact]
	public void OwnAdImageAndVideoArePreloaded() {
		VideoAds ads = Start().videoAds;
		string video = Path.Combine(Application.persistentDataPath, "Data/videoad.mp4");
		Assert.True(File.Exists(video));
		Assert.Equal("file://" + video, ads.player.m_strFileName);
		Assert.Equal(5000, ads.player.GetDuration());
		Assert.True(ads.IsVideoReady());
		Assert.Equal(18, ads.imgVertical.sprite.texture.width);
	}

	[Fact]
	public void PreloadTakesTheLandscapeImageOnAWideScreenAndIsNotReadyWithoutAnImage() {
		// A landscape screen takes the horizontal image, 32 wide here.
		Screen.width = 1920;
		Screen.height = 1080;
		Assert.Equal(32, Start().videoAds.imgHorizontal.sprite.texture.width);
		File.Delete(Path.Combine(server, "portrait", "com.example.game"));
		// Launch resets the screen to portrait on the same data folder. With the portrait image
		// gone from the server, the ad is not ready.
		Launch();
		Assert.False(Start().videoAds.IsVideoReady());
	}

	[Fact]
	public void ShowingTheOwnAdHidesTheSceneAndCloseRestoresIt() {
		VideoAds ads = Start().videoAds;
		Load(1);
		GameObject select = Find<SelectLevel>().gameObject;
		// These audio and time values are set before showing so that Close can be seen restoring
		// them.
		AudioListener.volume = 0.3f;
		AudioListener.pause = true;
		Time.timeScale = 0.5f;
		bool closed = false;
		ads.SetCallback(() => closed = true);
		// Showing hides the loaded scene but keeps the downloader's object active. It forces
		// volume 1, unpaused audio and time scale 1, and turns the video plane a quarter turn at
		// 1920 by 1080.
		ads.ShownUnskipableVideo();
		Assert.False(select.activeSelf);
		Assert.True(GMADownloader.Instance().gameObject.activeSelf);
		Assert.True(ads.toShow.activeSelf);
		Assert.Equal(1, AudioListener.volume);
		Assert.False(AudioListener.pause);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(new Vector2(1920, 1080), ads.videoPlane.sizeDelta);
		Assert.Equal(-1, (ads.videoPlane.rotation * Vector3.right).y, 3);
		Engine.Frame();
		// A frame into the 5000 ms video, the countdown label reads 4. The image appears only once
		// the video has run its course.
		Assert.Equal("4", ads.lbl.text);
		Assert.False(ads.imgVertical.gameObject.activeSelf);
		Engine.Wait(5);
		Assert.True(ads.imgVertical.gameObject.activeSelf);
		ads.Close();
		Assert.True(closed);
		Assert.True(select.activeSelf);
		Assert.False(ads.adCanvas.gameObject.activeSelf);
		Assert.Equal(0.3f, AudioListener.volume);
		Assert.True(AudioListener.pause);
		Assert.Equal(0.5f, Time.timeScale);
	}

	[Fact]
	public void WithoutAVideoTheImageShowsAtOnce() {
		// With no video on the server, the image shows as soon as the ad does.
		File.Delete(Path.Combine(server, "video", "com.example.game"));
		VideoAds ads = Start().videoAds;
		ads.ShownUnskipableVideo();
		Assert.True(ads.imgVertical.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SkipWorksOnlyAfterTheCountdown() {
		VideoAds ads = Start().videoAds;
		// Skip does nothing during the 3.5 second countdown. One second in, 2.5 seconds are left
		// and shown as 2. At 3.6 seconds Skip stops the video and shows the image.
		ads.ShownSkipableVideo(3.5f);
		Engine.Wait(1);
		Assert.Equal("Skip in 2 seconds", ads.lbl.text);
		ads.Skip();
		Assert.Equal(State.PLAYING, ads.player.GetCurrentState());
		Engine.Wait(2.6f);
		Assert.Equal("Skip video", ads.lbl.text);
		ads.Skip();
		Assert.Equal(State.STOPPED, ads.player.GetCurrentState());
		Assert.True(ads.imgVertical.gameObject.activeSelf);
	}

	[Fact]
	public void AdButtonsOpenTheGameUrlAndSetTheSound() {
		VideoAds ads = Start().videoAds;
		bool closed = false;
		ads.SetCallback(() => closed = true);
		ads.ShownUnskipableVideo();
		ads.SoundOff();
		Assert.Equal(0, ads.player.Volume);
		ads.SoundOn();
		Assert.Equal(1, ads.player.Volume);
		// GoToUrl opens the game's address, closes the ad canvas and runs the callback given to
		// SetCallback.
		ads.GoToUrl();
		Assert.Equal(1, Count("OpenURL https://game.example/download"));
		Assert.False(ads.adCanvas.gameObject.activeSelf);
		Assert.True(closed);
	}

	[Fact]
	public void VideoPlayerPlaysPausesAndReportsToItsHandlers() {
		string file = Path.Combine(data, "ad.mp4");
		File.Copy(Path.Combine(server, "video", "com.example.game"), file);
		VideoPlayer vp = null;
		Build(() => {
			vp = Scenes.Add<VideoPlayer>("VideoPlayer");
			vp.videoPlayer = Scenes.Add<MediaPlayerCtrl>("Player");
			// Autoplay is off, so nothing plays before Load. Load shows the plane, while Pause and
			// Stop hide it.
			vp.videoPlayer.m_bAutoPlay = false;
			vp.videoPlane = Scenes.Add<Renderer>("Plane");
			vp.videoPlayer.m_TargetMaterial = new[] { vp.videoPlane.gameObject };
		});
		Engine.Frame();
		var heard = new List<string>();
		vp.onReadyHandlers = f => heard.Add("ready " + f);
		vp.onFirstFrameReadyHandlers = f => heard.Add("first " + f);
		vp.onEndHandlers = f => heard.Add("end " + f);
		vp.Load(file);
		Assert.True(vp.videoPlane.enabled);
		vp.Play(1000);
		Assert.Equal(State.PLAYING, vp.GetState());
		Engine.Wait(1);
		// Play(1000) starts at 1000 ms, so a one-second wait leaves Pause returning about 2000.
		Assert.InRange(vp.Pause(), 1980, 2020);
		Assert.False(vp.videoPlane.enabled);
		Assert.Equal(State.PAUSED, vp.GetState());
		// Seeking to 4000 and resuming for 1.1 seconds passes the 5000 ms end. The handlers hear
		// ready, first frame and end in that order, each with the file path.
		vp.SeekTo(4000);
		Assert.Equal(4000, vp.GetSeekPosition());
		vp.Resume();
		Engine.Wait(1.1f);
		Assert.Equal(new[] { "ready " + file, "first " + file, "end " + file }, heard);
		Assert.Equal(64, vp.GetVideoWidth());
		Assert.Equal(36, vp.GetVideoHeight());
		vp.SetVideoScale(new Vector3(2, 1, 1));
		Assert.Equal(2, vp.videoPlane.transform.localScale.x);
		vp.Stop();
		Assert.False(vp.videoPlane.enabled);
		Assert.Equal(State.STOPPED, vp.GetState());
	}

	[Fact]
	public void DownloaderStartsOneQueuedDownloadPerFrameAndRetriesFailures() {
		GMADownloader d = GMADownloader.Instance();
		string ok = new Uri(Path.Combine(server, "settings", "com.example.game")).AbsoluteUri, missing = ok + "-missing";
		var done = new List<string>();
		WWW failed = null;
		// The first frame starts and finishes ok. The missing URL starts only on the second frame.
		Assert.NotNull(d.Download(ok, r => done.Add(((WWW)r).text)));
		d.Download(missing, r => done.Add("?"), r => failed = (WWW)r);
		Engine.Frame();
		Assert.Contains("<META>", Assert.Single(done));
		Assert.False(d.FileIsDownloading(missing));
		Engine.Frame();
		Assert.True(d.FileIsDownloading(missing));
		// Asking again for a URL that is already downloading returns null.
		Assert.Null(d.Download(missing, null));
		// The failure callback comes between 2.9 and 3.1 seconds. Its WWW carries the URL and an
		// error, and the success callback never runs for it.
		Engine.Wait(2.9f);
		Assert.Null(failed);
		Engine.Wait(0.2f);
		Assert.Equal(missing, failed.url);
		Assert.NotNull(failed.error);
		Assert.False(d.FileIsDownloading(missing));
		Assert.Single(done);
		// A URL with a trailing space is no longer downloading after a single frame.
		d.Download(ok + " ", null);
		Engine.Frame();
		Assert.False(d.FileIsDownloading(ok + " "));
	}

	[Fact]
	public void LoggerWritesToItsConsoleUntilDisabled() {
		// A message logged before any logger exists does not reach the Unity log.
		GMALogger.Log("before");
		GMALogger logger = Scenes.Add<GMALogger>("Logger");
		logger.console = Scenes.Add<Text>("Console");
		GMALogger.Log("a");
		GMALogger.LogWarning("b");
		GMALogger.LogError("c");
		// Warnings are prefixed with five '!' and errors with five '?'. Each message ends in a
		// newline.
		Assert.Equal("a\n!!!!!b\n?????c\n", logger.console.text);
		Assert.Equal(0, Count("before"));
		// With disable set nothing is appended, yet Clear still empties the console.
		logger.disable = true;
		GMALogger.Log("d");
		GMALogger.LogError("e");
		Assert.Equal("a\n!!!!!b\n?????c\n", logger.console.text);
		GMALogger.Clear();
		Assert.Equal("", logger.console.text);
	}

	[Fact]
	public async Task TestComponentShowsTheImageFromTheAdServer() {
		// A one-shot loopback server reads the request line, skips headers up to the blank line,
		// and answers with the portrait PNG and Connection: close.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		byte[] png = File.ReadAllBytes(Path.Combine(server, "portrait", "com.example.game"));
		Task<string> serve = Task.Run(() => {
			using (TcpClient client = listener.AcceptTcpClient()) {
				NetworkStream stream = client.GetStream();
				var reader = new StreamReader(stream);
				string request = reader.ReadLine();
				while (reader.ReadLine() != "") { }
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + png.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(png);
				return request;
			}
		});
		IWebProxy system = HttpClient.DefaultProxy;
		// Setting this server as HttpClient's default proxy routes the component's request to it.
		// The request line therefore carries the absolute ad server URL.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		try {
			Test test = Scenes.Add<Test>("Test");
			test.sr = test.gameObject.AddComponent<SpriteRenderer>();
			// Frames are stepped with a 5 ms sleep, up to 1000 times, until the sprite arrives.
			// The proxy and the listener are put back in finally.
			for (int i = 0; i < 1000 && test.sr.sprite == null; i++) {
				Engine.Frame();
				Thread.Sleep(5);
			}
			Assert.Equal(18, test.sr.sprite.texture.width);
			Assert.Equal("GET http://ads.example/get/ads/ HTTP/1.1", await serve);
		} finally {
			HttpClient.DefaultProxy = system;
			listener.Stop();
		}
	}
}
