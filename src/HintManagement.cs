/*
 * Acts as a one-shot trigger zone. It shows its message through the parent's ControlsTutorial when
 * the player first enters, then hides it and destroys itself when the player leaves.
 */
using UnityEngine;

public class HintManagement : MonoBehaviour {
	private GameObject player;
	
	public string message = string.Empty;
	
	private bool used;
	
	private ControlsTutorial manager;
		
	void Awake() {
		player = GameObject.FindGameObjectWithTag("Player");
		// Requires a parent with a ControlsTutorial and an object tagged Player present at Awake.
		manager = transform.parent.GetComponent<ControlsTutorial>();
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject == player && !used) {
			manager.setShowMsg(true);
			manager.setMessage(message);
			
			used = true;
		}	
	}
	
	void OnTriggerExit(Collider other) {
		if (other.gameObject == player) {
			manager.setShowMsg(false);
			Destroy (gameObject);
		}
	}
}
