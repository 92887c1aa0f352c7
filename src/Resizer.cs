/*
 * Fits the RectTransform to the screen once in Awake, scaling a 1080x1920 base to the screen's
 * aspect ratio and rotating it -90 degrees on portrait screens.
 */
using UnityEngine;

public class Resizer : MonoBehaviour {
	public RectTransform rt;
	
	private void Awake(){
		int devWidth = Screen.width;
		int devHeight = Screen.height;
		float t = 0.5625f;
		float tWH = (float)devWidth / devHeight;
		float tH = t / tWH;
		float cW = 1080f;
		float cH = 1920f;
		
		// A 1920x1080 screen gives tWH 1.778 and tH 0.316, so cW stays 1080 and cH = 1080/1.778 +
		// 0.5 = 608; tH exactly 1 keeps 1080x1920.
		if(tH < 1){
			cW = 1080f;
			cH = cW / tWH + 0.5f;
		}

		if(tH > 1){
			cH = 1920f;
			cW = cH * tWH + 0.5f;
		}

		if(tWH < 1){
			rt.rotation = Quaternion.Euler(0f, 0f, -90f);
			rt.sizeDelta = new Vector2(cH, cW);
		}else{
			rt.rotation = Quaternion.Euler(0f, 0f, 0f);
			rt.sizeDelta = new Vector2(cW, cH);
		}

		Debug.Log(devWidth + " " + devHeight + " " + cW + " " + cH);
		Debug.Log(t + " " + tWH + " " + tH);
		Debug.Log("Size " + rt.sizeDelta);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
