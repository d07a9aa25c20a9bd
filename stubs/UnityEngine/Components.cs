// Stand-in for Unity 4's built-in components: Camera, Animation, AudioSource, TextMesh, Renderer,
// LODGroup, colliders, Rigidbody, CharacterController and NavMeshAgent. Placeholders only: clips
// and sounds are a name and a length, colliders are boxes, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public int cullingMask = -1;
		internal override void CopyFrom(Component s, Func<object, object> remap)
		{
			base.CopyFrom(s, remap);
			Camera c = (Camera)s;
			fieldOfView = c.fieldOfView; nearClipPlane = c.nearClipPlane; farClipPlane = c.farClipPlane; cullingMask = c.cullingMask;
		}
		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Unity starts this ray on the near clip plane and maps the point over the camera's pixel
		/// rectangle. This stub starts the ray at the camera position and maps over the whole
		/// screen.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
			Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 local = new Vector3((v.x * 2 - 1) * TanHalf * Aspect * v.z, (v.y * 2 - 1) * TanHalf * v.z, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			// Points behind the camera come back as (-1, -1, depth) here, whereas Unity still
			// returns a projected screen position for them.
			if (l.z <= 0) return new Vector3(-1, -1, l.z);
			return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * TanHalf) + 1) / 2 * Screen.height, l.z);
		}
		// True when the point lies in front of this camera, inside its view and far plane.
		internal bool Sees(Vector3 p, int layer)
		{
			if ((cullingMask & (1 << layer)) == 0) return false;
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return l.z > nearClipPlane && l.z < farClipPlane && Math.Abs(l.x) <= l.z * TanHalf * Aspect && Math.Abs(l.y) <= l.z * TanHalf;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
		/// <summary>Placeholder for a clip's curves: where it puts its object when played, if anywhere.</summary>
		public Vector3? localPositionWhenPlayed;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, weight = 1f, speed = 1f;
		public int layer;
		public WrapMode wrapMode;
		public bool enabled;
		public float normalizedTime { get { return clip.length > 0 ? time / clip.length : 1f; } set { time = value * clip.length; } }
	}

	public class Animation : Behaviour
	{
		internal List<AnimationState> states = new List<AnimationState>();
		WrapMode mode;
		public AnimationClip clip { get { return states.Count > 0 ? states[0].clip : null; } }
		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public WrapMode wrapMode { get { return mode; } set { mode = value; foreach (AnimationState s in states) s.wrapMode = value; } }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			states.Add(new AnimationState { name = newName, clip = clip, wrapMode = mode });
		}
		public bool Play() { return clip != null && Play(states[0].name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode playMode)
		{
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (AnimationState s in states)
				if (s != state && (playMode == PlayMode.StopAll || s.layer == state.layer)) { s.enabled = false; s.time = 0; }
			state.time = 0; state.enabled = true; state.weight = 1f;
			if (state.clip.localPositionWhenPlayed != null) transform.localPosition = state.clip.localPositionWhenPlayed.Value;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
		/// <summary>
		/// This stub ignores fadeLength and sets the weight at once, unlike Unity, which fades the
		/// weight over fadeLength.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = true; s.weight = targetWeight;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				// Default is treated like Once here, whereas Unity's Default uses the clip's own
				// wrap mode.
				if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && s.time >= s.clip.length) { s.enabled = false; s.time = 0; }
			}
		}
		internal override void CopyFrom(Component src, Func<object, object> remap)
		{
			base.CopyFrom(src, remap);
			Animation a = (Animation)src;
			mode = a.mode;
			foreach (AnimationState s in a.states)
				states.Add(new AnimationState { name = s.name, clip = s.clip, layer = s.layer, wrapMode = s.wrapMode, weight = s.weight, speed = s.speed });
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop, mute, playOnAwake = true;
		bool playing, paused;
		public bool isPlaying { get { return playing && !paused && clip != null && (loop || time < clip.length); } }
		public void Play() { if (!paused) time = 0; playing = true; paused = false; StandIn.sounds.Add(name + ": " + (clip == null ? "none" : clip.name)); }
		public void Pause() { if (playing) paused = true; }
		public void Stop() { playing = false; paused = false; time = 0; }
		public void PlayOneShot(AudioClip shot) { StandIn.sounds.Add(name + ": " + (shot == null ? "none" : shot.name)); }
		internal void Advance(float dt) { if (playing && !paused) time += dt; }
		internal override void CopyFrom(Component s, Func<object, object> remap)
		{
			base.CopyFrom(s, remap);
			AudioSource a = (AudioSource)s;
			clip = a.clip; volume = a.volume; loop = a.loop; mute = a.mute; playOnAwake = a.playOnAwake;
		}
	}

	public class AudioListener : Behaviour { public static float volume = 1f; }

	public class Renderer : Component
	{
		public bool enabled = true;
		internal bool wasVisible;
		public bool isVisible { get { return wasVisible; } }
		internal override void CopyFrom(Component s, Func<object, object> remap) { enabled = ((Renderer)s).enabled; }
	}
	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = "";
		internal override void CopyFrom(Component s, Func<object, object> remap) { text = ((TextMesh)s).text; }
	}

	public class LODGroup : Component
	{
		public bool enabled = true;
		internal override void CopyFrom(Component s, Func<object, object> remap) { enabled = ((LODGroup)s).enabled; }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		internal Vector3 WorldCenter { get { return transform.position + transform.rotation * LocalCenter; } }
		// World-space box around the (possibly rotated) collider.
		internal void WorldBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = WorldCenter, h = LocalSize / 2;
			Quaternion r = transform.rotation;
			Vector3 ext = Vector3.zero;
			foreach (Vector3 axis in new[] { r * new Vector3(h.x, 0, 0), r * new Vector3(0, h.y, 0), r * new Vector3(0, 0, h.z) })
				ext += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
			min = c - ext; max = c + ext;
		}
		// Distance along the ray to this box, or -1; a ray starting inside does not hit.
		internal float Intersect(Vector3 origin, Vector3 dir)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (origin - WorldCenter), d = inv * dir, h = LocalSize / 2;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-8f) { if (oo[i] < -hh[i] || oo[i] > hh[i]) return -1; continue; }
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmax >= tmin && tmin >= 0 ? tmin : -1;
		}
		internal override void CopyFrom(Component s, Func<object, object> remap) { Collider c = (Collider)s; enabled = c.enabled; isTrigger = c.isTrigger; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
		internal override void CopyFrom(Component s, Func<object, object> remap) { base.CopyFrom(s, remap); center = ((BoxCollider)s).center; size = ((BoxCollider)s).size; }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public Vector3 velocity;
		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Here ForceMode.Acceleration is divided by mass just like Force, whereas Unity
			// ignores mass for Acceleration.
			if (mode == ForceMode.Impulse) velocity += force / mass;
			else if (mode == ForceMode.VelocityChange) velocity += force;
			else velocity += force / mass * Time.deltaTime;
		}
		internal override void CopyFrom(Component s, Func<object, object> remap)
		{
			Rigidbody r = (Rigidbody)s;
			mass = r.mass; isKinematic = r.isKinematic; useGravity = r.useGravity; detectCollisions = r.detectCollisions;
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class CharacterController : Collider
	{
		public float height = 2f, radius = 0.5f, stepOffset = 0.5f;
		public Vector3 center = Vector3.zero;
		public Vector3 velocity { get; private set; }
		internal override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// Here the controller is a box, radius * 2 wide and the given height, whereas Unity uses a
		/// true capsule.
		/// </summary>
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }
		internal override void CopyFrom(Component s, Func<object, object> remap)
		{
			base.CopyFrom(s, remap);
			CharacterController c = (CharacterController)s;
			height = c.height; radius = c.radius; stepOffset = c.stepOffset; center = c.center;
		}

		// Moves, keeps the feet on the highest solid box below (within the step), stops at taller
		// solid boxes, and reports what it ends up touching.
		public void Move(Vector3 motion)
		{
			// Unity slides along obstacles and returns CollisionFlags. This Move returns nothing,
			// cancels the whole horizontal step when any taller box is in the way, and snaps onto
			// the highest ground below instead of applying motion.y.
			Vector3 start = transform.position;
			float feetOffset = center.y - height / 2;
			Vector3 target = start + new Vector3(motion.x, 0, motion.z);
			float feet = start.y + feetOffset;
			List<Collider> others = Physics.All().Where(c => c.transform.root != transform.root).ToList();
			foreach (Collider c in others)
			{
				if (c.isTrigger) continue;
				Vector3 min, max;
				c.WorldBounds(out min, out max);
				if (max.y > feet + stepOffset && Overlaps(c, target, feet)) { target = start; break; }
			}
			float? ground = null;
			foreach (Collider c in others)
			{
				if (c.isTrigger) continue;
				Vector3 min, max;
				c.WorldBounds(out min, out max);
				if (target.x >= min.x && target.x <= max.x && target.z >= min.z && target.z <= max.z && max.y <= feet + stepOffset && (ground == null || max.y > ground))
					ground = max.y;
			}
			target.y = ground != null ? ground.Value - feetOffset : start.y + motion.y;
			transform.position = target;
			velocity = Time.deltaTime > 0 ? (target - start) / Time.deltaTime : Vector3.zero;
			foreach (Collider c in others)
				if (Overlaps(c, target, target.y + feetOffset - 0.05f))
					Engine.SendToObject(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = c });
		}

		bool Overlaps(Collider c, Vector3 at, float feet)
		{
			Vector3 min, max;
			c.WorldBounds(out min, out max);
			float r = radius + 0.05f;
			return at.x + r > min.x && at.x - r < max.x && at.z + r > min.z && at.z - r < max.z && feet + height > min.y && feet < max.y;
		}
	}

	public struct NavMeshHit { }

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, stoppingDistance;
		Vector3 target;
		bool stopped;
		public Vector3 velocity { get; private set; }
		public Vector3 destination { get { return target; } set { SetDestination(value); } }
		// As in Unity 4, a new destination resumes a stopped agent.
		public bool SetDestination(Vector3 d) { target = d; stopped = false; return true; }
		public void Stop() { stopped = true; velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { stopped = false; }
		// Nothing blocks the way on the stand-in's flat nav mesh.
		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) { hit = new NavMeshHit(); return false; }
		internal void Advance(float dt)
		{
			Vector3 to = target - transform.position;
			// The agent heads straight for the destination at full speed with no acceleration and
			// turns at once to face its step. Unity's agent follows a path and accelerates.
			if (stopped || dt <= 0 || to.magnitude <= stoppingDistance) { velocity = Vector3.zero; return; }
			Vector3 step = to.magnitude <= speed * dt ? to : to.normalized * speed * dt;
			transform.position += step;
			velocity = step / dt;
			Vector3 flat = new Vector3(step.x, 0, step.z);
			if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}
		internal override void CopyFrom(Component s, Func<object, object> remap)
		{
			base.CopyFrom(s, remap);
			speed = ((NavMeshAgent)s).speed; stoppingDistance = ((NavMeshAgent)s).stoppingDistance;
		}
	}
}
