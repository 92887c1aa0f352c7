using UnityEngine;

public class GoToURL : MonoBehaviour {

	public string url;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Go() {
		Application.OpenURL(url);
	}
}
