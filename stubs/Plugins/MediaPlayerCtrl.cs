// Stand-in for the mobile video player plug-in (MediaPlayerCtrl). It decodes and draws nothing: Load
// reads the file's duration and picture size with TagLibSharp, playback advances the position by
// game time each frame, and OnReady, OnVideoFirstFrameReady and OnEnd fire as the player's would.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public delegate void VideoEnd();

	public string m_strFileName;
	public GameObject[] m_TargetMaterial;
	public bool m_bAutoPlay = true;
	public VideoEnd OnEnd, OnReady, OnVideoFirstFrameReady;

	MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
	float position;
	int duration, width, height;
	bool firstFrameShown;

	public float Volume { get; private set; }

	/// <summary>
	/// Finishes at once: OnReady and, with m_bAutoPlay, Play run before Load returns, while the
	/// plug-in prepares the video in the background and raises OnReady later.
	/// </summary>
	public void Load(string file) {
		m_strFileName = file;
		position = 0;
		firstFrameShown = false;
		try {
			string path = file.StartsWith("file://") ? new Uri(file).LocalPath : file;
			using (TagLib.File video = TagLib.File.Create(path)) {
				duration = (int)video.Properties.Duration.TotalMilliseconds;
				width = video.Properties.VideoWidth;
				height = video.Properties.VideoHeight;
			}
		} catch (Exception e) {
			Debug.LogError("MediaPlayerCtrl: cannot read " + file + ": " + e.Message);
			state = MEDIAPLAYER_STATE.ERROR;
			return;
		}
		state = MEDIAPLAYER_STATE.READY;
		Debug.Log("MediaPlayerCtrl: loaded " + file + " (" + width + "x" + height + ", " + duration + " ms)");
		if (OnReady != null) OnReady();
		if (m_bAutoPlay) Play();
	}

	public void Play() {
		if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR) return;
		if (state == MEDIAPLAYER_STATE.END) position = 0;
		state = MEDIAPLAYER_STATE.PLAYING;
		Debug.Log("MediaPlayerCtrl: playing " + m_strFileName + " from " + (int)position + " ms");
		if (!firstFrameShown) {
			firstFrameShown = true;
			if (OnVideoFirstFrameReady != null) OnVideoFirstFrameReady();
		}
	}

	public void Pause() { if (state == MEDIAPLAYER_STATE.PLAYING) state = MEDIAPLAYER_STATE.PAUSED; }

	public void Stop() {
		if (state == MEDIAPLAYER_STATE.NOT_READY || state == MEDIAPLAYER_STATE.ERROR) return;
		state = MEDIAPLAYER_STATE.STOPPED;
		position = 0;
	}

	public void SeekTo(int ms) { position = Mathf.Clamp(ms, 0, duration); }
	public int GetSeekPosition() { return (int)position; }
	public int GetDuration() { return duration; }
	public int GetVideoWidth() { return width; }
	public int GetVideoHeight() { return height; }
	public void SetVolume(float volume) { Volume = volume; }
	public MEDIAPLAYER_STATE GetCurrentState() { return state; }

	void Update() {
		if (state != MEDIAPLAYER_STATE.PLAYING) return;
		position += Time.deltaTime * 1000;
		if (position < duration) return;
		position = duration;
		state = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}
}
