// Stand-in for the engine's Object: identity, null when destroyed, Instantiate (deep clone of a GameObject tree), Destroy, FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using StandIns;

namespace UnityEngine {
	public class Object {
		static int nextId;
		internal int instanceId = ++nextId;
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override int GetHashCode() { return instanceId; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj)) Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		/// <summary>
		/// This does nothing in this stub. In Unity it keeps the object's root alive when a new
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			foreach (var go in Host.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				r.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			}
			return r.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }

		// Copies the whole tree: the serialized fields of every component; references into the tree point at the copies.
		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) {
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)src == null) {
				// Copying an object that is neither a GameObject nor a component is shallow here,
				// so fields that hold arrays, lists or class instances are shared with the
				// original. Unity copies the serialized fields into new instances.
				var o = (Object)original.MemberwiseClone();
				o.instanceId = ++nextId;
				o.name = original.name + "(Clone)";
				return o;
			}
			var memo = new Dictionary<object, object>(RefEq.I);
			var gos = new List<GameObject>();
			Shells(src, memo, gos);
			foreach (var kv in memo.ToList()) CopyFields(kv.Key, kv.Value, memo);
			foreach (var g in gos) {
				g.inScene = true;
				Host.objects.Add(g);
				foreach (var c in g.components) c.awoken = c.started = false;
			}
			var root = (GameObject)memo[src];
			root.name = src.name + "(Clone)";
			var rt = root.transform;
			rt.parentT = null;
			if ((object)parent != null) rt.SetParent(parent, false);
			if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
			else if (worldStays && (object)parent != null) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
			foreach (var g in gos)
				if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) Host.Wake(c);
			return (Object)memo[original];
		}

		static void Shells(GameObject g, Dictionary<object, object> memo, List<GameObject> gos) {
			var cg = new GameObject((Transform)null);
			memo[g] = cg;
			gos.Add(cg);
			foreach (var c in g.components) memo[c] = New(c.GetType());
			foreach (var ch in g.transform.children) Shells(ch.gameObject, memo, gos);
		}

		static object New(Type t) {
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type t) {
			FieldInfo[] r;
			if (fieldCache.TryGetValue(t, out r)) return r;
			var l = new List<FieldInfo>();
			for (var b = t; b != null && b != typeof(object); b = b.BaseType)
				l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsNotSerialized && (f.DeclaringType != typeof(Object) || f.Name == "objName") && Serialized(f)));
			return fieldCache[t] = l.ToArray();
		}

		// The engine's own types keep all their state; a script's field is serialized when public or [SerializeField],
		// not readonly, and of a type the engine serializes (the plug-in stand-ins keep theirs in their own forms).
		static bool Serialized(FieldInfo f) {
			var d = f.DeclaringType;
			if (d.Assembly == typeof(Object).Assembly && (d.Namespace ?? "").StartsWith("UnityEngine")) return true;
			if (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return d.Assembly == typeof(Object).Assembly || SerializedType(f.FieldType, true);
		}
		static bool SerializedType(Type t, bool container) {
			if (t.IsArray) return container && t.GetArrayRank() == 1 && SerializedType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return container && SerializedType(t.GetGenericArguments()[0], false);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Assembly == typeof(Object).Assembly || Serializable(t) && !t.IsGenericType;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> memo) {
			foreach (var f in Fields(src.GetType())) {
				object v;
				if (Map(f.GetValue(src), memo, out v)) f.SetValue(dst, v);
			}
		}

		// False means: leave the copy's own value (delegates and classes the engine would not serialize).
		static bool Map(object v, Dictionary<object, object> memo, out object r) {
			r = v;
			if (v == null || v is string || v is MemberInfo) return true;
			var t = v.GetType();
			if (t.IsValueType) {
				// A script's struct: its serialized fields, references into the tree remapped.
				if (Plain(t)) return true;
				r = Activator.CreateInstance(t);
				CopyFields(v, r, memo);
				return true;
			}
			object m;
			if (memo.TryGetValue(v, out m)) { r = m; return true; }
			if (v is Object) return true;
			if (v is Delegate) return false;
			if (t.IsArray) {
				var a = (Array)v;
				if (a.Rank > 1 || t.GetElementType().IsValueType && Plain(t.GetElementType())) { memo[v] = r = a.Clone(); return true; }
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				memo[v] = r = na;
				for (int i = 0; i < a.Length; i++) { object e; Map(a.GetValue(i), memo, out e); na.SetValue(e, i); }
				return true;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>))) {
				var n = Activator.CreateInstance(t);
				memo[v] = r = n;
				var d = n as IDictionary;
				if (d != null) {
					foreach (DictionaryEntry e in (IDictionary)v) { object k, x; Map(e.Key, memo, out k); Map(e.Value, memo, out x); d[k] = x; }
				} else {
					foreach (var e in (IList)v) { object x; if (!(e is Delegate)) { Map(e, memo, out x); ((IList)n).Add(x); } }
				}
				return true;
			}
			if (!Serializable(t)) return false;
			memo[v] = r = New(t);
			CopyFields(v, r, memo);
			return true;
		}

		static bool Plain(Type t) { return t.IsPrimitive || t.IsEnum || t.Assembly == typeof(Object).Assembly || !Serializable(t); }
		static bool Serializable(Type t) {
			for (; t != null && !(t.Namespace ?? "").StartsWith("System"); t = t.BaseType)
				if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
			return false;
		}

		class RefEq : IEqualityComparer<object> {
			public static readonly RefEq I = new RefEq();
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Host.Call(o, "Awake");
			Host.Call(o, "OnEnable");
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
