// Stand-in for the engine's Time, Application, Debug, PlayerPrefs, Resources, TextAsset, JsonUtility, WWW and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIns;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Every clock moves only by the dt passed here. So realtimeSinceStartup follows the
		/// stepped frames, not the wall clock as it does in Unity.
		/// </summary>
		internal static void Advance(float dt) {
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			frameCount++;
		}
		internal static void Reset() {
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			// The engine's frame count never goes back: a reset is a new frame, so per-frame caches keyed on it refill.
			frameCount++;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Application {
		public static string persistentDataPath { get { return Host.PersistentDataPath; } }
		/// <summary>
		/// This is always true here. Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }
		// Nothing is drawn: the screenshot is an empty file.
		public static void CaptureScreenshot(string filename, int superSize = 0) { File.WriteAllBytes(filename, new byte[0]); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
	}

	// Kept in a JSON file in the persistent folder, written on every change.
	public static class PlayerPrefs {
		internal class Store {
			public Dictionary<string, int> i = new Dictionary<string, int>();
			public Dictionary<string, float> f = new Dictionary<string, float>();
			public Dictionary<string, string> s = new Dictionary<string, string>();
		}
		internal static Store store;
		static string FilePath { get { return Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json"); } }
		static Store S {
			get { return store ?? (store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store()); }
		}
		static T Get<T>(Dictionary<string, T> d, string key, T defaultValue) { T v; return d.TryGetValue(key, out v) ? v : defaultValue; }
		static void Set<T>(Func<Store, Dictionary<string, T>> d, string key, T value) { DeleteKey(key); d(S)[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(S.i, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(S.f, key, defaultValue); }
		/// <summary>
		/// Unlike Unity, this stub has no SetString. Strings come only from a saved JSON file.
		/// </summary>
		public static string GetString(string key, string defaultValue = "") { return Get(S.s, key, defaultValue); }
		public static void SetInt(string key, int value) { Set(x => x.i, key, value); }
		public static void SetFloat(string key, float value) { Set(x => x.f, key, value); }
		public static bool HasKey(string key) { return S.i.ContainsKey(key) || S.f.ContainsKey(key) || S.s.ContainsKey(key); }
		public static void DeleteKey(string key) { S.i.Remove(key); S.f.Remove(key); S.s.Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S)); }
	}

	public class TextAsset : Object {
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public TextAsset() : this("") { }
		public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
	}

	// Host.AddResource's assets, text files under Host.ResourcesFolder, else one blank placeholder per path and type.
	public static class Resources {
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Unity returns null for a path with no asset. This gives a placeholder instead, kept
		/// under path|type so later loads return the same object.
		/// </summary>
		public static Object Load(string path, Type type) {
			Object o;
			if (Host.resources.TryGetValue(path, out o) && (o = As(o, type)) != null) return o;
			string key = path + "|" + type.FullName;
			if (!Host.resources.TryGetValue(key, out o)) Host.resources[key] = o = Make(path, type);
			return o;
		}
		static Object As(Object o, Type type) {
			if (type.IsInstanceOfType(o)) return o;
			var go = o as GameObject;
			return (object)go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
		static Object Make(string path, Type type) {
			string name = Path.GetFileName(path);
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				var file = Path.Combine(Host.ResourcesFolder, path);
				var dir = Path.GetDirectoryName(file);
				if (!File.Exists(file)) file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				var go = new GameObject(name);
				Host.MakeAsset(go);
				return type == typeof(GameObject) ? go : (Object)go.AddComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
			Object r;
			try { r = (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { r = (Object)FormatterServices.GetUninitializedObject(type); }
			r.name = name;
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object {
			return Host.resources.Where(kv => !kv.Key.Contains("|") && (path == "" || kv.Key.StartsWith(path + "/")))
				.Select(kv => As(kv.Value, typeof(T))).Where(o => o != null).Cast<T>().ToArray();
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load(path, typeof(T)) }; }
		public static Object GetBuiltinResource(Type type, string path) { return Load(path, type); }
	}

	// Hands on to Newtonsoft.Json, reading public fields and [SerializeField] ones.
	public static class JsonUtility {
		class Fields : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers(Type t) {
				var r = new List<MemberInfo>();
				for (; t != null && t != typeof(object); t = t.BaseType)
					r.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized));
				return r;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms) {
				var p = base.CreateProperty(member, ms);
				p.Readable = p.Writable = true;
				return p;
			}
		}
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Fields() };
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
		public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, settings); }
	}

	// A real HTTP GET, done when constructed.
	public class WWW : CustomYieldInstruction {
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get { return true; } }
		public override bool keepWaiting { get { return false; } }
		/// <summary>
		/// The request blocks the caller for up to 10 seconds, unlike Unity's WWW, which downloads
		/// in the background. A failure leaves bytes empty and puts the exception message in error.
		/// </summary>
		public WWW(string url) {
			this.url = url;
			bytes = new byte[0];
			try {
				var req = WebRequest.Create(url);
				req.Timeout = 10000;
				using (var resp = req.GetResponse()) using (var ms = new MemoryStream()) {
					resp.GetResponseStream().CopyTo(ms);
					bytes = ms.ToArray();
				}
			} catch (Exception e) { error = e.Message; }
		}
	}

	public struct LayerMask {
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		/// <summary>
		/// An unknown name is added as a new layer and its index is returned, where Unity returns
		/// -1. GetMask therefore also sets bits for unknown names.
		/// </summary>
		public static int NameToLayer(string layerName) {
			int i = names.IndexOf(layerName);
			if (i < 0) { i = names.Count; names.Add(layerName); }
			return i;
		}
		public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
	}
}
