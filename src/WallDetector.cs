/*
 * Passes every trigger entry on this object's collider to the assigned PlayerControl's
 * WallCollision, logging the other object's name first.
 */
using UnityEngine;

public class WallDetector : MonoBehaviour {
    public PlayerControl playerController;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other) {
        Debug.Log("Trigger " + other.name, other.gameObject);
        playerController.WallCollision();
    }
}
