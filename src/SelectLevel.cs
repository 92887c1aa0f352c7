/*
 * Drives the level-select screen: it unlocks the button and image for every level from 0 up to the
 * saved "lvl" value. Watching a video ad raises that value by one and runs the unlock check again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLevel : MonoBehaviour {
    public  Image[] bLvl;
    public Button[] buttonLevel;
    public Sprite opLvl;
    public Sprite lockLvl;
    int lvl;
    public static SelectLevel inst;
	// Use this for initialization
	void Start () {
        inst = this;
       CheckLvl();
	}
    void CheckLvl()
    {
        lvl = PlayerPrefs.GetInt("lvl");
        // The bound is inclusive, so an lvl of 2 unlocks entries 0, 1 and 2. The two arrays are
        // indexed in parallel.
        for (int i = 0; i <= lvl && i < bLvl.Length; i++) 
        {
           bLvl[i].sprite = opLvl;
            buttonLevel[i].interactable = true ;

        }     
    }



	// Update is called once per frame
	void Update () {
	    if (Input.GetKey (KeyCode.Escape)) {
	        Application.LoadLevel(0);
	    }	
	}
    public void OpenLevel()
    {
        Application.LoadLevel(2);
    }

    public void Function()
    {
        

      AdsController.Instance().onVideoFinished = VideoFinished;

      AdsController.Instance().TryToShowVideoBanner();

    }
    



    public void VideoFinished()
    {
        
        // Increments the value already held from the last check rather than reading the saved one
        // again.
        lvl++;
        PlayerPrefs.SetInt("lvl", lvl);
        CheckLvl();
    }
}
