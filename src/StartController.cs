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
	    // GetKeyDown is true only on the frame the key goes down, so a press runs Function once.
	    if (Input.GetKeyDown (KeyCode.Escape)) {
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
