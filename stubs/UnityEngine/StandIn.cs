// The host's side of the engine stand-in: what Unity's player does around the game's scripts.
// The example program and the tests register scenes, run frames, feed touches and clicks, set the
// device and read what the game shows through this class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class StandIn
	{
		class Finger
		{
			public int id;
			public Queue<KeyValuePair<TouchPhase, Vector2>> steps = new Queue<KeyValuePair<TouchPhase, Vector2>>();
		}

		public const float FrameTime = 1f / 30f;
		internal static List<string> sounds = new List<string>();
		internal static List<string> additiveLoads = new List<string>();
		static List<Finger> fingers = new List<Finger>();
		static List<Vector2> clicks = new List<Vector2>();
		static HashSet<string> touching = new HashSet<string>();
		static int nextFinger;

		/// <summary>Where printed lines (OpenURL, the leaderboard) go; the console by default.</summary>
		public static Action<string> Output = Console.WriteLine;
		public static List<string> Printed = new List<string>();
		public static bool QuitRequested;
		/// <summary>Whether the sign-in and leaderboard service answers; off, sign-in and reports fail.</summary>
		public static bool SocialServiceUp = true;
		public static IList<string> Sounds { get { return sounds; } }
		public static IList<string> LoadedScenes { get { return Engine.loadedScenes; } }
		/// <summary>True after a frame that ended by loading a level: the next frame is the load's, without input.</summary>
		public static bool LevelJustLoaded { get; private set; }

		internal static void Print(string line) { Printed.Add(line); Output(line); }

		/// <summary>Forgets every object, scene, setting and input, as a fresh start of the player.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Time.now = Time.delta = Time.real = 0; Time.scale = 1;
			Input.current = new Touch[0]; Input.orientation = DeviceOrientation.LandscapeLeft;
			Screen.w = 960; Screen.h = 640; Screen.orientation = ScreenOrientation.LandscapeLeft;
			Application.devicePlatform = RuntimePlatform.IPhonePlayer; SystemInfo.os = "iPhone OS 6.0";
			PlayerPrefs.Load(null);
			Random.rng = new System.Random();
			Social.Reset(); SocialServiceUp = true;
			AudioListener.volume = 1;
			GUI.clicks.Clear(); GUI.drawn.Clear();
			sounds.Clear(); additiveLoads.Clear(); Printed.Clear(); fingers.Clear(); clicks.Clear(); touching.Clear();
			QuitRequested = false;
		}

		public static void RegisterScene(string name, Action build) { Engine.scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		/// <summary>Marks an object the scene code built as a prefab: no messages, not findable, only cloned.</summary>
		public static void MakePrefab(GameObject go) { Engine.MakePrefab(go); }
		public static void SetScreen(int width, int height) { Screen.w = width; Screen.h = height; }
		public static void SetDevice(RuntimePlatform platform, string operatingSystem) { Application.devicePlatform = platform; SystemInfo.os = operatingSystem; }
		public static void SetDeviceOrientation(DeviceOrientation orientation) { Input.orientation = orientation; }
		public static void SetPrefsFile(string path) { PlayerPrefs.Load(path); }
		public static void Seed(int seed) { Random.rng = new System.Random(seed); }
		public static void LoadFirstScene() { Engine.LoadScene(0, false); }

		/// <summary>Runs whole frames for this many seconds of device time.</summary>
		public static void Run(float seconds) { for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !QuitRequested; i--) Frame(); }

		public static void Tap(float x, float y)
		{
			Finger f = AddFinger(x, y);
			f.steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Ended, new Vector2(x, y)));
		}

		/// <summary>Finger down at (x1, y1), moved to (x2, y2) over a few frames, held, lifted after the given seconds.</summary>
		public static void Drag(float x1, float y1, float x2, float y2, float seconds)
		{
			Finger f = AddFinger(x1, y1);
			int frames = Math.Max(2, (int)Math.Round(seconds / FrameTime));
			int moves = Math.Min(5, frames - 1);
			for (int i = 1; i < frames; i++)
			{
				float t = Math.Min(1f, (float)i / moves);
				Vector2 p = new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
				f.steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(i <= moves ? TouchPhase.Moved : TouchPhase.Stationary, p));
			}
			f.steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Ended, new Vector2(x2, y2)));
		}

		static Finger AddFinger(float x, float y)
		{
			Finger f = new Finger { id = nextFinger++ };
			f.steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Began, new Vector2(x, y)));
			fingers.Add(f);
			return f;
		}

		/// <summary>A mouse click for the OnGUI controls on the next frame, in screen pixels (origin bottom-left).</summary>
		public static void Click(float x, float y) { clicks.Add(new Vector2(x, Screen.height - y)); }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame(float dt = FrameTime)
		{
			// Unlike Unity's player, this loop sends no FixedUpdate or LateUpdate. It steps
			// physics once per frame with the frame's scaled delta rather than on a fixed
			// timestep.
			Engine.frame++;
			Time.real += dt; Time.delta = dt * Time.scale; Time.now += Time.delta;
			bool loadFrame = LevelJustLoaded;
			LevelJustLoaded = false;
			if (loadFrame) Input.current = new Touch[0];
			else FeedTouches();

			if (Time.delta > 0)
			{
				PhysicsStep(Time.delta);
				Engine.Resume(c => c.waitFor is WaitForFixedUpdate);
			}
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
				{
					b.started = true;
					Engine.Send(b, "Start");
				}
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Engine.Send(b, "Update");
			Engine.Resume(c => c.waitFor == null || (c.waitFor is WaitForSeconds && Time.now >= c.resumeTime));

			foreach (NavMeshAgent a in Engine.Live<NavMeshAgent>()) if (a.enabled) a.Advance(Time.delta);
			foreach (Animation a in Engine.Live<Animation>()) if (a.enabled) a.Advance(Time.delta);
			foreach (AudioSource a in Engine.Live<AudioSource>()) a.Advance(dt);
			UpdateVisibility();

			GUI.clicks.Clear();
			if (!loadFrame) { GUI.clicks.AddRange(clicks); clicks.Clear(); }
			GUI.drawn.Clear();
			// OnGUI runs once per frame here, while Unity calls it several times per frame, for
			// layout, repaint and each input event.
			foreach (MonoBehaviour b in Behaviours())
				if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Engine.Send(b, "OnGUI");
			GUI.clicks.Clear();

			Engine.Resume(c => c.waitFor is WaitForEndOfFrame);
			Engine.FlushDestroy();
			if (Engine.pendingLoad != null)
			{
				object level = Engine.pendingLoad;
				Engine.pendingLoad = null;
				Engine.LoadScene(level, false);
				LevelJustLoaded = true;
			}
			while (additiveLoads.Count > 0)
			{
				string name = additiveLoads[0];
				additiveLoads.RemoveAt(0);
				Engine.LoadScene(name, true);
				LevelJustLoaded = true;
			}
		}

		static List<MonoBehaviour> Behaviours() { return Engine.components.OfType<MonoBehaviour>().ToList(); }

		static void FeedTouches()
		{
			List<Touch> list = new List<Touch>();
			foreach (Finger f in fingers.ToArray())
			{
				KeyValuePair<TouchPhase, Vector2> step = f.steps.Dequeue();
				list.Add(new Touch { fingerId = f.id, phase = step.Key, position = step.Value });
				if (f.steps.Count == 0) fingers.Remove(f);
			}
			Input.current = list.ToArray();
		}

		static void PhysicsStep(float dt)
		{
			// Bodies only come to rest on top of a collider's bounds as they fall onto it; there
			// is no pushing out sideways or from below, unlike Unity's physics.
			List<Collider> colliders = Physics.All().ToList();
			foreach (Rigidbody body in Engine.Live<Rigidbody>())
			{
				if (body.isKinematic) continue;
				if (body.useGravity) body.velocity += Physics.gravity * dt;
				Vector3 p = body.transform.position + body.velocity * dt;
				foreach (Collider c in colliders)
				{
					if (c.isTrigger || c.transform.root == body.transform.root) continue;
					Vector3 min, max;
					c.WorldBounds(out min, out max);
					if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z && p.y < max.y && body.transform.position.y >= max.y - 0.01f)
					{
						p.y = max.y;
						body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
					}
				}
				body.transform.position = p;
			}
			HashSet<string> now = new HashSet<string>();
			foreach (Rigidbody body in Engine.Live<Rigidbody>())
			{
				if (!body.detectCollisions) continue;
				foreach (Collider mine in body.gameObject.GetComponents<Collider>())
				{
					if (!mine.enabled) continue;
					foreach (Collider other in colliders)
					{
						if (other.transform.root == mine.transform.root || !(mine.isTrigger || other.isTrigger) || !Overlap(mine, other)) continue;
						string key = mine.GetHashCode() + ":" + other.GetHashCode();
						now.Add(key);
						if (touching.Contains(key)) continue;
						// Only OnTriggerEnter is sent; this stub has no OnTriggerStay,
						// OnTriggerExit or OnCollision messages, which Unity sends.
						Engine.SendToObject(mine.gameObject, "OnTriggerEnter", other);
						Engine.SendToObject(other.gameObject, "OnTriggerEnter", mine);
					}
				}
			}
			touching = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			a.WorldBounds(out amin, out amax);
			b.WorldBounds(out bmin, out bmax);
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		static List<Camera> Cameras() { return Engine.Live<Camera>().Where(c => c.enabled).ToList(); }

		static void UpdateVisibility()
		{
			List<Camera> cameras = Cameras();
			foreach (Renderer r in Engine.Live<Renderer>())
			{
				// Tests only the renderer's position point against the cameras, where Unity tests
				// the renderer's bounds.
				bool visible = r.enabled && cameras.Any(c => c.Sees(r.transform.position, r.gameObject.layer));
				if (visible == r.wasVisible) continue;
				r.wasVisible = visible;
				Engine.SendToObject(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		/// <summary>What a player would see now: scenes, cameras, texts, buttons, GUI controls, objects in front of the player.</summary>
		public static string Listing()
		{
			StringBuilder s = new StringBuilder();
			List<Camera> cameras = Cameras();
			s.AppendLine("scenes: " + string.Join(", ", Engine.loadedScenes));
			s.AppendLine("cameras: " + string.Join(", ", cameras.Select(c => c.name)));
			foreach (TextMesh t in Engine.Live<TextMesh>())
			{
				Renderer r = t.GetComponent<Renderer>();
				if ((r == null || r.enabled) && cameras.Any(c => c.Sees(t.transform.position, t.gameObject.layer)))
					s.AppendLine("text: " + t.text.Replace("\n", " "));
			}
			foreach (Collider b in Physics.All().Where(c => c.gameObject.layer == 17))
			{
				Camera cam = cameras.FirstOrDefault(c => c.Sees(b.WorldCenter, 17));
				if (cam == null) continue;
				Vector3 p = cam.WorldToScreenPoint(b.WorldCenter);
				s.AppendLine(string.Format("button: {0} at ({1:0}, {2:0})", b.tag, p.x, p.y));
			}
			foreach (string control in GUI.drawn) s.AppendLine("gui: " + control);
			// Models in view: not texts, HUD, buttons, floors or walls; a root with its LOD group off is hidden.
			foreach (Renderer r in Engine.Live<Renderer>())
			{
				LODGroup lod = r.transform.root.GetComponent<LODGroup>();
				int layer = r.gameObject.layer;
				if (!r.enabled || r.GetComponent<TextMesh>() != null || (lod != null && !lod.enabled) || layer == 8 || layer == 11 || layer == 12 || layer == 17) continue;
				Camera cam = cameras.Where(c => c.transform.root != r.transform.root && c.Sees(r.transform.position, layer))
					.OrderBy(c => (r.transform.position - c.transform.position).magnitude).FirstOrDefault();
				if (cam != null) s.AppendLine(string.Format("seen: {0} at {1:0.0} m", r.name, (r.transform.position - cam.transform.position).magnitude));
			}
			return s.ToString();
		}
	}
}
