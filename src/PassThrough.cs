/*
 * Forwards pointer down, up, click and drag events received by this object to the matching handler
 * components on child. This lets an overlaying element still drive that child's input. Handlers
 * are looked up once in Start. If child is missing or lacks a handler, that event is dropped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PassThrough : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler {
    public GameObject child;
    private IPointerDownHandler pointerDownHandler;
    private IPointerUpHandler pointerUpHandler;
    private IPointerClickHandler pointerClickHandler;
    private IDragHandler dragHandler;

    private void Start() {
        if (child == null) return;

        // Each lookup keeps the first component on child that implements the interface. Components
        // added to child later are not picked up.
        pointerDownHandler = child.GetComponent<IPointerDownHandler>();
        pointerUpHandler = child.GetComponent<IPointerUpHandler>();
        pointerClickHandler = child.GetComponent<IPointerClickHandler>();
        dragHandler = child.GetComponent<IDragHandler>();
    }

    public void OnPointerDown(PointerEventData data) {
        if (pointerDownHandler != null) {
            pointerDownHandler.OnPointerDown(data);
        }
    }

    public void OnPointerUp(PointerEventData data) {
        if (pointerUpHandler != null) {
            pointerUpHandler.OnPointerUp(data);
        }
    }

    public void OnPointerClick(PointerEventData data) {
        if (pointerClickHandler != null) {
            pointerClickHandler.OnPointerClick(data);
        }
    }

    public void OnDrag(PointerEventData data) {
        if (dragHandler != null) {
            dragHandler.OnDrag(data);
        }
    }
}
