/*
 * The game's virtual input: named axes and buttons that the on-screen controls write and the
 * player's scripts read. An axis or button that was never added reads as 0 or not pressed, and
 * setting one adds it.
 */
using System.Collections.Generic;

public class InputController {
	private static InputController instance;

	private Dictionary<string, float> axes = new Dictionary<string, float>();
	private Dictionary<string, bool> buttons = new Dictionary<string, bool>();

	public static InputController Instance() {
		if (instance == null) {
			instance = new InputController();
		}
		return instance;
	}

	public void AddAxis(string name) {
		if (!axes.ContainsKey(name)) {
			axes[name] = 0;
		}
	}

	public void SetAxis(string name, float value) {
		axes[name] = value;
	}

	public float GetAxis(string name) {
		float value;
		axes.TryGetValue(name, out value);
		return value;
	}

	public void AddButton(string name) {
		if (!buttons.ContainsKey(name)) {
			buttons[name] = false;
		}
	}

	public void SetButton(string name, bool pressed) {
		buttons[name] = pressed;
	}

	public bool GetButton(string name) {
		bool pressed;
		buttons.TryGetValue(name, out pressed);
		return pressed;
	}

	/// <summary>
	/// A handle on one named axis, added when the handle is made.
	/// </summary>
	public class Axis {
		private string name;

		public Axis(string name) {
			this.name = name;
			Instance().AddAxis(name);
		}

		public void Set(float value) {
			Instance().SetAxis(name, value);
		}
	}
}
