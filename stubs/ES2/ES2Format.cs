// Stand-in for the save plug-in's (Easy Save 2) storage: "file?tag=name" paths under Application.persistentDataPath, one text file a save file, one line a tag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// A file is lines of tab-separated tokens: the tag, then the value's tokens (numbers in invariant culture;
// a colour, vector or quaternion is its components; a list or array is its count and items; a dictionary its
// count and key/value pairs; a Transform its localPosition, localRotation and localScale). "\0" is null.
static class ES2Format {
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static void Split(string path, out string file, out string tag) {
		int q = path.IndexOf("?tag=", StringComparison.Ordinal);
		file = q < 0 ? path : path.Substring(0, q);
		tag = q < 0 ? null : path.Substring(q + 5);
	}

	public static string FullPath(string file) {
		return Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
	}

	public static Dictionary<string, string[]> Load(string fullPath) {
		var tags = new Dictionary<string, string[]>();
		foreach (string line in File.ReadAllLines(fullPath, Encoding.UTF8)) {
			if (line.Length == 0) continue;
			string[] parts = line.Split('\t');
			string[] tokens = new string[parts.Length - 1];
			for (int i = 1; i < parts.Length; i++) tokens[i - 1] = Unescape(parts[i]);
			tags[Unescape(parts[0])] = tokens;
		}
		return tags;
	}

	public static void Store(string fullPath, Dictionary<string, string[]> tags) {
		string dir = Path.GetDirectoryName(fullPath);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		var sb = new StringBuilder();
		foreach (var e in tags) {
			sb.Append(Escape(e.Key));
			foreach (string t in e.Value) sb.Append('\t').Append(Escape(t));
			sb.Append('\n');
		}
		File.WriteAllText(fullPath, sb.ToString(), new UTF8Encoding(false));
	}

	static string Escape(string s) {
		if (s == null) return "\\0";
		return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape(string s) {
		if (s == "\\0") return null;
		if (s.IndexOf('\\') < 0) return s;
		var sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length) {
				c = s[++i];
				c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	static string F(float f) { return f.ToString("R", Inv); }

	public static string[] Encode(object v, Type t) {
		var o = new List<string>();
		Encode(v, t, o);
		return o.ToArray();
	}

	static void Encode(object v, Type t, List<string> o) {
		if (v == null) { o.Add(null); return; }
		if (t == typeof(string)) o.Add((string)v);
		else if (t.IsEnum) o.Add(Convert.ToInt64(v).ToString(Inv));
		else if (t == typeof(float) || t == typeof(double)) o.Add(((IFormattable)v).ToString("R", Inv));
		else if (t.IsPrimitive) o.Add(Convert.ToString(v, Inv));
		else if (t == typeof(Vector2)) { var a = (Vector2)v; o.Add(F(a.x)); o.Add(F(a.y)); }
		else if (t == typeof(Vector3)) { var a = (Vector3)v; o.Add(F(a.x)); o.Add(F(a.y)); o.Add(F(a.z)); }
		else if (t == typeof(Quaternion)) { var a = (Quaternion)v; o.Add(F(a.x)); o.Add(F(a.y)); o.Add(F(a.z)); o.Add(F(a.w)); }
		else if (t == typeof(Color)) { var a = (Color)v; o.Add(F(a.r)); o.Add(F(a.g)); o.Add(F(a.b)); o.Add(F(a.a)); }
		else if (typeof(Transform).IsAssignableFrom(t)) {
			var a = (Transform)v;
			Encode(a.localPosition, typeof(Vector3), o);
			Encode(a.localRotation, typeof(Quaternion), o);
			Encode(a.localScale, typeof(Vector3), o);
		} else if (t.IsArray || IsGeneric(t, typeof(List<>))) {
			var list = (IList)v;
			Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			o.Add(list.Count.ToString(Inv));
			foreach (object e in list) Encode(e, et, o);
		} else if (IsGeneric(t, typeof(Dictionary<,>))) {
			var dict = (IDictionary)v;
			Type[] kv = t.GetGenericArguments();
			o.Add(dict.Count.ToString(Inv));
			foreach (DictionaryEntry e in dict) { Encode(e.Key, kv[0], o); Encode(e.Value, kv[1], o); }
		} else throw new NotSupportedException("ES2: cannot save a " + t);
	}

	static bool IsGeneric(Type t, Type def) { return t.IsGenericType && t.GetGenericTypeDefinition() == def; }

	static float P(string[] s, ref int i) { return float.Parse(s[i++], Inv); }

	public static object Decode(Type t, string[] s, ref int i) {
		if (s[i] == null) { i++; return null; }
		if (t == typeof(string)) return s[i++];
		if (t.IsEnum) return Enum.ToObject(t, long.Parse(s[i++], Inv));
		if (t.IsPrimitive) return Convert.ChangeType(s[i++], t, Inv);
		if (t == typeof(Vector2)) return new Vector2(P(s, ref i), P(s, ref i));
		if (t == typeof(Vector3)) return new Vector3(P(s, ref i), P(s, ref i), P(s, ref i));
		if (t == typeof(Quaternion)) return new Quaternion(P(s, ref i), P(s, ref i), P(s, ref i), P(s, ref i));
		if (t == typeof(Color)) return new Color(P(s, ref i), P(s, ref i), P(s, ref i), P(s, ref i));
		int n = int.Parse(s[i++], Inv);
		if (t.IsArray) {
			Array a = Array.CreateInstance(t.GetElementType(), n);
			for (int k = 0; k < n; k++) a.SetValue(Decode(t.GetElementType(), s, ref i), k);
			return a;
		}
		if (IsGeneric(t, typeof(List<>))) {
			var list = (IList)Activator.CreateInstance(t);
			for (int k = 0; k < n; k++) list.Add(Decode(t.GetGenericArguments()[0], s, ref i));
			return list;
		}
		if (IsGeneric(t, typeof(Dictionary<,>))) {
			var dict = (IDictionary)Activator.CreateInstance(t);
			Type[] kv = t.GetGenericArguments();
			for (int k = 0; k < n; k++) {
				object key = Decode(kv[0], s, ref i);
				dict[key] = Decode(kv[1], s, ref i);
			}
			return dict;
		}
		throw new NotSupportedException("ES2: cannot load a " + t);
	}
}
