/*
 * Draws the current hint text near the top of the screen with IMGUI. Its alpha fades in while
 * showMsg is set and fades out after it is cleared.
 */
using UnityEngine;

public class ControlsTutorial : MonoBehaviour {
	private bool showMsg;
	
	private string message = string.Empty;
	
	private Rect textArea;
	
	private int w = 550;
	private int h = 100;
	
	private GUIStyle style;
	private Color textColor;
	
	void Awake() {
		style = new GUIStyle();
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = 36;
		style.wordWrap = true;
		
		textColor = Color.white;
		textColor.a = 0;
		
		// Centered horizontally from the screen width, computed only once in Awake.
		textArea = new Rect((Screen.width - w) / 2, 0, w, h);
	}
	
	void Update () {
	}
	
    void OnGUI() {
		if (showMsg) {
			if (textColor.a <= 1) {
				// Fades at 0.5 alpha per second, about two seconds for a full fade. Because the
				// check is <= 1, alpha can overshoot 1 slightly.
				textColor.a += 0.5f * Time.deltaTime;
			}
		} else if (textColor.a > 0) {
			textColor.a -= 0.5f * Time.deltaTime;
		}
		
		style.normal.textColor = textColor;
		
		GUI.Label(textArea, message, style);
	}
	
	public void setShowMsg(bool show) {
		showMsg = show;
	}
	
	public void setMessage(string msg) {
		message = msg;
	}
}
