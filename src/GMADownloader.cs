/*
 * Queues URL downloads and runs each one as a WWW coroutine, reporting through callbacks supplied
 * by the caller. Download enqueues a request and returns a delegate that reads its progress, and
 * Update starts at most one queued request per frame. On error the coroutine retries up to three
 * times, one second apart, then passes the WWW object to the finish or error callback and disposes
 * it right after.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class GMADownloader : MonoBehaviour {

	private static GMADownloader instance;

	/// <summary>
	/// A synchronized wrapper over the static queue, so all instances share the same queue
	/// underneath.
	/// </summary>
	private Queue downloadingQueue = Queue.Synchronized(queue);

	private static Queue queue = new Queue();

	/// <summary>
	/// URLs in progress: an entry is added when Update dequeues it and removed after its callbacks
	/// run.
	/// </summary>
	private List<string> downloadingFiles = new List<string>();

	public static GMADownloader Instance(){
		if (instance == null){
			instance = GameObject.FindObjectOfType<GMADownloader> ();
		}
		if (instance == null){
			GameObject go = new GameObject ("Downloader");
			instance = go.AddComponent<GMADownloader> ();
		}
		return instance;
	}
	
	void Awake(){
		if (instance != null && instance != this) {
			Destroy(this);
		}else{
			instance = this;
		}
	}


	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {
		if (downloadingQueue.Count>0){
			DownloadParams dwPrm = (DownloadParams)downloadingQueue.Dequeue();
			downloadingFiles.Add(dwPrm.url);
			StartCoroutine(DownloadCoroutine(dwPrm));
		}
	}

	public delegate float ProgressProvider();

	/// <summary>
	/// Returns null for a URL whose download has already started; requests still waiting in the
	/// queue are not checked.
	/// </summary>
	public ProgressProvider Download(string url, Action<object> onDownloadFinished, Action<object> onDownloadError = null) {
		if (downloadingFiles.Contains(url)) {
			return null;
		}
		DownloadParams dwPrm = new DownloadParams(url, onDownloadFinished, onDownloadError);
		downloadingQueue.Enqueue(dwPrm);
		return new ProgressProvider(dwPrm.GetProgress);
	}

	IEnumerator DownloadCoroutine(DownloadParams prms){
		if (prms == null) {
			yield break;
		}
		string url = prms.url;
		Action<object> onDownloadFinished = prms.onDownloadFinished;
		Action<object> onDownloadError = prms.onDownloadError;
		url = url.Trim ();
		GMALogger.Log ("[Downloader.DownloadCoroutine] Download file : " + url);
		WWW www = new WWW(url);

		float progress = 0;

		while (!www.isDone) {
			yield return null;
			// Progress is forwarded only when it rises by more than 0.01 or drops below the last
			// value.
			if (www.progress > progress+0.01f || www.progress < progress) {
				progress = www.progress;
				prms.SetProgress(progress);
			}
		}
		
		int trynum = 0;
		// Allows up to three retries, so at most four requests in all; the callbacks receive the
		// WWW from the last attempt.
		while (trynum < 3 && !string.IsNullOrEmpty(www.error)) {
			trynum += 1;
			GMALogger.Log("[Downloader.DownloadCoroutine] " + trynum + " error: " + www.error);
			www.Dispose();
			www = null;
			yield return new WaitForSeconds(1);
			www = new WWW(url);
			
			progress = 0;
			
			while (!www.isDone) {
				yield return null;
				if (www.progress > progress+0.01f || www.progress < progress) {
					progress = www.progress;
					prms.SetProgress(progress);
				}
			}
		}
		
		if (string.IsNullOrEmpty(www.error)) {
			GMALogger.Log ("[Downloader.DownloadCoroutine] Download finished " + url);
			if (onDownloadFinished != null) {
				onDownloadFinished (www);
			}
		} else {
			GMALogger.Log ("[Downloader.DownloadCoroutine] Last error: " + www.error);
			if (onDownloadError != null) {
				onDownloadError (www);
			}
		}
		// The URL is removed after the callbacks, so a callback that requests the same URL again
		// gets null.
		if (downloadingFiles.Contains (prms.url)) {
			downloadingFiles.Remove (prms.url);
		}
		// Callbacks must read the bytes and text synchronously, because the WWW is disposed here.
		www.Dispose ();
		www = null;
		Resources.UnloadUnusedAssets ();
	}

	public bool FileIsDownloading (string name) {
		return downloadingFiles.Contains(name);
	}

	private class DownloadParams {
		public string url;
		public Action<object> onDownloadFinished;
		public Action<object> onDownloadError;

		float currentProgress = 0;
		float progress = -0.1f;

		public DownloadParams(string url, Action<object> onDownloadFinished, Action<object> onDownloadError = null) {
			this.url = url;
			this.onDownloadFinished = onDownloadFinished;
			this.onDownloadError = onDownloadError;
		}

		public void SetProgress(float p) {
			currentProgress = p;
			// Logs about every 10%: progress holds the last logged value floored to a tenth, e.g.
			// p=0.37 logs and stores 0.3, so the next log waits for p>=0.4. The initial -0.1 makes
			// the first report log.
			if(p>=progress+0.1f || p < progress) {
				GMALogger.Log("[Downloader "+this.GetHashCode ()+"] download progress "+(100*p)+"%");
				progress = ((int)(p*10))/10.0f;
			}
		}

		public float GetProgress() {
			return currentProgress;
		}
	}
}
