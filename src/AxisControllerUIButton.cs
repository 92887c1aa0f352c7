/*
 * Pointer down and up set each button's pressed flag. The component that owns the axis reads its
 * positive and negative buttons every frame, adds the pressed one's sens per second or decays the
 * value, then clamps and publishes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AxisControllerUIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public string axisName;
	public Vector2 range = new Vector2(-1,1);
	
	public float sens=1;
	public float grav=1;
	
	public float val=0;

	public bool pressed;
	
	public AxisControllerUIButton positive;
	public AxisControllerUIButton negative;

	void Start () {
			if (axisName == null || axisName == string.Empty) {
					Destroy (this);
					return;
			}
			InputController.Instance ().AddAxis (axisName);
	}

	
	public void OnPointerDown(PointerEventData eventData)
	{
			pressed = true;
	}

	
	public void OnPointerUp(PointerEventData eventData)
	{
			pressed = false;
	}

	// Update is called once per frame
	void Update () {
			// A button with negative sens skips this update and acts only as a pressed flag whose
			// sens lowers the owner's axis.
			if (sens < 0) {
					return;
			}
			if (positive.pressed) {
				val += positive.sens * Time.deltaTime;
			} else if (negative.pressed) {
				val += negative.sens * Time.deltaTime;
			} else {
				val *= 1 / (1 + grav * grav);
			}
					
			if (val < range.x) {
				val = range.x;
			}
			if (val > range.y) {
				val = range.y;
			}
			InputController.Instance ().SetAxis (axisName, val);
	}
}
