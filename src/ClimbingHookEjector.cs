/*
 * Runs a grappling hook in two phases chosen by hookFly and playerFly, which are never both true.
 * Shoot either latches at once or starts a flying hook, FixedUpdate advances the hook or pulls the
 * player, and Update redraws a 200-point rope. Latching turns gravity off on the player's bodies
 * and disables toDisable, and DisableHook undoes this and hides the rope.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClimbingHookEjector : MonoBehaviour {
		/// <summary>
		/// rigids and states are index-aligned, and states keeps each body's own useGravity so that
		/// turning gravity back on restores it rather than forcing true.
		/// </summary>
		private List<Rigidbody> rigids = new List<Rigidbody>();
		private List<bool> states = new List<bool>();
		private float hookSpeed=2000f;
		private float playerSpeed=50f;
		private float distance = 200f;

		private GameObject hookPoint;

		public GameObject player;
		private Animator anim;

		private LineRenderer trail;
		private Vector3[] trailPoints;

		private Vector3 hookPosition;
		private Vector3 direction;

		private bool hookFly = false;
		private bool playerFly = false;

		private float travelledDistance = 0;
		public Material ropeMaterial;
		public MonoBehaviour toDisable;

		void Start () {
			anim = player.GetComponent<Animator> ();
			rigids.AddRange (player.GetComponentsInChildren<Rigidbody> ());
			for(int i =0;i<rigids.Count;i++){
				states.Add(rigids[i].useGravity);
			}
			GameObject trailGO = new GameObject("Trail");
			trail = trailGO.AddComponent<LineRenderer>();
			trail.sharedMaterial = ropeMaterial;
			trail.SetWidth(0.1f,0.1f);
			trail.SetVertexCount(200);
			trailPoints = new Vector3[200];
			trail.SetPositions(trailPoints);
			trail.gameObject.SetActive(false);
		}

		void SetGravity(bool b){

			for(int i =0;i<rigids.Count;i++){
				if(b){
					rigids[i].useGravity = states[i];
				}else{
					states[i] = rigids[i].useGravity;
					rigids[i].useGravity = false;
				}
			}
			if(b){
				toDisable.enabled = true;
			}else{
				toDisable.enabled = false;
			}
		}

		// Update is called once per frame
		void Update () {
			if(hookFly){
				Vector3 p1 = transform.position;
				Vector3 p2 = hookPosition;

				Vector3 dir = p2 - p1;
				float distance = dir.magnitude; 
				dir.Normalize();
	   
	   			Vector3 up = Vector3.Cross(dir, Vector3.up);
				if(up.magnitude < 0.1f){
					up = Vector3.Cross(dir, Vector3.right);
				}
				up.Normalize();

				Vector3  right = Vector3.Cross(dir,up);
				float step = distance/trailPoints.Length;
				float s = 0;
	   
				// The spiral amplitude fades with travel: 25 units gives 1, 40 gives 0.25, and 50
				// or more gives 0.
				float decDistance = Mathf.Clamp01((50f - travelledDistance)/travelledDistance);
				for( int i = 0 ; i < trailPoints.Length ; i++)
	   			{
		   			// Points run along the straight line, offset on a helix of radius 0.2 times
		   			// that factor in the plane perpendicular to the line.
		   			trailPoints[i] = p1 + s * dir + 0.2f * decDistance * up * Mathf.Sin(5 * s) + 0.2f * decDistance * right * Mathf.Cos(5 * s) ;
		   			trail.SetPositions(trailPoints);
		   			s = s+step;
	   			}
   			}else if(playerFly){
				Vector3 p1 = transform.position;
				Vector3 p2 = hookPoint.transform.position;
				Vector3 dir = p2-p1;
				float distance = dir.magnitude; 
				dir.Normalize();
				
	   			float step = distance/trailPoints.Length;
				float s = 0;
				for( int i = 0 ; i < trailPoints.Length ; i++)
	   			{
		   			trailPoints[i] = p1 + s * dir ;
		   			trail.SetPositions(trailPoints);
		   			s = s+step;
	   			}
			}
		}

		void FixedUpdate () {

			if (hookFly) {
					HookFly ();
			} else if (playerFly) {
					PlayerFly ();
			}
		}

		void HookFly () {
			if (travelledDistance < distance) {
				// At a 0.02 s fixed step this is 40 units, so the 200-unit range lasts five steps.
				float fw = hookSpeed * Time.fixedDeltaTime;
				travelledDistance += fw;
				RaycastHit hit;

				// Casts only the segment about to be travelled, so colliders between two positions
				// are not skipped.
				if (Physics.Raycast (hookPosition, direction, out hit, fw)) {
						hookPoint = new GameObject ("HookPoint");
						hookPoint.transform.SetParent (hit.collider.transform);
						hookPoint.transform.position = hit.point;
						SetGravity (false);
						hookFly = false;
						playerFly = true;
						anim.SetBool ("Fly", true);
				} else {
						hookPosition += fw * direction;
				}
			} else {
					DisableHook ();
			}
		}

		void PlayerFly () {
			if (hookPoint != null) {
					Vector3 dir = hookPoint.transform.position - player.transform.position;
					player.transform.LookAt (hookPoint.transform);
					player.transform.Rotate (Vector3.right , 40f);
					float distance = dir.magnitude;
					// Within 3 units the hook is released, and a short push carries the player the
					// rest of the way.
					if (distance < 3) {
							DisableHook ();
							ApplyForce (hookPoint.transform.position);
							dir.Normalize ();
							// Inside FixedUpdate, deltaTime is the fixed step, so the player moves
							// 50 units per second.
							player.transform.position += playerSpeed * dir * Time.deltaTime;
					} else {
							dir.Normalize ();
							player.transform.position += playerSpeed * dir * Time.deltaTime;
					}

			}
		}

		void ApplyForce(Vector3 point){
			StartCoroutine (ApplyForceCoroutine(point));
		}

		IEnumerator ApplyForceCoroutine(Vector3 point){
			// Starts a frame later, then for up to 15 frames adds 5 units per second of velocity
			// toward the point to every body, stopping once the ejector is within 0.2 of it.
			yield return null;
			for(int c=0;c<15;c++){
				Vector3 dir = point - transform.position;
				if(dir.magnitude < 0.2f) yield break;
				dir.Normalize();
				Debug.DrawRay(transform.position,dir,Color.red);
				for(int i =0;i<rigids.Count;i++){
					rigids[i].AddForce(5f*dir,ForceMode.VelocityChange);
				}
				yield return null;
			}

		}

		void DisableHook () {
				Destroy (hookPoint);
				SetGravity (true);
				hookFly = false;
				playerFly = false;
				trail.gameObject.SetActive (false);
				anim.SetBool ("Fly", false);
		}

		public void Shoot (Vector3 dir) {
				// Drops the old hook point and restores gravity before a new latch, so the later
				// SetGravity(false) saves the bodies' own settings rather than the cleared ones.
				if(playerFly){
					Destroy(hookPoint);
					SetGravity(true);
				}
				direction = dir;
				direction.Normalize ();
				float fw = hookSpeed * Time.fixedDeltaTime;
				RaycastHit hit;
				// Checks the first step's segment, starting one unit ahead, so a near target
				// latches at once with no flying phase.
				if (Physics.Raycast (transform.position + direction, direction, out hit, fw)) {
						hookPoint = new GameObject ("HookPoint");
						hookPoint.transform.SetParent (hit.collider.transform);
						hookPoint.transform.position = hit.point;
						SetGravity (false);
						hookFly = false;
						playerFly = true;
						anim.SetBool ("Fly", true);
				} else {
						hookPosition = transform.position + direction;
						travelledDistance = 0;
						hookFly = true;
						playerFly = false;
				}
				trail.gameObject.SetActive (true);
		}

		/// <summary>
		/// Hit and Miss only hide the rope and change no flags or gravity.
		/// </summary>
		public void Hit () {
				trail.gameObject.SetActive (false);
		}

		public void Miss () {
				trail.gameObject.SetActive (false);
		}
}
