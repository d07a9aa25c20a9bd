/*
 * Builds each game scene out of plain objects. Register hands StandIn each scene name together
 * with the builder method for it. The builders share a few helpers: Make parents and places an
 * object, Box adds a collider and renderer, Text and Button make HUD labels and tagged buttons,
 * Clips adds named clips of a given length, and OnScreen turns viewport spots into positions. Each
 * builder then fills the inspector fields of the game's scripts with the objects it made.
 * BuildGamePlay looks up BuildLevel's waypoint roots by path, so it needs one of the two levels to
 * be built already.
 */
using UnityEngine;

/// <summary>
/// The game's scenes, built in code since Unity's scene files are not here: the objects, names,
/// tags, layers and inspector fields that the game's scripts look up. Art is blank placeholders:
/// boxes, empty models, clips and sounds that only have a length. No game logic lives here.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Public so that other code can name the menu scene; Register registers it first.
	/// </summary>
	public const string Menu = "Menu";
	/// <summary>
	/// Default depth in front of a camera for OnScreen. The high-score rows and their back button
	/// use 4.5 so they sit nearer the camera than the menu buttons at 5.
	/// </summary>
	const float UI_DISTANCE = 5f;

	public static void Register()
	{
		StandIn.RegisterScene(Menu, BuildMenu);
		// Both level names get the same builder, so "Level5G" and "Level4G" share one layout.
		StandIn.RegisterScene("Level5G", BuildLevel);
		StandIn.RegisterScene("Level4G", BuildLevel);
		StandIn.RegisterScene("GamePlay", BuildGamePlay);
	}

	// ------------------------------------------------------------------ placeholders

	static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so the position is relative to the parent; with
		// a null parent the object is a root and the position is in world space.
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.layer = layer;
		return go;
	}

	static GameObject Box(string name, Transform parent, Vector3 localPosition, Vector3 size, int layer)
	{
		GameObject go = Make(name, parent, localPosition, layer);
		// This collider is what rays hit; BespokeControls raycasts against the button layer and
		// then compares the hit object's tag.
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	/// <summary>
	/// Defaults to the HUD layer, which the HUD camera's culling mask includes.
	/// </summary>
	static TextMesh Text(string name, Transform parent, Vector3 localPosition, string text, int layer = Globals.LAYER_HUD)
	{
		GameObject go = Make(name, parent, localPosition, layer);
		go.AddComponent<MeshRenderer>();
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static GameObject Button(string tag, Transform parent, Vector3 localPosition)
	{
		// The name is the tag with "Button" taken out, so the tag "ButtonIGlu" gives an object
		// named "IGlu". The tag itself is what BespokeControls checks after a hit.
		GameObject go = Box(tag.Replace("Button", ""), parent, localPosition, new Vector3(0.4f, 0.3f, 0.1f), Globals.LAYER_BUTTON);
		go.tag = tag;
		return go;
	}

	static Animation Clips(GameObject go, params object[] namesAndLengths)
	{
		Animation animation = go.AddComponent<Animation>();
		// Arguments alternate between a name and a length. Each length must be a boxed float: an
		// int such as 4 throws InvalidCastException when it is unboxed as float, and an odd
		// argument count runs past the end at i + 1. For example, ("Tutorial", 4f) adds one clip
		// called "Tutorial" that lasts 4 seconds.
		for (int i = 0; i < namesAndLengths.Length; i += 2)
			animation.AddClip(new AnimationClip((string)namesAndLengths[i], (float)namesAndLengths[i + 1]), (string)namesAndLengths[i]);
		return animation;
	}

	static AudioClip Sound(string name, float length) { return new AudioClip(name, length); }

	// A point on a camera's screen (viewport 0..1) in front of it, relative to the camera.
	static Vector3 OnScreen(Camera camera, float x, float y, float distance = UI_DISTANCE)
	{
		// ViewportToWorldPoint gives the world point at the given depth along the camera's view,
		// and InverseTransformPoint turns it into the camera's local space. For example, (0.5,
		// 0.5) gives (0, 0, distance), dead ahead. The result is only right for an object whose
		// parent sits where the camera does: a root object when the camera is at the origin, or a
		// child placed at zero under the camera's own object.
		return camera.transform.InverseTransformPoint(camera.ViewportToWorldPoint(new Vector3(x, y, distance)));
	}

	// ------------------------------------------------------------------ scene 0: the menu

	static void BuildMenu()
	{
		GameObject fadeScreen = Make("FadeScreen", null, Vector3.zero, Globals.LAYER_HUD);
		// The fade screen starts fully transparent.
		fadeScreen.AddComponent<PackedSprite>().SetColor(Color.clear);
		fadeScreen.AddComponent<MeshRenderer>();
		fadeScreen.AddComponent<FadeInOutScreen>();
		StandIn.MakePrefab(fadeScreen);

		// Placed 100 units below the menu so that its camera and tutorial text stay apart from the
		// menu objects at the origin.
		GameObject loadingScreen = Make("LoadingScreen", null, new Vector3(0, -100, 0));
		loadingScreen.AddComponent<Camera>();
		Clips(loadingScreen, "Tutorial", 4f);
		loadingScreen.AddComponent<LoadingScreenManager>();
		Text("TutorialText", loadingScreen.transform, new Vector3(0, 0, UI_DISTANCE), "Left thumb: walk. Right thumb: look. Swipe: attack.");
		StandIn.MakePrefab(loadingScreen);

		GameObject game = Make("Game", null, Vector3.zero);
		GameMain gameMain = game.AddComponent<GameMain>();
		// GameMain gets the fade screen and the loading screen through these fields and does not
		// look them up by name.
		gameMain.fadeScreenPrefab = fadeScreen;
		gameMain.loadingScreenPrefab = loadingScreen;
		game.AddComponent<GameDataManager>();
		game.AddComponent<GameOptions>();
		game.AddComponent<GameCenterManager>();
		game.AddComponent<ScoreManager>();
		game.AddComponent<DisplayManager>();

		GameObject menuMusic = Make("MenuMusic", null, Vector3.zero);
		AudioSource music = menuMusic.AddComponent<AudioSource>();
		music.clip = Sound("MenuTheme", 120f);
		music.loop = true;
		// AudioFadeInOut finds the AudioSource on its own object in Awake.
		menuMusic.AddComponent<AudioFadeInOut>();

		GameObject menuCamera = Make("MenuCamera", null, Vector3.zero);
		// All menu UI is placed from this camera at the origin, so root objects' local positions
		// from OnScreen are also their world positions.
		Camera camera = menuCamera.AddComponent<Camera>();
		menuCamera.AddComponent<MenuCameraManager>();
		// Sits at x 100, level with ShowCharacter at (100, -1, 5), so the models are 5 units in
		// front of it.
		GameObject menuCamera3D = Make("MenuCamera3D", null, new Vector3(100, 0, 0));
		menuCamera3D.AddComponent<Camera>();

		// one model for each pair of first- and third-person prefabs in the game scene
		GameObject showCharacter = Make("ShowCharacter", null, new Vector3(100, -1, UI_DISTANCE));
		GameObject[] models = { Make("Character1", showCharacter.transform, Vector3.zero), Make("Character2", showCharacter.transform, Vector3.zero) };
		foreach (GameObject model in models) model.AddComponent<MeshRenderer>();
		showCharacter.AddComponent<ShowCharacter>().characters = models;

		GameObject buttons = Make("MenuButtons", null, Vector3.zero);
		Button(Globals.strButtonLeft, buttons.transform, OnScreen(camera, 0.3f, 0.45f));
		Button(Globals.strButtonRight, buttons.transform, OnScreen(camera, 0.7f, 0.45f));
		Button(Globals.strButtonPlay, buttons.transform, OnScreen(camera, 0.5f, 0.17f));
		Button(Globals.strButtonScores, buttons.transform, OnScreen(camera, 0.15f, 0.85f));
		// The right-hand column runs down from y 0.9 in steps of 0.12, and the left-hand column
		// below runs down from 0.6.
		Button(Globals.strButtonDVD, buttons.transform, OnScreen(camera, 0.92f, 0.9f));
		Button("ButtonIGlu", buttons.transform, OnScreen(camera, 0.92f, 0.78f));
		Button(Globals.strButtonFacebook, buttons.transform, OnScreen(camera, 0.92f, 0.66f));
		Button(Globals.strButtonTwitter, buttons.transform, OnScreen(camera, 0.92f, 0.54f));
		Button(Globals.strButtonCalraTec, buttons.transform, OnScreen(camera, 0.08f, 0.6f));
		Button(Globals.strButtonDorraVex, buttons.transform, OnScreen(camera, 0.08f, 0.48f));
		Button(Globals.strButtonPelmeTix, buttons.transform, OnScreen(camera, 0.08f, 0.36f));
		Button(Globals.strButtonTrailer, buttons.transform, OnScreen(camera, 0.08f, 0.24f));

		GameObject qualityGroup = Make("QualityGroup", null, Vector3.zero);
		Button(Globals.strButtonQuality, qualityGroup.transform, OnScreen(camera, 0.85f, 0.12f));
		// The quality label starts out showing LanguageSpecific.strHighQ.
		TextMesh qualitySetting = Text("QualitySetting", qualityGroup.transform, OnScreen(camera, 0.85f, 0.22f), LanguageSpecific.strHighQ);

		MenuManager menuManager = Make("MenuManager", null, Vector3.zero).AddComponent<MenuManager>();
		menuManager.qualityButtonGroup = qualityGroup;
		menuManager.qualitySetting = qualitySetting;
		Make("OnGUIMenu", null, Vector3.zero).AddComponent<OnGUIMenu>();

		// the table waits off screen; its clips slide it in and out
		Vector3 offScreen = new Vector3(20, 0, 0);
		GameObject table = Make("HiScoresTable", null, offScreen);
		Animation tableAnimation = Clips(table, "HiScoresTableIn", 0.5f, "HiScoresTableOut", 0.5f);
		// The in clip moves the table to local zero, where the rows' OnScreen positions line up
		// with the menu camera at the origin. The out clip puts it back off screen.
		tableAnimation["HiScoresTableIn"].clip.localPositionWhenPlayed = Vector3.zero;
		tableAnimation["HiScoresTableOut"].clip.localPositionWhenPlayed = offScreen;
		TextMesh[] rows = new TextMesh[10];
		for (int i = 0; i < rows.Length; i++)
			rows[i] = Text("Score" + i, table.transform, OnScreen(camera, 0.5f, 0.85f - i * 0.065f, 4.5f), "");
		Button(Globals.strButtonBack, table.transform, OnScreen(camera, 0.5f, 0.07f, 4.5f));
		table.AddComponent<HiScoresTable>().hiScores = rows;
	}

	// ------------------------------------------------------------------ the pub: "Level5G" and "Level4G"

	static void BuildLevel()
	{
		// The ground box is 1 thick and centred at y -0.5, so its top is at y 0. The upper floor
		// spans y 2.5 to 3.0 and z 0 to 12.
		Box("GroundFloor", null, new Vector3(0, -0.5f, 0), new Vector3(24, 1, 24), Globals.LAYER_GROUND);
		Box("UpperFloor", null, new Vector3(0, 2.75f, 6), new Vector3(24, 0.5f, 12), Globals.LAYER_GROUND);
		for (int step = 1; step <= 12; step++)
			Box("Stairs" + step, null, new Vector3(9.5f, step * 0.125f, -6 + (step - 0.5f) * 0.5f), new Vector3(3, step * 0.25f, 0.5f), Globals.LAYER_GROUND);
		// The walls are centred at ±12.25 and are 0.5 thick, so they span 12 to 12.5, just outside
		// the 24-wide floor's edges at ±12. They rise from y 0 to 7.
		Box("WallNorth", null, new Vector3(0, 3.5f, 12.25f), new Vector3(25, 7, 0.5f), Globals.LAYER_WALL);
		Box("WallSouth", null, new Vector3(0, 3.5f, -12.25f), new Vector3(25, 7, 0.5f), Globals.LAYER_WALL);
		Box("WallEast", null, new Vector3(12.25f, 3.5f, 0), new Vector3(0.5f, 7, 25), Globals.LAYER_WALL);
		Box("WallWest", null, new Vector3(-12.25f, 3.5f, 0), new Vector3(0.5f, 7, 25), Globals.LAYER_WALL);
		// The window spans z -11.95 to -11.65, just inside the south wall's inner face at -12.
		Box("Window", null, new Vector3(0, 1.5f, -11.8f), new Vector3(3, 1.5f, 0.3f), Globals.LAYER_GLASS);
		Box("Bar", null, new Vector3(-6, 0.5f, -6), new Vector3(4, 1, 1), Globals.LAYER_WOOD);
		Box("Jukebox", null, new Vector3(-11.4f, 0.9f, -2), new Vector3(1, 1.8f, 0.8f), Globals.LAYER_JUKEBOX);

		GameObject respawn = Make("RespawnPoints", null, Vector3.zero);
		RespawnPoints points = respawn.AddComponent<RespawnPoints>();
		// All player points are on the ground floor. The second grabber point and the upper
		// crawler points sit at y 3 or more, above the upper floor's top at 3.0, and within its z
		// range of 0 to 12.
		points.playerRespawnPoints = Points(respawn.transform, "Player", new Vector3(0, 0, -4), new Vector3(-3, 0, -8), new Vector3(3, 0, -9));
		points.grabberRespawnPoints = Points(respawn.transform, "Grabber", new Vector3(0, 0, -10.5f), new Vector3(0, 3.2f, 10.5f));
		points.gndFloorCrawlerRespawnPoints = Points(respawn.transform, "CrawlerGnd", new Vector3(-9, 0, -9), new Vector3(9, 0, -10),
			new Vector3(-9, 0, 9), new Vector3(5, 0, 9), new Vector3(0, 0, 6), new Vector3(-5, 0, 0));
		points.upperFloorCrawlerRespawnPoints = Points(respawn.transform, "CrawlerUpper", new Vector3(-9, 3, 2), new Vector3(9, 3, 3),
			new Vector3(-9, 3, 10), new Vector3(9, 3, 10), new Vector3(0, 3, 6), new Vector3(-4, 3, 9));

		GameObject gndWaypoints = Make("CrawlerWaypointsGnd", null, Vector3.zero);
		// The waypoint children are created before CrawlerWaypoints is added to their root.
		Points(gndWaypoints.transform, "Waypoint", new Vector3(-8, 0, -8), new Vector3(8, 0, -8), new Vector3(-8, 0, 8), new Vector3(6, 0, 8), new Vector3(0, 0, 0));
		gndWaypoints.AddComponent<CrawlerWaypoints>();
		GameObject upperWaypoints = Make("CrawlerWaypointsUpper", null, Vector3.zero);
		Points(upperWaypoints.transform, "Waypoint", new Vector3(-8, 3, 2), new Vector3(8, 3, 2), new Vector3(-8, 3, 10), new Vector3(8, 3, 10), new Vector3(0, 3, 6));
		upperWaypoints.AddComponent<CrawlerWaypoints>();

		// GamePlayLoad is the only script this builder adds to the level.
		Make("GamePlayLoad", null, Vector3.zero).AddComponent<GamePlayLoad>();
	}

	static Transform[] Points(Transform parent, string name, params Vector3[] positions)
	{
		Transform[] points = new Transform[positions.Length];
		// Children are named by suffixing their index, so "Player" gives Player0, Player1 and
		// Player2. No positions gives an empty array.
		for (int i = 0; i < positions.Length; i++) points[i] = Make(name + i, parent, positions[i]).transform;
		return points;
	}

	// ------------------------------------------------------------------ "GamePlay", added to the level

	static void BuildGamePlay()
	{
		GamePlayManager gamePlay = Make("GamePlayManager", null, Vector3.zero).AddComponent<GamePlayManager>();
		gamePlay.playerPrefab = PlayerPrefab();
		gamePlay.goFirstPersonCharacters = new[] { ArmsPrefab("Arms1"), ArmsPrefab("Arms2") };
		gamePlay.goThirdPersonCharacters = new[] { BodyPrefab("Body1"), BodyPrefab("Body2") };

		CrawlerManager crawlers = Make("CrawlerManager", null, Vector3.zero).AddComponent<CrawlerManager>();
		crawlers.crawlerPrefab4G = CrawlerPrefab("Crawler4G");
		crawlers.crawlerPrefab5G = CrawlerPrefab("Crawler5G");
		// The leading "/" matches only root objects. Find returns null when the level's waypoint
		// roots are absent, and GetComponent on that null then throws NullReferenceException. The
		// names here must match those used in BuildLevel.
		crawlers.gndFloorWaypoints = GameObject.Find("/CrawlerWaypointsGnd").GetComponent<CrawlerWaypoints>();
		crawlers.upperFloorWaypoints = GameObject.Find("/CrawlerWaypointsUpper").GetComponent<CrawlerWaypoints>();

		GrabberManager grabbers = Make("GrabberManager", null, Vector3.zero).AddComponent<GrabberManager>();
		grabbers.grabberPrefab4G = GrabberPrefab("Grabber4G");
		grabbers.grabberPrefab5G = GrabberPrefab("Grabber5G");

		// the HUD and the pause pages sit far above the pub, in front of the HUD camera
		GameObject hud = Make("HudManager", null, new Vector3(0, 500, 0));
		// HudManager, the HUD text and the pause pages hang under this object at y 500.
		Camera hudCamera = hud.AddComponent<Camera>();
		// Renders only the HUD and button layers, which are the defaults for Text and the layer
		// Button always uses.
		hudCamera.cullingMask = (1 << Globals.LAYER_HUD) | (1 << Globals.LAYER_BUTTON);
		GameObject stats = Make("GameStats", hud.transform, Vector3.zero);
		TextMesh score = Text("Score", stats.transform, OnScreen(hudCamera, 0.15f, 0.92f), "Score 000000");
		TextMesh time = Text("Time", stats.transform, OnScreen(hudCamera, 0.5f, 0.92f), "1:00.0");
		GameObject touchControls = Make("TouchControls", hud.transform, Vector3.zero);
		touchControls.AddComponent<BespokeControls>();
		HudManager hudManager = hud.AddComponent<HudManager>();
		hudManager.tmScore = score;
		hudManager.tmTime = time;
		hudManager.gameStartCounterHUDGroup = Make("CountDown", hud.transform, Vector3.zero);
		hudManager.goTouchControls = touchControls;
		hudManager.scriptHitFlash = Flash("HitFlash", hud.transform);
		hudManager.scriptStruggleFlash = Flash("StruggleFlash", hud.transform);
		Renderer headUpstairs = Text("HeadUpstairs", hud.transform, OnScreen(hudCamera, 0.8f, 0.75f), "Head Upstairs").GetComponent<Renderer>();
		// Both labels share one spot, and both go to MiniMapManager below.
		Renderer headDownstairs = Text("HeadDownstairs", hud.transform, OnScreen(hudCamera, 0.8f, 0.75f), "Head Downstairs").GetComponent<Renderer>();

		GameObject pause = Make("PauseManager", hud.transform, Vector3.zero);
		GameObject pauseButtonGroup = Make("PauseButtonGroup", pause.transform, Vector3.zero);
		GameObject pauseButton = Button(Globals.strButtonPause, pauseButtonGroup.transform, OnScreen(hudCamera, 0.93f, 0.9f));
		// At depth 6, the fade screen is behind the pause buttons and labels at the default 5, so
		// it covers the view without covering them.
		GameObject fadeScreen = Make("PauseFadeScreen", pause.transform, OnScreen(hudCamera, 0.5f, 0.5f, 6f), Globals.LAYER_HUD);
		fadeScreen.AddComponent<MeshRenderer>();
		fadeScreen.AddComponent<PackedSprite>();
		GameObject options = Make("PauseOptions", pause.transform, Vector3.zero);
		Button(Globals.strButtonBack, options.transform, OnScreen(hudCamera, 0.5f, 0.7f));
		Button(Globals.strButtonMusic, options.transform, OnScreen(hudCamera, 0.5f, 0.55f));
		TextMesh musicOnOff = Text("MusicOnOff", options.transform, OnScreen(hudCamera, 0.65f, 0.55f), "on");
		Button(Globals.strButtonInvertCamera, options.transform, OnScreen(hudCamera, 0.5f, 0.4f));
		TextMesh invertOnOff = Text("InvertCameraOnOff", options.transform, OnScreen(hudCamera, 0.65f, 0.4f), "off");
		Button(Globals.strButtonRestart, options.transform, OnScreen(hudCamera, 0.5f, 0.25f));
		Button(Globals.strButtonExit, options.transform, OnScreen(hudCamera, 0.5f, 0.1f));
		GameObject endOfGame = Make("EndOfGame", pause.transform, Vector3.zero);
		TextMesh endMessage = Text("EndMessage", endOfGame.transform, OnScreen(hudCamera, 0.5f, 0.7f), "");
		TextMesh endScore = Text("EndScore", endOfGame.transform, OnScreen(hudCamera, 0.5f, 0.55f), "");
		Button(Globals.strButtonRestart, endOfGame.transform, OnScreen(hudCamera, 0.35f, 0.3f));
		Button(Globals.strButtonExit, endOfGame.transform, OnScreen(hudCamera, 0.65f, 0.3f));
		PauseManager pauseManager = pause.AddComponent<PauseManager>();
		pauseManager.pauseButtonHUDGroup = pauseButtonGroup;
		// PauseManager gets the pause button's collider and renderer directly.
		pauseManager.buttonPause = pauseButton.GetComponent<BoxCollider>();
		pauseManager.gfxPauseButton = pauseButton.GetComponent<MeshRenderer>();
		pauseManager.rendererFadeScreen = fadeScreen.GetComponent<MeshRenderer>();
		pauseManager.pauseOptionHUDGroup = options;
		pauseManager.textMusicOnOff = musicOnOff;
		pauseManager.textInvertCamera = invertOnOff;
		pauseManager.gameStatsGroup = stats;
		pauseManager.endOfGameGroup = endOfGame;
		pauseManager.endMessage = endMessage;
		pauseManager.endScore = endScore;

		GameObject gameMusic = Make("GameMusic", null, Vector3.zero);
		gameMusic.AddComponent<AudioSource>();
		gameMusic.AddComponent<AudioFadeInOut>();
		GameObject audio = Make("AudioController", null, Vector3.zero);
		AudioSource jukebox = audio.AddComponent<AudioSource>();
		jukebox.clip = Sound("JukeboxSong", 30f);
		// The jukebox does not start by itself; AudioController gets it as jukeboxAudioSource.
		jukebox.playOnAwake = false;
		AudioController audioController = audio.AddComponent<AudioController>();
		// AudioController reaches the game music through GameMusic's AudioSource, which has no
		// clip assigned here.
		audioController.gameMusicAudioSource = gameMusic.GetComponent<AudioSource>();
		audioController.jukeboxAudioSource = jukebox;
		audioController.sfxHitEnemy = Sound("HitEnemy", 0.3f);
		audioController.sfxHitGlass = Sound("HitGlass", 0.3f);
		audioController.sfxHitWall = Sound("HitWall", 0.3f);
		audioController.sfxHitWood = Sound("HitWood", 0.3f);
		audioController.sfxSwipe = Sound("Swipe", 0.2f);
		audioController.musicGame = Sound("GameTheme", 90f);
		audioController.musicClimax = Sound("ClimaxTheme", 20f);

		// The intro camera stands on the ground floor and has a 3-second "Intro" clip followed by
		// a 1-second "Start" clip.
		GameObject intro = Make("IntroCamera", null, new Vector3(0, 2, -8));
		intro.AddComponent<Camera>();
		Clips(intro, "Intro", 3f, "Start", 1f);
		intro.AddComponent<GameIntroAnimation>();

		Make("WeaponManager", null, Vector3.zero).AddComponent<WeaponManager>();

		GameObject miniMap = Make("MiniMapCamera", null, new Vector3(0, 3, 0));
		// A pitch of 90 degrees turns the camera's forward axis straight down, and a culling mask
		// of 0 renders no layer.
		miniMap.transform.rotation = Quaternion.Euler(90, 0, 0);
		miniMap.AddComponent<Camera>().cullingMask = 0;
		MiniMapManager miniMapManager = miniMap.AddComponent<MiniMapManager>();
		miniMapManager.headUpstairs = headUpstairs;
		miniMapManager.headDownstairs = headDownstairs;
	}

	static StruggleFlash Flash(string name, Transform parent)
	{
		GameObject go = Make(name, parent, Vector3.zero, Globals.LAYER_HUD);
		Clips(go, "Flash", 0.3f);
		StruggleFlash flash = go.AddComponent<StruggleFlash>();
		// Each flash script starts disabled. HudManager holds both the hit flash and the struggle
		// flash as StruggleFlash.
		flash.enabled = false;
		return flash;
	}

	static GameObject PlayerPrefab()
	{
		GameObject player = Make("Player", null, Vector3.zero, Globals.LAYER_PLAYER);
		player.tag = "Player";
		CharacterController controller = player.AddComponent<CharacterController>();
		controller.height = 1.8f;
		controller.radius = 0.4f;
		// With height 1.8 and its centre at 0.9, the capsule runs from the root at y 0 up to 1.8.
		controller.center = new Vector3(0, 0.9f, 0);
		// the player's own sounds sit on the root, which stays active while the cameras are off
		player.AddComponent<AudioSource>();
		player.AddComponent<AudioSourceFirstPerson>();
		player.AddComponent<AudioSourceWeapon>();
		player.AddComponent<FirstPersonAnimationControl>().enabled = false;
		player.AddComponent<ThirdPersonAnimationControl>().enabled = false;
		// The three control scripts start disabled.
		player.AddComponent<FPSController>().enabled = false;
		// FPSController finds this child by the exact name "Main Camera" and tilts it, so renaming
		// the object breaks the look controls.
		GameObject mainCamera = Make("Main Camera", player.transform, new Vector3(0, 0.9f, 0));
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>().farClipPlane = 30f;
		Make("ArmsPosition", mainCamera.transform, Vector3.zero);
		// The third-person camera sits 1.5 up and 3 behind the player, under the player root.
		GameObject thirdPersonCamera = Make("3rdPersonCam", player.transform, new Vector3(0, 1.5f, -3));
		thirdPersonCamera.AddComponent<Camera>().farClipPlane = 30f;
		thirdPersonCamera.AddComponent<ThirdPersonCamManager>();
		StandIn.MakePrefab(player);
		return player;
	}

	static GameObject ArmsPrefab(string name)
	{
		GameObject arms = Make(name, null, Vector3.zero, Globals.LAYER_WEAPON);
		// The eight attack clip names step by 45 degrees from 0 to 315, just as the eight
		// directions returned by BespokeControls.SwipeDirection do.
		Clips(arms, "idle", 1f, "walk", 1f, "attack_0", 0.5f, "attack_45", 0.5f, "attack_90", 0.5f, "attack_135", 0.5f,
			"attack_180", 0.5f, "attack_225", 0.5f, "attack_270", 0.5f, "attack_315", 0.5f);
		StandIn.MakePrefab(arms);
		return arms;
	}

	static GameObject BodyPrefab(string name)
	{
		GameObject body = Make(name, null, Vector3.zero, Globals.LAYER_THIRD_PERSON);
		Clips(body, "intro", 3f, "struggle", 1f);
		body.AddComponent<MeshRenderer>();
		StandIn.MakePrefab(body);
		return body;
	}

	static GameObject CrawlerPrefab(string name)
	{
		GameObject crawler = Make(name, null, Vector3.zero, Globals.LAYER_CRAWLER);
		Clips(crawler, "idle1", 2f, "drop", 0.5f, "walk", 1f, "stand", 0.5f, "anticipation", 1f, "attack", 0.5f, "bounce", 0.6f);
		crawler.AddComponent<AudioSource>();
		crawler.AddComponent<BoxCollider>();
		// Crawlers move at 1.5 m/s, half the player's full-stick WALK_SPEED of 3.
		crawler.AddComponent<NavMeshAgent>().speed = 1.5f;
		crawler.AddComponent<MeshRenderer>();
		Transform bone = crawler.transform;
		foreach (string boneName in new[] { "j_Spine0", "j_Spine1", "j_Spine2", "j_Head" })
		{
			// Each bone is made a child of the one before it at local y 0.15, so the spine forms a
			// chain and j_Head ends 0.6 above the crawler's root. Each bone gets its own small box
			// collider and Rigidbody.
			bone = Make(boneName, bone, new Vector3(0, 0.15f, 0), Globals.LAYER_CRAWLER).transform;
			bone.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			bone.gameObject.AddComponent<Rigidbody>();
		}
		Crawler script = crawler.AddComponent<Crawler>();
		script.sfxCrawlerAnticipate = Sound("CrawlerAnticipate", 0.5f);
		script.sfxCrawlerChatter = new[] { Sound("CrawlerChatter1", 0.5f), Sound("CrawlerChatter2", 0.5f), Sound("CrawlerChatter3", 0.5f) };
		script.sfxCrawlerJump = Sound("CrawlerJump", 0.3f);
		crawler.AddComponent<OnVisibleActive>();
		StandIn.MakePrefab(crawler);
		return crawler;
	}

	static GameObject GrabberPrefab(string name)
	{
		GameObject grabber = Make(name, null, Vector3.zero, Globals.LAYER_GRABBER);
		Clips(grabber, "enter", 3f, "recoil", 2f, "stage1", 1f, "stage2", 1f, "stage3", 1f, "stage4", 1f, "stage5", 1f,
			"stage6", 1f, "stage7", 1f, "stage8", 1f, "stage9", 1f);
		grabber.AddComponent<AudioSource>();
		grabber.AddComponent<LODGroup>();
		BoxCollider box = grabber.AddComponent<BoxCollider>();
		// The box is 3 high and centred at y 1.5, so it stands on the floor and reaches up to 3.
		box.size = new Vector3(2, 3, 2);
		box.center = new Vector3(0, 1.5f, 0);
		grabber.AddComponent<MeshRenderer>();
		GameObject icon = Make("MiniMapIcon", grabber.transform, Vector3.zero, Globals.LAYER_HUD);
		Grabber script = grabber.AddComponent<Grabber>();
		script.sfxGrabberGrowl = Sound("GrabberGrowl", 2f);
		// The minimap icon is a HUD-layer child of the grabber, and Grabber gets its PackedSprite
		// as miniMapGrabber.
		script.miniMapGrabber = icon.AddComponent<PackedSprite>();
		StandIn.MakePrefab(grabber);
		return grabber;
	}
}
