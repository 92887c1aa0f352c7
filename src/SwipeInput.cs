/*
 * Turns finger drags into axis values. Each drag event writes the pointer's movement since the
 * previous event, scaled by sens, to named InputController axes. LateUpdate resets the axes to
 * zero every frame, so a value lasts only for the frame in which the finger moved. The axes are
 * created in OnEnable from axesToUse.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
    public enum AxisOption
    {
        Both,
        OnlyHorizontal,
        OnlyVertical
    }

    public AxisOption axesToUse = AxisOption.Both;
    public string horizontalAxisName = "Horizontal";
    public string verticalAxisName = "Vertical";
    public float sens = 1;
    public bool invertX;
    public bool invertY;


    private bool m_UseX;
    private bool m_UseY;
    private InputController.Axis m_HorizontalVirtualAxis;
    private InputController.Axis m_VerticalVirtualAxis;


    void OnEnable() {
        CreateVirtualAxes();
    }

    void Start() {}

    /// <summary>
    /// Resetting each frame means a finger held still reads as zero instead of repeating the last
    /// movement.
    /// </summary>
    void LateUpdate() {
        UpdateVirtualAxes(Vector2.zero);
    }

    /// <summary>
    /// The delta is in raw pixels and is not normalized. With invertX off and sens 0.1, a 12 pixel
    /// move to the right sets the horizontal axis to -1.2.
    /// </summary>
    void UpdateVirtualAxes(Vector2 delta) {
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

    void CreateVirtualAxes() {
        // set axes to use
        m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
        m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

        // create new axes based on axes to use
        if (m_UseX) {
            m_HorizontalVirtualAxis = new InputController.Axis(horizontalAxisName);
        }
        if (m_UseY) {
            m_VerticalVirtualAxis = new InputController.Axis(verticalAxisName);
        }
    }

    public void OnDrag(PointerEventData data) {
        UpdateVirtualAxes(data.delta);
    }

    public void OnPointerUp(PointerEventData data) {
        UpdateVirtualAxes(Vector2.zero);
    }

    public void OnPointerDown(PointerEventData data) {
    }

    void OnDisable() {
    }

    /// <summary>
    /// Ignores its argument and toggles the flag on every call.
    /// </summary>
    public void ToogleInvertX(bool b) {
        invertX = !invertX;
    }

    public void ToogleInvertY(bool b) {
        invertY = !invertY;
    }

}
