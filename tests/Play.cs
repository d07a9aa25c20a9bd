using UnityEngine;

/// <summary>
/// Starts the game as the example does (its scene registration, scene 0, frames through the
/// stand-in's host class) and presses what a player would press.
/// </summary>
static class Play
{
	public static void Start(string os = null, string prefs = null)
	{
		StandIn.Reset();
		StandIn.Output = line => { };
		StandIn.Seed(7);
		if (os != null) StandIn.SetDevice(RuntimePlatform.Android, os);
		if (prefs != null) StandIn.SetPrefsFile(prefs);
		GameOptions.SelectedCharacter = 0;
		Scenes.Register();
		StandIn.LoadFirstScene();
		StandIn.Frame();
	}

	/// <summary>Menu, Play, then waits out the loading screen and the intro.</summary>
	public static void StartRound(string os = null)
	{
		Start(os);
		Tap(GameMain.Instance.MenuCamera, "/MenuButtons/Play");
		StandIn.Run(12f);
	}

	public static void Frames(int count) { for (int i = 0; i < count; i++) StandIn.Frame(); }

	/// <summary>Taps the button at this path where the given camera shows it.</summary>
	public static void Tap(Camera camera, string path)
	{
		Vector3 pixel = camera.WorldToScreenPoint(GameObject.Find(path).transform.position);
		StandIn.Tap(pixel.x, pixel.y);
		Frames(2);
	}

	/// <summary>A quick right-side swipe by this many pixels.</summary>
	public static void Swipe(float dx, float dy)
	{
		StandIn.Drag(700, 300, 700 + dx, 300 + dy, 0.2f);
		Frames(8);
	}

	public static Camera Hud { get { return HudManager.Instance.HudCamera; } }
	public static Transform Player { get { return GamePlayManager.Instance.PlayerTransform; } }
}
