/*
 * Drives the player rig, the hint zone, the sphere mirror and the resizer through scenes built in
 * code. Each test steps the engine frame by frame or by seconds, then asserts on transforms,
 * animator flags, enabled states and drawn labels. Each test runs on the fresh launch made by the
 * base class, so rig, scene and log state start anew.
 */
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest {
	/// <summary>
	/// Builds a scene holding the player rig with a wall at the given z. It then runs one more
	/// frame after the load, so the rig's start-up has run before the caller reads its fields. The
	/// rig is captured inside the scene callback because the scene is built during the load.
	/// </summary>
	Switcher Rig(float wallAt) {
		Switcher rig = null;
		Build(() => rig = Scenes.Player(new Vector3(0, 0, wallAt)));
		Engine.Frame();
		return rig;
	}

	[Fact]
	public void HookLatchesPullsThePlayerAndReleasesIt() {
		Switcher rig = Rig(30);
		Rigidbody body = rig.GetComponent<Rigidbody>();
		// Turning the land camera 15 degrees about y must not tilt the player: after a frame its
		// right vector still has no y part.
		rig.landCamera.transform.rotation = Quaternion.Euler(0, 15, 0);
		rig.hook.Shoot();
		LineRenderer rope = Find<LineRenderer>();
		// A wall 30 units away is latched before any frame runs: gravity and tpc are already off
		// and Fly is set.
		Assert.False(body.useGravity);
		Assert.False(rig.tpc.enabled);
		Assert.True(rig.anim.GetBool("Fly"));
		Engine.Frame();
		Assert.Equal(0, rig.transform.right.y, 3);
		// One frame of pull leaves the player about one unit from the origin.
		Assert.Equal(1, rig.transform.position.magnitude, 2);
		Assert.Equal(200, rope.positionCount);
		// The rope has 200 points. A zero cross product between the 0→100 and 0→199 segments puts
		// all three points on one line, so a latched rope is straight.
		Assert.Equal(0, Vector3.Cross(rope.GetPosition(100) - rope.GetPosition(0), rope.GetPosition(199) - rope.GetPosition(0)).magnitude, 2);
		// After a second the pull ends: gravity, tpc and Fly are back as before, the rope is
		// hidden, and the player keeps more than 5 units per second along z.
		Engine.Wait(1);
		Assert.True(body.useGravity);
		Assert.True(rig.tpc.enabled);
		Assert.False(rig.anim.GetBool("Fly"));
		Assert.False(rope.gameObject.activeSelf);
		Assert.True(body.velocity.z > 5);
	}

	[Fact]
	public void HookFliesToAFarWallOrGivesUp() {
		// A wall at 100 units is not reached on the shot's first frame, so the hook is still
		// flying.
		Switcher rig = Rig(100);
		rig.hook.Shoot();
		LineRenderer rope = Find<LineRenderer>();
		Engine.Frame();
		Assert.False(rig.anim.GetBool("Fly"));
		// While the hook flies, the rope is bent: the 0→50 and 0→199 segments give a cross product
		// above 0.1, unlike the straight latched rope.
		Assert.True(Vector3.Cross(rope.GetPosition(50) - rope.GetPosition(0), rope.GetPosition(199) - rope.GetPosition(0)).magnitude > 0.1f);
		Engine.Frame();
		Engine.Frame();
		// Two more frames reach the wall, and the hook point is then parented to the wall object.
		Assert.True(rig.anim.GetBool("Fly"));
		Assert.Equal("Wall", GameObject.Find("HookPoint").transform.parent.name);
		Engine.Wait(3);
		// With the wall moved to 500 units, the next shot misses. Within 0.2 seconds the rope is
		// hidden, Fly is off and gravity is on.
		GameObject.Find("Wall").transform.position = new Vector3(0, 0, 500);
		rig.hook.Shoot();
		Engine.Wait(0.2f);
		Assert.False(rope.gameObject.activeSelf);
		Assert.False(rig.anim.GetBool("Fly"));
		Assert.True(rig.GetComponent<Rigidbody>().useGravity);
	}

	[Fact]
	public void SwitcherTogglesLandAndFlyModes() {
		Switcher rig = Rig(30);
		// The fly camera takes over the land camera's position, shown by (1, 2, 3) reappearing on
		// it after the switch.
		rig.landCamera.transform.position = new Vector3(1, 2, 3);
		// The first Fly call swaps to the fly animator controller with root motion, turns the
		// land-mode components off, switches cameras, freezes rotation and sets the fly material.
		rig.Fly();
		Assert.Same(rig.flyController, rig.anim.runtimeAnimatorController);
		Assert.True(rig.anim.applyRootMotion);
		Assert.False(rig.tpuc.enabled || rig.tpc.enabled || rig.dv.enabled);
		Assert.True(rig.pc.enabled && rig.flyCamera.activeSelf && !rig.landCamera.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), rig.flyCamera.transform.position);
		Assert.Equal(RigidbodyConstraints.FreezeRotation, rig.GetComponent<Rigidbody>().constraints);
		Assert.Same(rig.flyMat, rig.GetComponent<CapsuleCollider>().sharedMaterial);
		// A second Fly call reverses the swap back to land mode.
		rig.Fly();
		Assert.Same(rig.landController, rig.anim.runtimeAnimatorController);
		Assert.True(rig.tpuc.enabled && rig.tpc.enabled && rig.dv.enabled && rig.landCamera.activeSelf);
		Assert.False(rig.pc.enabled);
		Assert.Same(rig.landMat, rig.GetComponent<CapsuleCollider>().sharedMaterial);
		// Hook enters fly mode with Fly set, and Land brings back the land camera.
		rig.Hook();
		Assert.True(rig.pc.enabled);
		Assert.True(rig.anim.GetBool("Fly"));
		rig.Land();
		Assert.True(rig.landCamera.activeSelf);
	}

	[Fact]
	public void PlayerFliesForwardTurnsByTheAxesAndLandsAtAWall() {
		Switcher rig = Rig(30);
		// With both axes zeroed the flight is straight: one second moves the player 10 units along
		// z.
		InputController.Instance().SetAxis("Vertical", 0);
		InputController.Instance().SetAxis("Horizontal", 0);
		rig.Fly();
		Engine.Wait(1);
		Assert.Equal(10, rig.transform.position.z, 1);
		// A full Horizontal axis held for 0.1 seconds turns the path enough to move x past 0.05.
		InputController.Instance().SetAxis("Horizontal", 1);
		Engine.Wait(0.1f);
		Assert.True(rig.transform.position.x > 0.05f);
		InputController.Instance().SetAxis("Horizontal", 0);
		// Four more seconds carry the player past the wall at z 30. Its trigger is logged once and
		// the rig lands.
		Engine.Wait(4);
		Assert.Equal(1, Count("Trigger Wall"));
		Assert.False(rig.pc.enabled);
		Assert.True(rig.landCamera.activeSelf);
	}

	[Fact]
	public void HintZoneShowsItsMessageToThePlayerOnce() {
		GameObject player = null, other = null;
		HintManagement zone = null;
		// The zone is a trigger box under a tutorial object. Only the tagged player body should
		// set it off.
		Build(() => {
			player = new GameObject("Player", typeof(Rigidbody), typeof(BoxCollider));
			player.tag = "Player";
			player.transform.position = new Vector3(0, 0, -10);
			other = new GameObject("Other", typeof(Rigidbody), typeof(BoxCollider));
			other.transform.position = new Vector3(0, 0, -20);
			zone = Scenes.Add<HintManagement>("Zone", Scenes.Add<ControlsTutorial>("Tutorial").gameObject);
			zone.message = "Swipe to look";
			zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		});
		// Half a second of the untagged body inside the zone leaves the hint drawn with alpha 0.
		other.transform.position = Vector3.zero;
		Engine.Wait(0.5f);
		other.transform.position = new Vector3(0, 0, -20);
		Engine.Frame();
		Assert.True(zone != null);
		Assert.Equal(0, GUI.drawn[0].Value.a);
		// The player entering fades the message in, to alpha about 0.5 after a second.
		player.transform.position = Vector3.zero;
		Engine.Wait(1);
		Assert.Equal("Swipe to look", GUI.drawn[0].Key);
		Assert.Equal(0.5f, GUI.drawn[0].Value.a, 1);
		// Leaving destroys the zone, so Unity's null check turns true and it cannot show again.
		// The label keeps fading, to about 0.3 after 0.4 seconds.
		player.transform.position = new Vector3(0, 0, -10);
		Engine.Wait(0.4f);
		Assert.True(zone == null);
		Assert.Equal(0.3f, GUI.drawn[0].Value.a, 1);
	}

	[Fact]
	public void SphereMirrorFlipsTheUVsHorizontally() {
		MeshFilter filter = Scenes.Add<MeshFilter>("Sphere");
		filter.mesh = new Mesh { uv = new[] { new Vector2(0.25f, 0.5f), new Vector2(1, 0) } };
		filter.gameObject.AddComponent<SphereMirror>();
		Engine.Frame();
		// Each u becomes 1 − u and v is kept: 0.25 becomes 0.75 and 1 becomes 0.
		Assert.Equal(new[] { new Vector2(0.75f, 0.5f), new Vector2(0, 0) }, filter.mesh.uv);
	}

	/// <summary>
	/// Each row gives the screen size, the expected panel size and the expected y of the panel's
	/// turned right vector. −1 means a quarter turn on portrait screens, 0 means none on landscape.
	/// </summary>
	[Theory]
	[InlineData(1080, 1920, 1920, 1080, -1)]
	[InlineData(1080, 2400, 1920, 864.5f, -1)]
	[InlineData(1920, 1080, 1080, 608, 0)]
	public void ResizerFitsTheReferenceSizeToTheScreen(int width, int height, float x, float y, float turn) {
		Screen.width = width;
		Screen.height = height;
		GameObject panel = new GameObject("Panel", typeof(RectTransform));
		// The panel is inactive while the Resizer and its rt are set up, so the fitting runs on
		// reactivation with rt already present.
		panel.SetActive(false);
		panel.AddComponent<Resizer>().rt = (RectTransform)panel.transform;
		panel.SetActive(true);
		Assert.Equal(new Vector2(x, y), ((RectTransform)panel.transform).sizeDelta);
		Assert.Equal(turn, (panel.transform.rotation * Vector3.right).y, 3);
	}
}
