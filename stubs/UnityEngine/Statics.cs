// Stand-in for Unity 4's static services: Physics, Input, Time, Screen, Application, SystemInfo,
// PlayerPrefs and GUI. Their state is set by the host through StandIn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static IEnumerable<Collider> All() { return Engine.Live<Collider>().Where(c => c.enabled); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t = c.Intersect(origin, dir);
				if (t >= 0 && t <= distance && t < best)
				{
					best = t;
					hitInfo = new RaycastHit { collider = c, point = origin + dir * t };
				}
			}
			return hitInfo.collider != null;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		internal static DeviceOrientation orientation = DeviceOrientation.LandscapeLeft;
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static DeviceOrientation deviceOrientation { get { return orientation; } }
	}

	public static class Time
	{
		internal static float now, delta, real;
		internal static float scale = 1f;
		public static float time { get { return now; } }
		public static float deltaTime { get { return delta; } }
		public static float realtimeSinceStartup { get { return real; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
	}

	public static class Screen
	{
		internal static int w = 960, h = 640;
		internal static float screenDpi = 326f;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return screenDpi; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		internal static RuntimePlatform devicePlatform = RuntimePlatform.IPhonePlayer;
		public static RuntimePlatform platform { get { return devicePlatform; } }
		/// <summary>
		/// Fixed values here: no genuine check is ever available and the build always counts as
		/// genuine, whereas Unity reports on the installed build.
		/// </summary>
		public static bool genuineCheckAvailable { get { return false; } }
		public static bool genuine { get { return true; } }
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		public static void LoadLevel(int index) { Engine.pendingLoad = index; }
		public static void LoadLevelAdditive(string name) { StandIn.additiveLoads.Add(name); }
		/// <summary>
		/// Only hands the address to the host as a printed line; Unity opens it in the device's
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { StandIn.Print("OpenURL: " + url); }
		/// <summary>
		/// Only raises a flag for the host; Unity closes the player.
		/// </summary>
		public static void Quit() { StandIn.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		internal static string os = "iPhone OS 6.0";
		public static string operatingSystem { get { return os; } }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values = new Dictionary<string, string>();
		internal static string file;

		internal static void Load(string path)
		{
			file = path;
			values = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}
		static void Set(string key, string value)
		{
			values[key] = value;
			// Every set rewrites the whole file at once, whereas Unity keeps changes in memory
			// until PlayerPrefs.Save or quit.
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key, string defaultValue) { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public static class GUI
	{
		internal static List<Vector2> clicks = new List<Vector2>();
		internal static List<string> drawn = new List<string>();

		static bool Clicked(Rect r, string label)
		{
			drawn.Add(string.Format("[{0}] at ({1:0}, {2:0})", label, r.center.x, Screen.height - r.center.y));
			return clicks.Any(c => r.Contains(c));
		}
		public static bool Button(Rect position, string text) { return Clicked(position, text); }
		public static bool Toggle(Rect position, bool value, string text) { return Clicked(position, text + (value ? " (on)" : " (off)")) ? !value : value; }
	}
}
