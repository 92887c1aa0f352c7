// The game's three scenes, built in code from the project's components with their fields set as
// the scenes would set them. Art (sprites, materials, animator controllers) is blank placeholders.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	/// <summary>Registers scenes 0 (menu), 1 (level select) and 2 (game); the ad servers' files are read from adsFolder.</summary>
	public static void Register(string adsFolder) {
		string ads = new Uri(System.IO.Path.GetFullPath(adsFolder)).AbsoluteUri + "/";
		Engine.AddScene("Menu", () => Menu(ads));
		Engine.AddScene("SelectLevel", LevelSelect);
		Engine.AddScene("Game", Game);
	}

	public static T Add<T>(string name, GameObject parent = null) where T : Component {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform);
		return go.transform is T t ? t : go.AddComponent<T>();
	}

	static Sprite Blank() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }

	static void Menu(string ads) {
		AdsController controller = Add<AdsController>("AdsController");
		controller.adsSettingsURL = ads + "settings/";
		controller.videoAds = VideoAds(controller.gameObject, ads);
		Add<GoogleAnalyticsV4>("Analytics");
		Text console = Add<Text>("Console");
		console.gameObject.tag = "Console";
		Add<GMALogger>("Logger").console = console;
		Add<StartController>("StartController");
	}

	public static VideoAds VideoAds(GameObject parent, string ads) {
		VideoAds videoAds = Add<VideoAds>("VideoAds", parent);
		videoAds.videoURL = ads + "video/";
		videoAds.verticalImageURL = ads + "portrait/";
		videoAds.horizontalImageURL = ads + "landscape/";
		videoAds.adCanvas = Add<Canvas>("AdCanvas", videoAds.gameObject);
		videoAds.player = Add<MediaPlayerCtrl>("Video", videoAds.gameObject);
		videoAds.player.m_bAutoPlay = false;
		videoAds.videoPlane = (RectTransform)Add<Image>("VideoPlane", videoAds.adCanvas.gameObject).transform;
		videoAds.imgVertical = Add<Image>("ImageVertical", videoAds.adCanvas.gameObject);
		videoAds.imgHorizontal = Add<Image>("ImageHorizontal", videoAds.adCanvas.gameObject);
		videoAds.lbl = Add<Text>("Label", videoAds.adCanvas.gameObject);
		videoAds.toShow = Add<RectTransform>("Buttons", videoAds.adCanvas.gameObject).gameObject;
		videoAds.btnSndOn = Add<Button>("SoundOn", videoAds.toShow).gameObject;
		videoAds.btnSndOff = Add<Button>("SoundOff", videoAds.toShow).gameObject;
		return videoAds;
	}

	static void LevelSelect() {
		SelectLevel select = Add<SelectLevel>("SelectLevel");
		select.opLvl = Blank();
		select.lockLvl = Blank();
		select.bLvl = new Image[3];
		select.buttonLevel = new Button[3];
		for (int i = 0; i < 3; i++) {
			select.bLvl[i] = Add<Image>("Level" + i, select.gameObject);
			select.bLvl[i].sprite = select.lockLvl;
			select.buttonLevel[i] = select.bLvl[i].gameObject.AddComponent<Button>();
			select.buttonLevel[i].interactable = false;
		}
	}

	static void Game() {
		Add<GameController>("GameController");
		Add<Ader>("Ader");
		Player(new Vector3(0, 0, 30));
	}

	/// <summary>The player rig facing +z, its hook and cameras, and a wall ahead of it at wallAt.</summary>
	public static Switcher Player(Vector3 wallAt) {
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		Switcher switcher = player.AddComponent<Switcher>();
		switcher.anim = player.AddComponent<Animator>();
		switcher.landController = new RuntimeAnimatorController();
		switcher.flyController = new RuntimeAnimatorController();
		switcher.pc = player.AddComponent<PlayerControl>();
		switcher.tpuc = player.AddComponent<ThirdPersonUserControl>();
		switcher.tpc = player.AddComponent<ThirdPersonCharacter>();
		switcher.dv = player.AddComponent<DriveVehicle>();
		switcher.landMat = new PhysicMaterial();
		switcher.flyMat = new PhysicMaterial();

		ClimbingHookEjector hook = Add<ClimbingHookEjector>("Hook", player);
		hook.transform.localPosition = new Vector3(0, 1, 0);
		hook.player = player;
		hook.toDisable = switcher.tpc;
		hook.ropeMaterial = new Material();

		WallDetector detector = Add<WallDetector>("WallDetector", player);
		detector.playerController = switcher.pc;
		BoxCollider front = detector.gameObject.AddComponent<BoxCollider>();
		front.isTrigger = true;
		front.center = new Vector3(0, 1, 1);

		switcher.landCamera = Add<Camera>("LandCamera").gameObject;
		switcher.flyCamera = Add<Camera>("FlyCamera").gameObject;
		switcher.hook = Add<ClimbingHookController>("HookController");
		switcher.hook.cam = switcher.landCamera.GetComponent<Camera>();
		switcher.hook.hook = hook;

		BoxCollider wall = Add<BoxCollider>("Wall");
		wall.transform.position = wallAt;
		wall.size = new Vector3(20, 20, 1);
		return switcher;
	}
}
