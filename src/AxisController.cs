/*
 * Registers one named virtual axis at start. Each frame it raises, lowers or decays the value from
 * held keys, clamps it to range and publishes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AxisController : MonoBehaviour
{
	public string axisName;
	
	public Vector2 range;
	public float sens;
	public float grav;
	
	public float val;

	public List<KeyCode> keys;
	
	// Use this for initialization
	void Start ()
	{
			if (axisName == null || axisName == string.Empty) {
					Destroy (this);
					return;
			}
			InputController.Instance ().AddAxis (axisName);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Keys pair from the end of the list, with the even index raising the value, so an odd
		// count leaves the first key unused.
		for (int i = keys.Count; i >= 2; i-=2) {
			int plusKey = i - 2;
			int minusKey = i - 1;
			if (Input.GetKey (keys [plusKey])) {
					val += sens * Time.deltaTime;
			} else if (Input.GetKey (keys [minusKey])) {
				val -= sens * Time.deltaTime;
			} else {
				// With grav 1 the value halves every frame.
				val *= 1 / (1 + grav * grav);
			}
				
			if (val < range.x) {
				val = range.x;
			}
			if (val > range.y) {
				val = range.y;
			}
		}
		InputController.Instance ().SetAxis (axisName, val);
	}
}
