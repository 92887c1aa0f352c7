/*
 * Turns a slider's 0 to 1 value into a signed axis value with a dead zone, publishes it and tints
 * the background between zeroColor and red or blue.
 */
using UnityEngine;
using UnityEngine.UI;

public class AxisControllerScrollbar : MonoBehaviour {
		
		public string axis;
		
		public Image bg;
		public Color zeroColor;

		
		public float deadZone;

		void Start ()
		{
				if (bg == null) {
						bg = GetComponentInChildren<Image> ();
				}
				if (bg != null) {
						bg.color = zeroColor;
				}
		}

		public void HandleInput (float value)
		{
				float val = value * 2 - 1;

				if (val < deadZone && val > -deadZone) {
						val = 0;
				} else if (val > 0) {
						// Rescales past the dead zone: with deadZone 0.2, slider 0.8 gives 0.6,
						// then 0.5.
						val = (val - deadZone) / (1 - deadZone);
				} else if (val < 0) {
						val = (val + deadZone) / (1 - deadZone);
				}


				InputController.Instance ().SetAxis (axis, val);
				if (bg != null) {
						Color c = Color.red;
						if (val < 0) {
								c = Color.blue;
						}
						c.a = zeroColor.a;
						// The blend weight is the square root of the magnitude, so a value of 0.25
						// already gives half colour.
						Color newcol = Mathf.Pow (Mathf.Abs (val), 0.5f) * c + (1 - Mathf.Pow (Mathf.Abs (val), 0.5f)) * zeroColor;
						bg.color = newcol;

				}
		}
}
