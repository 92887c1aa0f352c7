/*
 * Wraps scene loading by name or build index, and quitting, as public methods.
 */
using UnityEngine;

public class OpenScene : MonoBehaviour {

	public void Open(string scene) {
		Application.LoadLevel(scene);
	}

	public void Open(int scene) {
		Application.LoadLevel(scene);
	}
	
	public void Quit(){
		Application.Quit();
	}
}
