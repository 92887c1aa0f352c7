/*
 * Handles in-game scene changes and two saved counters: "res" counts restarts and "lvl" is raised
 * by LevelWin. Restart reloads scene 2 until the third restart. At that point it resets the count
 * and shows a video ad, and the ad's completion callback reloads scene 2. Start also publishes
 * this instance through the static inst.
 */
using UnityEngine;

public class GameController : MonoBehaviour {
    public static GameController inst;
    int res;
    // Use this for initialization
    void Start () {
        res = PlayerPrefs.GetInt("res");
        inst = this;
    }
    
    // Update is called once per frame
    void Update () {
        // GetKey is true on every frame the key is held, and each such frame calls VideoFinished
        // to load scene 0.
        if (Input.GetKey(KeyCode.Escape)) {
            VideoFinished();
        }
    }
    public void Function()
    {
        // The callback is assigned before the ad is requested, so it is in place when the video
        // ends.
        AdsController.Instance().onVideoFinished = VideoFinished2;

        AdsController.Instance().TryToShowVideoBanner();
   
    }

    public void VideoFinished2()
    {
        res = 0;
        Application.LoadLevel(2);
    }
    public void VideoFinished()
    {
        Application.LoadLevel(0);
    }

    public void ExitGame() {
        Application.LoadLevel(1);
    }

    public void Restart()
    {
        // Example: with a saved res of 1, a restart stores 2 and reloads. With 2, the count
        // becomes 3, so it is reset to 0 and the ad is shown instead.
        res++;
        PlayerPrefs.SetInt("res", res);
        if (res < 3)
        {
            Application.LoadLevel(2);
        }
        else
        {
            res = 0;
            PlayerPrefs.SetInt("res", res);
            Function();

        }
    }
    public void LevelWin()
    {
        int l = PlayerPrefs.GetInt("lvl");
        l++;
        PlayerPrefs.SetInt("lvl", l);

    }
}
