// Host API core: the scene list, the frame loop (Start, Update, coroutines, Invoke, LateUpdate, OnPostRender, OnGUI, destroys), messages by reflection, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns {
	public static partial class Host {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> timers = new List<Timer>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal class Timer { internal MonoBehaviour owner; internal string method; internal float due, rate; }

		public static readonly List<string> OpenedUrls = new List<string>();
		public static string ResourcesFolder = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Resources");
		static string persistentDataPath;
		public static string PersistentDataPath {
			set { persistentDataPath = value; }
			get {
				var p = persistentDataPath ?? Environment.GetEnvironmentVariable("STANDIN_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "standin-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		// Makes a GameObject tree an asset (a prefab): out of the scene, no messages; Resources.Load finds it by path.
		public static void AddResource(string path, Object asset) {
			resources[path] = asset;
			var go = asset as GameObject;
			if ((object)go != null) MakeAsset(go);
		}
		// An asset is inert: its live behaviours get OnDisable (leaving the machine and event system lists); its timers go.
		public static void MakeAsset(GameObject go) {
			if (go.activeInHierarchy) Activate(go, false);
			go.inScene = false;
			objects.Remove(go);
			foreach (var c in go.tr.children) MakeAsset(c.go);
		}
		internal static bool IsAsset(GameObject go) { return !go.tr.root.go.inScene; }

		static partial void ResetInput();
		static partial void ResetRender();
		static partial void ResetUI();
		static partial void ResetFsm();
		static partial void ResetLibs();
		static partial void EndInputFrame();
		static partial void PhysicsStep();

		public static void Reset() {
			foreach (var go in objects.ToArray()) if ((object)go.tr.parentT == null) DestroyNow(go);
			objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); timers.Clear(); resources.Clear(); OpenedUrls.Clear();
			Time.Reset();
			PlayerPrefs.store = null;
			ResetInput(); ResetRender(); ResetUI(); ResetFsm(); ResetLibs();
		}

		public static void Step(int frames = 1, float deltaTime = 1f / 60f) {
			for (int f = 0; f < frames; f++) {
				Time.Advance(deltaTime);
				var list = objects.ToArray();
				foreach (var go in list) foreach (var c in go.components.ToArray())
					if (!c.started && c.awoken && Live(c)) {
						c.started = true;
						var e = Call(c, "Start") as IEnumerator;
						if (e != null && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine(e);
					}
				// FixedUpdate runs exactly once per Step here, whatever deltaTime is. Unity runs
				// it zero or more times per frame, depending on its fixed timestep.
				Each(list, "FixedUpdate");
				PhysicsStep();
				Each(list, "Update");
				RunCoroutines(false);
				foreach (var t in timers.ToArray()) {
					if (Time.time < t.due) continue;
					if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
					if (t.owner && !IsAsset(t.owner.go)) Call(t.owner, t.method); else timers.Remove(t);
				}
				Each(list, "LateUpdate");
				// Rendering: each live camera's own components get OnPostRender.
				Each(list.Where(go => go.components.Any(c => c is Camera && Live(c))).ToArray(), "OnPostRender");
				// OnGUI is called once per Step here. Unity calls it several times a frame, once
				// for each GUI event such as layout, repaint and input.
				Each(list, "OnGUI");
				RunCoroutines(true);
				// Queued destroys take effect here only at the end of the frame, after LateUpdate,
				// OnPostRender and OnGUI. Unity does them after the current Update loop and before
				// rendering.
				var due = destroyQueue.Where(d => Time.time >= d.Value).ToList();
				destroyQueue.RemoveAll(d => Time.time >= d.Value);
				foreach (var d in due) DestroyNow(d.Key);
				EndInputFrame();
			}
		}

		static bool Enabled(Component c) { var b = c as Behaviour; return (object)b == null || b.enabled; }
		static bool Live(Component c) { return !c.destroyed && Enabled(c) && c.go.activeInHierarchy; }
		static void Each(GameObject[] list, string message) {
			foreach (var go in list) foreach (var c in go.components.ToArray()) if (c.started && Live(c)) Call(c, message);
		}

		internal static void Wake(Component c) {
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (!c.destroyed && Enabled(c) && c.go.activeInHierarchy) Call(c, "OnEnable");
		}
		internal static void Activate(GameObject g, bool on) {
			foreach (var c in g.components.ToArray()) {
				if (c.destroyed) continue;
				if (on) Wake(c);
				else if (c.awoken && Enabled(c)) {
					Call(c, "OnDisable");
					foreach (var co in coroutines) if (co.owner == c) co.done = true;
				}
			}
			foreach (var ch in g.tr.children.ToArray()) if (ch.go.active) Activate(ch.go, on);
		}

		internal static void DestroyNow(Object o) {
			if (!o) return;
			var go = o as GameObject;
			if ((object)go != null) {
				foreach (var ch in go.tr.children.ToArray()) DestroyNow(ch.go);
				bool act = go.activeInHierarchy;
				foreach (var c in go.components.ToArray()) Remove(c, act);
				if ((object)go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
				objects.Remove(go);
				go.destroyed = true;
				return;
			}
			var comp = o as Component;
			if ((object)comp != null) {
				Remove(comp, comp.go.activeInHierarchy);
				comp.go.components.Remove(comp);
				return;
			}
			o.destroyed = true;
		}
		static void Remove(Component c, bool active) {
			if (active && c.awoken && Enabled(c)) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
		}

		// Runs a coroutine until its next wait.
		internal static void Advance(Coroutine c) {
			while (!c.done) {
				if (c.stack.Count == 0) { c.done = true; break; }
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
				if (!more) { c.stack.Pop(); continue; }
				var y = e.Current;
				var n = y as IEnumerator;
				if (n != null) { c.stack.Push(n); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				var w = y as WaitForSeconds;
				c.until = w == null ? 0f : Time.time + w.seconds;
				return;
			}
		}
		static void RunCoroutines(bool endOfFrame) {
			foreach (var c in coroutines.ToArray()) {
				if (c.done) continue;
				if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				var w = c.wait;
				bool ready = endOfFrame ? w is WaitForEndOfFrame
					: !(w is WaitForEndOfFrame) && c.frame < Time.frameCount && Time.time >= c.until && (!(w is Coroutine) || ((Coroutine)w).done);
				if (ready) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static MethodInfo Method(Type t, string name) {
			Dictionary<string, MethodInfo> d;
			if (!methods.TryGetValue(t, out d)) methods[t] = d = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (d.TryGetValue(name, out m)) return m;
			for (var b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return d[name] = m;
		}
		static object Invoke(MethodInfo m, object target, object[] args) {
			try { return m.Invoke(target, args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
		// An engine message (no argument): Awake, Start, Update, ...
		internal static object Call(object target, string name) {
			var m = Method(target.GetType(), name);
			return m == null || m.GetParameters().Length > 0 ? null : Invoke(m, target, null);
		}
		// SendMessage: a method of that name with no or one parameter; false when there is none.
		internal static bool Send(object target, string name, object arg) {
			var m = Method(target.GetType(), name);
			if (m == null) return false;
			Invoke(m, target, m.GetParameters().Length == 0 ? null : new[] { arg });
			return true;
		}
	}
}
