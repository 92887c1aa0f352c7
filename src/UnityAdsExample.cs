/*
 * Initializes the ads helper once, when this object starts.
 */
using UnityEngine;

public class UnityAdsExample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		UnityAdsHelper.Initialize();
	}
}
