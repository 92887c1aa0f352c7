/*
 * Tests the components that write the InputController reached through Instance(): held-key axes, a
 * scrollbar with a dead zone, pointer buttons, an on-screen joystick, swipes, virtual buttons and
 * a pass-through overlay. Pointer events are raised on a component's object through the engine.
 * Results are read back by axis or button name, and the engine is stepped wherever a value changes
 * over time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InputTests : GameTest {
	static float Axis(string name) { return InputController.Instance().GetAxis(name); }
	/// <summary>
	/// Sets both position and delta to (x, y), so one vector serves as the press point and as the
	/// drag movement.
	/// </summary>
	static void Send(Component c, EventTriggerType type, float x = 0, float y = 0) {
		Engine.Pointer(c.gameObject, type, new PointerEventData { position = new Vector2(x, y), delta = new Vector2(x, y) });
	}

	[Fact]
	public void AxisControllerMovesByHeldKeysDecaysAndClamps() {
		AxisController axis = Scenes.Add<AxisController>("Lift");
		axis.axisName = "Lift";
		axis.range = new Vector2(-1, 1);
		// With sensitivity and gravity 1 and a range of −1 to 1, holding W for two seconds
		// saturates the axis at 1.
		axis.sens = axis.grav = 1;
		axis.keys = new List<KeyCode> { KeyCode.Q, KeyCode.W, KeyCode.S };
		Engine.HeldKeys.Add(KeyCode.W);
		Engine.Wait(2);
		Assert.Equal(1, Axis("Lift"));
		Engine.HeldKeys.Clear();
		// After a single frame with only Q held, the axis has fallen from 1 to 0.5. Holding Q and
		// S for two seconds then clamps it at −1.
		Engine.HeldKeys.Add(KeyCode.Q);
		Engine.Frame();
		Assert.Equal(0.5f, Axis("Lift"));
		Engine.HeldKeys.Add(KeyCode.S);
		Engine.Wait(2);
		Assert.Equal(-1, Axis("Lift"));
		// A controller added with no axis name is gone after one frame.
		AxisController unnamed = Scenes.Add<AxisController>("Unnamed");
		Engine.Frame();
		Assert.True(unnamed == null);
	}

	[Fact]
	public void ScrollbarAppliesTheDeadZoneAndTintsTheBackground() {
		AxisControllerScrollbar bar = Scenes.Add<AxisControllerScrollbar>("Bar");
		bar.axis = "Roll";
		bar.deadZone = 0.2f;
		bar.zeroColor = new Color(0, 1, 0);
		bar.bg = bar.gameObject.AddComponent<Image>();
		Engine.Frame();
		Assert.Equal(bar.zeroColor, bar.bg.color);
		// The expected numbers fit centring the value as 2v − 1 and rescaling past the dead zone.
		// For 0.8: 0.6 → (0.6 − 0.2) / 0.8 = 0.5, and red is √0.5 ≈ 0.707.
		bar.HandleInput(0.8f);
		Assert.Equal(0.5f, Axis("Roll"), 4);
		Assert.Equal(0.707f, bar.bg.color.r, 3);
		// For 0.55, the centred 0.1 lies inside the dead zone, so the axis is 0 and the background
		// goes back to zeroColor.
		bar.HandleInput(0.55f);
		Assert.Equal(0, Axis("Roll"));
		Assert.Equal(bar.zeroColor, bar.bg.color);
		// For 0.1: −0.8 → (−0.8 + 0.2) / 0.8 = −0.75. Negative values tint blue, with √0.75 ≈
		// 0.866.
		bar.HandleInput(0.1f);
		Assert.Equal(-0.75f, Axis("Roll"), 4);
		Assert.Equal(0.866f, bar.bg.color.b, 3);
	}

	[Fact]
	public void UIButtonAxisMovesWhilePressedAndDecaysOnRelease() {
		AxisControllerUIButton plus = Scenes.Add<AxisControllerUIButton>("Plus"), minus = Scenes.Add<AxisControllerUIButton>("Minus");
		plus.axisName = minus.axisName = "Throttle";
		// Both buttons write Throttle. The minus button's sensitivity of −1 drives the axis down.
		minus.sens = -1;
		plus.positive = plus;
		plus.negative = minus;
		Engine.Frame();
		Send(plus, EventTriggerType.PointerDown);
		// Holding plus half a second reaches 0.5, one unit per second. A frame after release the
		// value has halved to 0.25, and minus held for two seconds clamps it at −1.
		Engine.Wait(0.5f);
		Assert.Equal(0.5f, Axis("Throttle"), 3);
		Send(plus, EventTriggerType.PointerUp);
		Engine.Frame();
		Assert.Equal(0.25f, Axis("Throttle"), 3);
		Send(minus, EventTriggerType.PointerDown);
		Engine.Wait(2);
		Assert.Equal(-1, Axis("Throttle"));
	}

	[Fact]
	public void JoystickFollowsTheTouchAndSetsClampedAxes() {
		Canvas canvas = Scenes.Add<Canvas>("Canvas");
		// Pointer pixels are divided by the scale factor of 2, so a press at (400, 400) puts the
		// border at (200, 200).
		canvas.scaleFactor = 2;
		Joystick2 stick = Scenes.Add<Joystick2>("Stick", canvas.gameObject);
		stick.border = Scenes.Add<RectTransform>("Border", stick.gameObject);
		stick.joystick = Scenes.Add<RectTransform>("Knob", stick.gameObject);
		Engine.Frame();
		Assert.False(stick.border.gameObject.activeSelf);
		Send(stick, EventTriggerType.PointerDown, 400, 400);
		Assert.True(stick.joystick.gameObject.activeSelf);
		Assert.Equal(new Vector2(200, 200), stick.border.anchoredPosition);
		// A drag to (500, 300) sets the knob at (250, 150), 50 canvas units from centre per axis,
		// which gives Horizontal 0.5 and Vertical −0.5.
		Send(stick, EventTriggerType.Drag, 500, 300);
		Assert.Equal(new Vector2(250, 150), stick.joystick.anchoredPosition);
		Assert.Equal(0.5f, Axis("Horizontal"));
		Assert.Equal(-0.5f, Axis("Vertical"));
		// A drag to (800, 400) would put the knob 200 units right. It is held at 100, at (300,
		// 200), and Horizontal clamps to 1.
		Send(stick, EventTriggerType.Drag, 800, 400);
		Assert.Equal(new Vector2(300, 200), stick.joystick.anchoredPosition);
		Assert.Equal(1, Axis("Horizontal"));
		stick.ToogleInvertX(true);
		Send(stick, EventTriggerType.Drag, 500, 300);
		Assert.Equal(-0.5f, Axis("Horizontal"));
		Send(stick, EventTriggerType.PointerUp);
		Assert.False(stick.border.gameObject.activeSelf);
		Assert.Equal(0, Axis("Horizontal"));
		Assert.Equal(0, Axis("Vertical"));
		// With the stick released, the engine's own Vertical value shows through after a frame.
		Engine.Axes["Vertical"] = 0.3f;
		Engine.Frame();
		Assert.Equal(0.3f, Axis("Vertical"));

		Screen.width = 1920;
		Screen.height = 1080;
		stick = Scenes.Add<Joystick2>("Auto");
		// On a 1920×1080 screen, autoSize makes the border 288 square.
		stick.autoSize = true;
		stick.border = Scenes.Add<RectTransform>("Border", stick.gameObject);
		stick.joystick = Scenes.Add<RectTransform>("Knob", stick.gameObject);
		Engine.Frame();
		Assert.Equal(new Vector2(288, 288), stick.border.sizeDelta);
	}

	[Fact]
	public void SwipeSetsTheAxesForOneFrame() {
		SwipeInput swipe = Scenes.Add<SwipeInput>("Swipe");
		swipe.sens = 0.1f;
		// With sens 0.1, a drag delta of (12, 5) gives Horizontal −1.2 and Vertical 0.5 for one
		// frame only.
		Send(swipe, EventTriggerType.Drag, 12, 5);
		Assert.Equal(-1.2f, Axis("Horizontal"), 4);
		Assert.Equal(0.5f, Axis("Vertical"), 4);
		Engine.Frame();
		Assert.Equal(0, Axis("Horizontal"));
		// After both toggles are called with false, the signs of both axes are the opposite of
		// before.
		swipe.ToogleInvertX(false);
		swipe.ToogleInvertY(false);
		Send(swipe, EventTriggerType.Drag, 12, 5);
		Assert.Equal(1.2f, Axis("Horizontal"), 4);
		Assert.Equal(-0.5f, Axis("Vertical"), 4);
		Send(swipe, EventTriggerType.PointerUp);
		Assert.Equal(0, Axis("Vertical"));
	}

	[Fact]
	public void UIButtonSetsItsVirtualButtonNamedAfterTheKey() {
		// The virtual button is named after the key code, so Space is down only between press and
		// release.
		UIButton button = Scenes.Add<UIButton>("Jump");
		button.key = KeyCode.Space;
		Engine.Frame();
		Send(button, EventTriggerType.PointerDown);
		Assert.True(InputController.Instance().GetButton("Space"));
		Send(button, EventTriggerType.PointerUp);
		Assert.False(InputController.Instance().GetButton("Space"));
	}

	[Fact]
	public void PassThroughForwardsPointerEventsToItsChild() {
		UIButton button = Scenes.Add<UIButton>("Fire");
		button.btnName = "Fire";
		// The overlay forwards pointer events to its child button. The childless overlay's release
		// leaves Fire down, and only the real overlay's release clears it.
		PassThrough pass = Scenes.Add<PassThrough>("Overlay"), alone = Scenes.Add<PassThrough>("Alone");
		pass.child = button.gameObject;
		Engine.Frame();
		Send(pass, EventTriggerType.PointerDown);
		Assert.True(InputController.Instance().GetButton("Fire"));
		Send(alone, EventTriggerType.PointerUp);
		Assert.True(InputController.Instance().GetButton("Fire"));
		Send(pass, EventTriggerType.PointerUp);
		Assert.False(InputController.Instance().GetButton("Fire"));
	}
}
