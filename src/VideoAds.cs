/*
 * Runs a self-hosted video ad with an image end card. Start picks the portrait or landscape image
 * URL, then the image and the video are downloaded, each URL suffixed with the bundle identifier,
 * and the video is saved to a local file and loaded into the MediaPlayerCtrl. A Shown*Video call
 * hides the other root scene objects, forces sound and normal time scale, and plays the video, or
 * shows only the image when the player has no file. The image is shown when the video ends or is
 * skipped, and Close restores the saved scene and audio state before calling the registered
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class VideoAds : MonoBehaviour {
	private enum Orientation{
		vertical,
		horizontal
	}
	
	public Canvas adCanvas;
	public MediaPlayerCtrl player;
	/// <summary>
	/// Set through SetCallback and invoked by Close once the ad is dismissed.
	/// </summary>
	private MediaPlayerCtrl.VideoEnd callback;
	
	public RectTransform videoPlane;
	
	public Image imgVertical;
	public Image imgHorizontal;
	private Image img;
	public string videoURL = string.Empty;
	public string verticalImageURL = string.Empty;
	public string horizontalImageURL = string.Empty;
	
	public Text lbl;
	private int videoLength = 0;
	
	private string imageURL;
	private bool imageReady = false;
	
	private string localVideoPath;
	
	private float timer = 0;
	private bool canSkip = false;
	
	public string gameUrl;
	
	/// <summary>
	/// Holds the activeSelf of each root object captured by StartShow, kept index-aligned with
	/// objects so StopShow can restore them.
	/// </summary>
	private List<bool> states = new List<bool>();
	public GameObject toShow;
	
	private GameObject[] objects;

	/// <summary>
	/// Audio and time settings saved by StartShow and put back by StopShow; these defaults apply if
	/// StopShow runs before any StartShow.
	/// </summary>
	private bool audioListenerPause = false;
	private float timeScale = 1f;
	private float volume = 1f;
	
	public GameObject btnSndOn;
	public GameObject btnSndOff;

	void Awake(){
		toShow.SetActive(false);
		adCanvas.gameObject.SetActive(false);
		imgVertical.gameObject.SetActive(false);
		imgHorizontal.gameObject.SetActive(false);
		// The player's end event drives VideoEnd, which switches from the video to the end card.
		player.OnEnd = new MediaPlayerCtrl.VideoEnd(VideoEnd);
		
		// Landscape only when width exceeds height; a square screen counts as vertical.
		float devAspectRatio = (float)Screen.width / Screen.height;
		if(devAspectRatio > 1f){
			img = imgHorizontal;
		}else{
			img = imgVertical;
		}
	}

	void Start () {
		imageURL = verticalImageURL;
		float devAspectRatio = (float)Screen.width / Screen.height;
		if(devAspectRatio > 1f){
			imageURL = horizontalImageURL;
		}
		
		DownloadVideo();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void DownloadVideo(){
		videoURL += Application.bundleIdentifier;
		PreloadVideo(videoURL);
	}
	
	public void DownloadError(object result){
		var obj = result as WWW;
		if(obj == null){
			return;
		}
	}

	public void PreloadVideo(string url){
		// Clearing the file name makes VideoPlayerReady report false, so a Shown*Video call shows
		// only the image until a file name is set again.
		player.m_strFileName = string.Empty;
		
		GMADownloader.Instance().Download(imageURL + Application.bundleIdentifier, ImageDownloaded, DownloadError);
		GMADownloader.Instance().Download(url, VideoDownloaded, DownloadError);
	}
	
	void ImageDownloaded(object result){
		var obj = result as WWW;
		if(obj == null){
			return;
		}
		
		// Only the image gates IsVideoReady, so the ad can run as an image alone.
		imageReady = true;
		Texture2D tex = obj.texture;
		img.sprite = Sprite.Create(tex, Rect.MinMaxRect(0f, 0f, tex.width, tex.height), Vector2.zero);
	}
	
	void VideoDownloaded(object result){
		var obj = result as WWW;
		if(obj == null){
			return;
		}
		
		string filePath = string.Empty;
		try{
			if(!Directory.Exists(Application.persistentDataPath + "/Data")){
				Directory.CreateDirectory(Application.persistentDataPath + "/Data");
			}
			// Every download overwrites the same file, so only the latest video is kept.
			filePath = Application.persistentDataPath + "/Data/videoad.mp4";
			if (File.Exists(filePath)) {
				File.Delete(filePath);
			}
			File.WriteAllBytes(filePath, obj.bytes);
		}catch (System.Exception e) {
			AdsController.Instance().Log("Exception: " + e.ToString());
			// An empty path marks failure and skips loading the player.
			filePath = string.Empty;
		}
		if (filePath == string.Empty) {
			return;
		}
		localVideoPath = "file://" + filePath;
		player.Load(localVideoPath);
	}

	public bool IsVideoReady(){
		// Reports the image state, not the video; a missing video still lets the ad show its
		// image.
		return imageReady;
	}

	bool VideoPlayerReady()
	{
		return player.m_strFileName != string.Empty;
	}

	public void SetCallback(MediaPlayerCtrl.VideoEnd onVideoEnd){
		callback = onVideoEnd;
	}
	
	public void ShownUnskipableVideo(){
		if(!imageReady)return;
		try{
			GoogleAnalyticsV4.instance.LogEvent("OwnAds", "VideoStarted", Application.bundleIdentifier, 1);
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}

		try{
			StartShow();
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}

		// With no video file set, the canvas shows only the end-card image.
		if(!VideoPlayerReady()){
			adCanvas.gameObject.SetActive(true);
			ShowImage();
			return;
		}
		// The duration feeds ShowProgress's countdown, which runs until the canvas is deactivated.
		videoLength = player.GetDuration();
		
		adCanvas.gameObject.SetActive(true);
		videoPlane.gameObject.SetActive(true);
		img.gameObject.SetActive(false);
		
		Resize(player.GetVideoWidth(), player.GetVideoHeight());
		
		player.Play();
		
		canSkip = false;
		StartCoroutine(ShowProgress());
	}
	
	public void ShownSkipableVideo(float s){
		if(!imageReady)return;
		try{
			GoogleAnalyticsV4.instance.LogEvent("OwnAds", "VideoStarted", Application.bundleIdentifier, 1);
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}

		try{
			StartShow();
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}

		if(!VideoPlayerReady()){
			adCanvas.gameObject.SetActive(true);
			ShowImage();
			return;
		}
		videoLength = player.GetDuration();
		
		adCanvas.gameObject.SetActive(true);
		videoPlane.gameObject.SetActive(true);
		img.gameObject.SetActive(false);
		
		Resize(player.GetVideoWidth(), player.GetVideoHeight());
		
		player.Play();
		
		canSkip = false;
		// timer is the skip delay in seconds, counted down by SkipProgress.
		timer = s;
		StartCoroutine(SkipProgress());
	}

	void VideoEnd(){
		try{
			GoogleAnalyticsV4.instance.LogEvent("OwnAds", "VideoFinished", Application.bundleIdentifier, 1);
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}
		// The video is muted and the end card shown; the canvas stays up until Close.
		player.SetVolume(0f);
		ShowImage();
	}
	
	IEnumerator ShowProgress(){
		while(adCanvas.gameObject.activeSelf){
			// Both values are integer milliseconds, so 30000 - 12500 = 17500 shows 17 seconds
			// remaining.
			lbl.text = ((videoLength - player.GetSeekPosition())/1000).ToString();
			yield return null;
		}
	}
	IEnumerator SkipProgress(){
		while(timer > 0){
			timer -= Time.deltaTime;
			// Clamped so the last label reads 0; the int cast truncates, so 2.7 seconds left shows
			// 2.
			if(timer < 0)timer = 0;
			lbl.text = "Skip in " + (int)timer + " seconds";
			yield return null;
		}
		canSkip = true;
		lbl.text = "Skip video";
	}
	
	public void Skip(){
		// Ignored until a SkipProgress countdown has reached zero.
		if(!canSkip)return;
		try{
			GoogleAnalyticsV4.instance.LogEvent("OwnAds", "VideoSkiped", Application.bundleIdentifier, 1);
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}
		player.Stop();
		player.SetVolume(0f);
		ShowImage();
	}
	
	void ShowImage(){
		img.gameObject.SetActive(true);
	}
	
	public void Close(){
		img.gameObject.SetActive(false);
		adCanvas.gameObject.SetActive(false);
		// StopShow restores the scene and audio before the callback runs.
		StopShow();
		if(callback != null)callback();
	}
	
	public void GoToUrl(){
		try{
			GoogleAnalyticsV4.instance.LogEvent("OwnAds", "GoToURL", Application.bundleIdentifier, 1);
			GoogleAnalyticsV4.instance.DispatchHits();
		}catch(System.Exception e){
			AdsController.Instance().Log("Exception " + e);
		}
		// Close runs after opening the URL, restoring the game and firing the callback.
		Application.OpenURL(gameUrl);
		Close();
	}
	
	void StartShow(){
		// Saves the current audio and time settings before forcing them on, so the ad plays with
		// sound even if the game was paused or muted.
		volume = AudioListener.volume;
		audioListenerPause = AudioListener.pause;
		timeScale = Time.timeScale;
		
		player.SetVolume(1f);
		AudioListener.volume = 1f;
		AudioListener.pause = false;
		Time.timeScale = 1f;
		
		btnSndOn.SetActive(true);
		btnSndOff.SetActive(false);
		
		
		// Every root object's state is recorded, but this object and the downloader's object are
		// left active.
		objects = RootObjects();
		states.Clear();
		for(int i=0; i < objects.Length; i++){
			states.Add(objects[i].activeSelf);
			if(objects[i] == gameObject)continue;
			if(objects[i] == GMADownloader.Instance().gameObject)continue;
			objects[i].SetActive(false);
		}
		if(toShow != null)toShow.SetActive(true);
	}
	
	public void StopShow(){
		AudioListener.volume = volume;
		AudioListener.pause = audioListenerPause;
		Time.timeScale = timeScale;
		if(toShow != null)toShow.SetActive(false);
		// objects is null when StartShow never ran, so only the audio and time settings are
		// restored.
		if(objects == null)return;
		for(int i=0; i < objects.Length; i++){
			if(objects[i] == gameObject)continue;
			if(objects[i] == GMADownloader.Instance().gameObject)continue;
			objects[i].SetActive(states[i]);
		}
	}
	
	private GameObject[] RootObjects(){
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();
	}
	//Resize
	private void Resize(int vw, int vh){
		int devWidth = Screen.width;
		int devHeight = Screen.height;
		float t = 0.5625f;
		float tWH = (float)devWidth / devHeight;
		// vWH is the video's width-to-height ratio.
		float vWH = (float)vw / vh;
		float tH = t / tWH;
		float cW = 1080f;
		float cH = 1920f;
		
		if(tH < 1){
			cW = 1080f;
			cH = cW / tWH + 0.5f;
		}

		if(tH > 1){
			cH = 1920f;
			cW = cH * tWH + 0.5f;
		}

		// On portrait screens the plane is rotated, and tWH becomes the plane's long-side to
		// short-side ratio.
		if(tWH < 1){
			videoPlane.rotation = Quaternion.Euler(0f, 0f, -90f);
			videoPlane.sizeDelta = new Vector2(cH, cW);
			tWH = cH/cW;
		}else{
			videoPlane.rotation = Quaternion.Euler(0f, 0f, 0f);
			videoPlane.sizeDelta = new Vector2(cW, cH);
			tWH = cW/cH;
		}

		// A 1080x608 plane (ratio 1.776) with 4:3 video (1.333) gives 1.332, not below 1, so x
		// scales to 1.333/1.776 = 0.75 and the video is pillarboxed.
		if(tWH/vWH < 1f){
			videoPlane.localScale = new Vector3(1f, tWH/vWH, 1f);
		}else{
			videoPlane.localScale = new Vector3(vWH/tWH, 1f, 1f);
		}
	}
	//Sound controls
	public void SoundOff(){
		player.SetVolume(0f);
	}
	public void SoundOn(){
		player.SetVolume(1f);
	}
}
