/*
 * Start-screen actions: NewStart loads scene 1, and Escape shows a video ad whose completion
 * callback quits the application.
 */
using UnityEngine;

public class StartController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // GetKey stays true while the key is held, so Function can run on several frames.
	    if (Input.GetKey (KeyCode.Escape)) {
	        Function();
	    }	
	}

	public void NewStart(){
		Application.LoadLevel (1);
	}
    public void Function()
    {
        AdsController.Instance().onVideoFinished = VideoFinished;

      AdsController.Instance().TryToShowVideoBanner();
    }

    public void VideoFinished()
    {
      Application.Quit();
    }
}
