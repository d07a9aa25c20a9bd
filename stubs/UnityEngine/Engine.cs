// Stand-in for the Unity 4 player loop: object registry, messages, activation, coroutines, scene
// loading, cloning of prefabs and the per-frame order. Driven by the host through StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<GameObject> building;
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static List<string> loadedScenes = new List<string>();
		internal static object pendingLoad;
		internal static int frame;
		static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		internal static void Reset()
		{
			// Left-over objects compare equal to null, so the game's static Instances start afresh.
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear();
			scenes.Clear(); loadedScenes.Clear(); pendingLoad = null; building = null; frame = 0;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building != null) building.Add(go);
		}

		internal static bool IsPrefabPart(GameObject go) { return go.transform.root.gameObject.isPrefab; }

		internal static void ComponentAdded(Component c)
		{
			components.Add(c);
			GameObject go = c.gameObject;
			if (building == null && !IsPrefabPart(go) && go.awakeDone && go.activeInHierarchy && c is MonoBehaviour)
			{
				Send(c, "Awake");
				if (((Behaviour)c).enabled) Send(c, "OnEnable");
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			throw new ArgumentException("No component type " + name);
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			methodCache[key] = found;
			return found;
		}

		internal static void Send(Component c, string message, params object[] args)
		{
			if (!(c is MonoBehaviour) || c.destroyed) return;
			MethodInfo m = FindMethod(c.GetType(), message, args.Length);
			if (m == null) return;
			// An exception from a message handler is rethrown to the host here, whereas Unity logs
			// it and goes on to the other scripts.
			try { m.Invoke(c, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		// Sends a message to the enabled scripts of an active object.
		internal static void SendToObject(GameObject go, string message, params object[] args)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && ((Behaviour)c).enabled) Send(c, message, args);
		}

		static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
		}

		internal static void Activate(GameObject root)
		{
			if (IsPrefabPart(root) || building != null) return;
			foreach (GameObject go in Hierarchy(root).ToList())
				if (go.activeInHierarchy) ActivateOne(go);
		}

		internal static void Deactivate(GameObject root)
		{
			foreach (GameObject go in Hierarchy(root).ToList())
			{
				if (!go.awakeDone) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour)) continue;
					if (((Behaviour)c).enabled) Send(c, "OnDisable");
					((MonoBehaviour)c).StopAllCoroutines();
				}
				foreach (Renderer r in go.GetComponents<Renderer>()) r.wasVisible = false;
			}
		}

		// Awake and OnEnable for the objects a scene builder made, in creation order.
		internal static void Build(Action builder)
		{
			List<GameObject> made = new List<GameObject>();
			building = made;
			try { builder(); } finally { building = null; }
			foreach (GameObject go in made)
				if (!go.destroyed && !go.awakeDone && !IsPrefabPart(go) && go.activeInHierarchy) ActivateOne(go);
		}

		// Awake the first time an object becomes active, then OnEnable for its enabled scripts.
		static void ActivateOne(GameObject go)
		{
			bool first = !go.awakeDone;
			go.awakeDone = true;
			foreach (Component c in go.components.ToArray())
			{
				PlayOnAwake(c);
				if (!(c is MonoBehaviour) || !go.activeInHierarchy) continue;
				if (first) Send(c, "Awake");
				if (((Behaviour)c).enabled && go.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
			}
		}

		static void PlayOnAwake(Component c)
		{
			AudioSource a = c as AudioSource;
			if (a != null && a.playOnAwake && a.clip != null && a.enabled) a.Play();
		}

		internal static void MakePrefab(GameObject go)
		{
			go.isPrefab = true;
			foreach (GameObject g in AllIn(go)) { objects.Remove(g); if (building != null) building.Remove(g); foreach (Component c in g.components) components.Remove(c); }
		}

		static List<GameObject> AllIn(GameObject go)
		{
			List<GameObject> all = new List<GameObject> { go };
			foreach (Transform child in go.transform.children) all.AddRange(AllIn(child.gameObject));
			return all;
		}

		internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<GameObject> made = new List<GameObject>();
			building = made;
			GameObject clone;
			try
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				Func<object, object> remap = o => o != null && map.ContainsKey(o) ? map[o] : o;
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform))
						((Component)pair.Value).CopyFrom((Component)pair.Key, remap);
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}
			finally { building = null; }
			foreach (GameObject go in made)
				if (!go.awakeDone && go.activeInHierarchy) ActivateOne(go);
			return clone;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag; go.layer = source.layer; go.activeSelfFlag = source.activeSelfFlag;
			if (parent != null) { go.transform.parent = parent; }
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject)
			{
				GameObject go = (GameObject)o;
				if (go.activeInHierarchy && !go.deactivating) { go.deactivating = true; Deactivate(go); }
				foreach (GameObject g in AllIn(go))
				{
					g.destroyed = true;
					foreach (Component c in g.components) { c.destroyed = true; RemoveRef(components, c); if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines(); }
					RemoveRef(objects, g);
				}
				if (go.transform.parent != null) RemoveRef(go.transform.parent.children, go.transform);
			}
			else if (o is Component)
			{
				Component c = (Component)o;
				if (c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
				if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
				c.destroyed = true;
				RemoveRef(c.gameObject.components, c);
				RemoveRef(components, c);
			}
		}

		// Removes by reference: a destroyed object equals every other destroyed one.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class { list.RemoveAll(x => ReferenceEquals(x, item)); }

		internal static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void LoadScene(object level, bool additive)
		{
			int index = level is int ? (int)level : scenes.FindIndex(s => s.Key == (string)level);
			// An unknown scene throws here, whereas Unity's LoadLevel logs an error instead.
			if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene not registered: " + level);
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
				FlushDestroy();
				loadedScenes.Clear();
			}
			loadedScenes.Add(scenes[index].Key);
			Build(scenes[index].Value);
			FlushDestroy();
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { routine = routine, owner = owner, methodName = name };
			// Here a coroutine on an inactive or destroyed owner comes back already finished, with
			// no message. Unity logs an error when the object is inactive.
			if (!owner.gameObject.activeInHierarchy || owner.destroyed) { c.done = true; return c; }
			owner.coroutines.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.stopped = true;
			Finish(c, false);
		}

		static void Finish(Coroutine c, bool resumeParent)
		{
			c.done = true;
			coroutines.Remove(c);
			c.owner.coroutines.Remove(c);
			if (resumeParent && c.parent != null && !c.parent.done)
			{
				Coroutine p = c.parent;
				c.parent = null;
				p.waitFor = null;
				Step(p);
			}
		}

		static void Step(Coroutine c)
		{
			bool more;
			// An exception inside a coroutine ends it and propagates to the caller that stepped
			// it. Unity logs the exception and only stops that coroutine.
			try { more = c.routine.MoveNext(); }
			catch (Exception) { Finish(c, false); throw; }
			if (c.stopped || c.done) return;
			if (!more) { Finish(c, true); return; }
			object y = c.routine.Current;
			c.yieldFrame = frame;
			c.waitFor = y;
			if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is Coroutine)
			{
				Coroutine child = (Coroutine)y;
				if (child.done) c.waitFor = null;
				else child.parent = c;
			}
		}

		// Resumes the coroutines whose wait of the given kind is over.
		internal static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && !c.stopped && c.yieldFrame < frame + (c.waitFor is WaitForEndOfFrame ? 1 : 0) && ready(c)) Step(c);
		}

		internal static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (c is T && !c.destroyed && c.gameObject.activeInHierarchy) list.Add((T)c);
			return list;
		}

		internal static T[] GetComponents<T>(this GameObject go) where T : class
		{
			return go.components.OfType<T>().ToArray();
		}
	}
}
