/*
 * Runs a floating on-screen stick that writes to named InputController axes. On pointer down the
 * border and knob appear at the touch point. Dragging keeps the knob inside a circle of radius
 * MovementRange and writes the offset, divided by that range and scaled by sens, to the axes.
 * Pointer up hides both and zeroes the axes. Axes are created in OnEnable and sizes are set in
 * Start. Update also copies Unity's own Horizontal and Vertical input axes while they are nonzero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick2 : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    public enum AxisOption {
        Both,
        OnlyHorizontal,
        OnlyVertical
    }

    public AxisOption axesToUse = AxisOption.Both;
    public float sens = 1;
    public bool invertX;
    public bool invertY;

    /// <summary>
    /// Replaced in Start by size times the canvas scale factor, so it is measured in screen pixels
    /// like PointerEventData.position.
    /// </summary>
    private float MovementRange = 100;
    private Vector2 startPos;
    private bool m_UseX;
    private bool m_UseY;
    private InputController.Axis m_HorizontalVirtualAxis;
    private InputController.Axis m_VerticalVirtualAxis;
    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";

    public RectTransform border;
    public RectTransform joystick;
    public float size = 100;
    public bool autoSize;
    /// <summary>
    /// Canvas scale factor; screen positions are divided by it to get anchored canvas units.
    /// </summary>
    private float scale = 1;

    void OnEnable() {
        CreateVirtualAxes();
    }
    void CreateVirtualAxes() {
        m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
        m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

        if (m_UseX) {
            m_HorizontalVirtualAxis = new InputController.Axis(horizontalAxisName);
        }
        if (m_UseY) {
            m_VerticalVirtualAxis = new InputController.Axis(verticalAxisName);
        }
    }

    private float horizontal;
    private float vertical;

    /// <summary>
    /// Ignores its argument and flips the flag, so every call toggles.
    /// </summary>
    public void ToogleInvertX(bool b) {
        invertX = !invertX;
    }

    public void ToogleInvertY(bool b) {
        invertY = !invertY;
    }

    private void Start() {
        // With autoSize, a 1920x1080 screen gives sqrt(2073600) = 1440, so size is 144.
        if (autoSize) {size = Mathf.Sqrt(Screen.width * Screen.height) / 10;}
        MovementRange = size;
        // Anchoring to the bottom-left corner makes anchoredPosition an offset from that corner,
        // so a screen position divided by scale lands under the finger.
        border.anchorMin = Vector2.zero;
        border.anchorMax = Vector2.zero;
        border.sizeDelta = new Vector2(2 * size, 2 * size);
        border.anchoredPosition = Vector2.zero;

        joystick.anchorMin = Vector2.zero;
        joystick.anchorMax = Vector2.zero;
        joystick.sizeDelta = new Vector2(size, size);
        joystick.anchoredPosition = Vector2.zero;

        border.gameObject.SetActive(false);
        joystick.gameObject.SetActive(false);

        // Get the scale of parent
        Canvas parent = GetComponentInParent<Canvas>();
        if (parent != null) {
            scale = parent.scaleFactor;
        }
        // For example, size 100 and scaleFactor 2 give a range of 200 screen pixels.
        MovementRange = MovementRange * scale;
    }

    void Update() {
        // Writes only while the key axis is nonzero, so it does not overwrite a drag value with
        // zero between key presses.
        if (Input.GetAxis("Horizontal") != 0 && m_UseX) {
            if (invertX) {
                m_HorizontalVirtualAxis.Set(-sens * Input.GetAxis("Horizontal"));
            } else {
                m_HorizontalVirtualAxis.Set(sens * Input.GetAxis("Horizontal"));
            }
        }
        if (Input.GetAxis("Vertical") != 0 && m_UseY) {
            if (invertY) {
                m_VerticalVirtualAxis.Set(-sens * Input.GetAxis("Vertical"));
            } else {
                m_VerticalVirtualAxis.Set(sens * Input.GetAxis("Vertical"));
            }
        }
    }

    public void OnPointerDown(PointerEventData data) {
        startPos = data.position;
        border.gameObject.SetActive(true);
        joystick.gameObject.SetActive(true);
        border.anchoredPosition = data.position / scale;
        joystick.anchoredPosition = data.position / scale;
    }



    public void OnDrag(PointerEventData data) {
        Vector2 delta = Vector2.zero;

        if (m_UseX) {
            
            delta.x = data.position.x - startPos.x;
            // The axes are clamped to a square, while the knob is clamped to a circle below. A
            // drag of (150,150) with range 100 gives axis values (1,1), while the knob sits near
            // (70.7,70.7).
            delta.x = Mathf.Clamp(delta.x, -MovementRange, MovementRange);
        }
        if (m_UseY) {
            
            delta.y = data.position.y - startPos.y;
            delta.y = Mathf.Clamp(delta.y, -MovementRange, MovementRange);
        }
        
        Vector2 clampedPosition = data.position - startPos;
        float magnitude = clampedPosition.magnitude;
        if (magnitude > MovementRange) {
            clampedPosition = MovementRange * clampedPosition.normalized;
        }

        joystick.anchoredPosition = (startPos + clampedPosition) / scale;

        // The x sign is flipped here and flipped back by -sens below. With invertX off, range 100
        // and sens 1, a 50 pixel drag to the right becomes -0.5 here and is set as 0.5.
        delta.x = -delta.x;
        delta /= MovementRange;

        if (m_UseX) {
            if (invertX){
                m_HorizontalVirtualAxis.Set(sens * delta.x);
            } else {
                m_HorizontalVirtualAxis.Set(-sens * delta.x);
            }
        }
        if (m_UseY) {
            if (invertY) {
                m_VerticalVirtualAxis.Set(-sens * delta.y);
            } else {
                m_VerticalVirtualAxis.Set(sens * delta.y);
            }
        }
    }

    /// <summary>
    /// Zeroing on release stops the axes from keeping the last drag value.
    /// </summary>
    public void OnPointerUp(PointerEventData data) {
        border.gameObject.SetActive(false);
        joystick.gameObject.SetActive(false);
        if (m_UseX) {
            m_HorizontalVirtualAxis.Set(0);
        }
        if (m_UseY) {
            m_VerticalVirtualAxis.Set(0);
        }
    }

}
