/*
 * Flies the player in fly mode: after Fly(true) it moves the player forward every frame at speed,
 * turning by the "Horizontal" axis and pitching by the "Vertical" axis of InputController.
 * WallCollision ends the flight and lands the player through the Switcher on the same object.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {
	public float speed = 10f;
	public float turnSpeed = 90f;

	private bool flying;

	public void Fly(bool b) {
		flying = b;
	}

	void Update () {
		if (!flying) {
			return;
		}
		transform.Rotate(Vector3.up, InputController.Instance().GetAxis("Horizontal") * turnSpeed * Time.deltaTime);
		transform.Rotate(Vector3.right, -InputController.Instance().GetAxis("Vertical") * turnSpeed * Time.deltaTime);
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	public void WallCollision() {
		Fly(false);
		GetComponent<Switcher>().Land();
	}
}
