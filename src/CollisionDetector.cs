/*
 * Component with empty Start and Update methods, so attaching it adds no behaviour.
 */
using UnityEngine;

public class CollisionDetector : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
