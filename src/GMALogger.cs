/*
 * Static logging front end backed by a single instance in the scene; it writes to the Unity
 * console and, when a Text is assigned, appends to it, prefixing warnings with exclamation marks
 * and errors with question marks.
 */
using UnityEngine;
using UnityEngine.UI;

public class GMALogger : MonoBehaviour {

	public Text console;
	public bool disable;

	static GMALogger instance;

	/// <summary>
	/// A second instance destroys its whole GameObject, and the first stays the target.
	/// </summary>
	void Awake() {
		if (instance != null) {
			DestroyImmediate(gameObject);
			return;
		}
		instance = this;
	}
	
	/// <summary>
	/// Plain logs are dropped entirely when no instance exists, unlike warnings and errors, which
	/// still reach the Unity console.
	/// </summary>
	public static void Log(string s){
		if (instance == null) {
			return;
		}
		if (instance.disable) {
			return;
		}
		Debug.Log (s);
		if (instance == null) {
			return;
		}
		if (instance.console == null) {
			return;
		}
		instance.console.text+=s+"\n";
	}

	public static void LogWarning(string s){
		if (instance != null && instance.disable) {
			return;
		}
		Debug.LogWarning (s);
		if (instance == null) {
			return;
		}
		if (instance.console == null) {
			return;
		}
		instance.console.text+="!!!!!"+s+"\n";
	}

	public static void LogError(string s){
		if (instance != null && instance.disable) {
			return;
		}
		Debug.LogError (s);
		if (instance == null) {
			return;
		}
		if (instance.console == null) {
			return;
		}
		instance.console.text+="?????"+s+"\n";
	}

	public static void Clear(){
		if (instance == null) {
			return;
		}
		if (instance.console == null) {
			return;
		}
		instance.console.text=string.Empty;
	}


}
