/*
 * Registers a named virtual button with InputController, then adds EventTrigger entries so pointer
 * down marks it pressed and pointer up marks it released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour {
    public KeyCode key;
    public bool inEditor;
    public string btnName;

    private void Start() {
        // An empty name falls back to the key's enum name; for example, KeyCode.Space gives
        // "Space".
        if (btnName == string.Empty) {
            btnName = key.ToString();
        }

        InputController.Instance().AddButton(btnName);


        // The EventTrigger is added at runtime, so the button only responds after Start has run.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.AddListener( (data) => { Down(); });
        trigger.triggers.Add(pointerDown);

        EventTrigger.Entry pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.AddListener( (data) => { Up(); });
        trigger.triggers.Add(pointerUp);
    }

    public void Down() {
        InputController.Instance().SetButton(btnName, true);
    }

    public void Up() {
        InputController.Instance().SetButton(btnName, false);
    }

}
