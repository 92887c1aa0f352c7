/*
 * Fires the hook along the camera's forward direction when Shoot is called.
 */
using UnityEngine;

public class ClimbingHookController : MonoBehaviour {
		public Camera cam;
		public ClimbingHookEjector hook;

		public void Shoot(){
			Vector3 dir = cam.transform.forward;
			hook.Shoot(dir);

		}
}
