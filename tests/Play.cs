using System;
using System.Linq;
using System.Text.RegularExpressions;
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

	/// <summary>Menu, Play, then runs until the intro has handed over to the player.</summary>
	public static void StartRound(string os = null)
	{
		Start(os);
		BeginRound();
	}

	/// <summary>Play on the menu, then runs until the intro has handed over to the player.</summary>
	public static void BeginRound()
	{
		TapPlay();
		Until(() => Player != null && Player.GetComponent<FPSController>().enabled, 15);
	}

	public static void TapPlay() { Tap(GameMain.Instance.MenuCamera, "/MenuButtons/Play"); }

	/// <summary>Runs until the round ends, then presses Restart or Exit on the end page.</summary>
	public static void EndPage(string button)
	{
		Until(() => GamePlayManager.Instance.EndOfGame, 70);
		Frames(2);
		Tap(Hud, "/HudManager/PauseManager/EndOfGame/" + button);
	}

	public static void Frames(int count) { for (int i = 0; i < count; i++) StandIn.Frame(); }

	/// <summary>Runs frames until the condition holds; false if it does not within the time.</summary>
	public static bool Until(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds / StandIn.FrameTime; i++)
		{
			if (condition()) return true;
			StandIn.Frame();
		}
		return condition();
	}

	/// <summary>Taps the button at this path where the given camera shows it.</summary>
	public static void Tap(Camera camera, string path)
	{
		Vector3 pixel = camera.WorldToScreenPoint(GameObject.Find(path).transform.position);
		StandIn.Tap(pixel.x, pixel.y);
		Frames(2);
	}

	/// <summary>Clicks the OnGUI control whose label starts so, where the last frame drew it.</summary>
	public static void Click(string label)
	{
		Match m = Regex.Match(StandIn.Listing(), @"gui: \[" + Regex.Escape(label) + @"[^\]]*\] at \((\d+), (\d+)\)");
		StandIn.Click(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
		Frames(1);
	}

	/// <summary>A quick right-side swipe by this many pixels, then the swing's time.</summary>
	public static void Swipe(float dx, float dy)
	{
		StandIn.Drag(700, 300, 700 + dx, 300 + dy, 0.2f);
		Frames(30);
	}

	public static bool Shows(string line) { return StandIn.Listing().Split('\n').Contains(line); }

	public static Camera Hud { get { return HudManager.Instance.HudCamera; } }
	public static Transform Player { get { return GamePlayManager.Instance == null ? null : GamePlayManager.Instance.PlayerTransform; } }

	public static GameObject[] Crawlers(string floor)
	{
		return Enumerable.Range(0, 24).Select(i => GameObject.Find("Crawler" + floor + "Floor" + i)).Where(c => c != null).ToArray();
	}

	/// <summary>Takes every crawler but the one kept out of the round, so none comes at the player unasked.</summary>
	public static void QuietCrawlers(GameObject keep = null)
	{
		foreach (GameObject crawler in Crawlers("Gnd").Concat(Crawlers("Upper"))) crawler.SetActive(crawler == keep);
	}

	/// <summary>Puts an object this far straight ahead of the player.</summary>
	public static void InFront(GameObject thing, float distance)
	{
		Vector3 ahead = Player.forward;
		ahead.y = 0;
		thing.transform.position = Player.position + ahead.normalized * distance;
	}

	/// <summary>Stands the player here, facing the point.</summary>
	public static void StandAt(Vector3 position, Vector3 facing)
	{
		Vector3 look = facing - position;
		look.y = 0;
		Player.position = position;
		Player.rotation = Quaternion.LookRotation(look);
	}
}
