// Stand-in for the save plug-in (Easy Save 2): ES2, ES2Writer and ES2Reader over the files of ES2Format.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2Writer : IDisposable {
	readonly string fullPath;
	readonly Dictionary<string, string[]> tags;

	ES2Writer(string fullPath) {
		this.fullPath = fullPath;
		tags = File.Exists(fullPath) ? ES2Format.Load(fullPath) : new Dictionary<string, string[]>();
	}

	// Opens the file of the path; tags already in it are kept, written tags replace theirs on Save.
	public static ES2Writer Create(string path) {
		string file, tag;
		ES2Format.Split(path, out file, out tag);
		return new ES2Writer(ES2Format.FullPath(file));
	}

	public void Write<T>(T value, string tag) { tags[tag] = ES2Format.Encode(value, typeof(T)); }
	public void Write<T>(List<T> value, string tag) { tags[tag] = ES2Format.Encode(value, typeof(List<T>)); }

	public void Save() { ES2Format.Store(fullPath, tags); }

	public void Dispose() {}
}

public class ES2Reader : IDisposable {
	readonly string fullPath;
	readonly Dictionary<string, string[]> tags;

	ES2Reader(string fullPath) {
		this.fullPath = fullPath;
		tags = ES2Format.Load(fullPath);
	}

	// Throws FileNotFoundException when the file does not exist.
	public static ES2Reader Create(string path) {
		string file, tag;
		ES2Format.Split(path, out file, out tag);
		return new ES2Reader(ES2Format.FullPath(file));
	}

	public bool TagExists(string tag) { return tags.ContainsKey(tag); }

	object Get(Type t, string tag) {
		string[] tokens;
		if (!tags.TryGetValue(tag, out tokens))
			throw new KeyNotFoundException("ES2: no tag \"" + tag + "\" in " + fullPath);
		int i = 0;
		return ES2Format.Decode(t, tokens, ref i);
	}

	public T Read<T>(string tag) { return (T)Get(typeof(T), tag); }
	public List<T> ReadList<T>(string tag) { return (List<T>)Get(typeof(List<T>), tag); }
	public T[] ReadArray<T>(string tag) { return (T[])Get(typeof(T[]), tag); }
	public Dictionary<TK, TV> ReadDictionary<TK, TV>(string tag) { return (Dictionary<TK, TV>)Get(typeof(Dictionary<TK, TV>), tag); }

	// Applies what Write(transform, tag) saved (localPosition, localRotation, localScale) to the given Transform.
	public void ReadTransform(string tag, Transform target) {
		target.localPosition = Read<Vector3>(tag);
		string[] tokens = tags[tag];
		int i = 3;
		target.localRotation = (Quaternion)ES2Format.Decode(typeof(Quaternion), tokens, ref i);
		target.localScale = (Vector3)ES2Format.Decode(typeof(Vector3), tokens, ref i);
	}

	public void Dispose() {}
}

public static class ES2 {
	// A path without "?tag=" names a file or folder; with it, one tag of a file.
	public static bool Exists(string path) {
		string file, tag;
		ES2Format.Split(path, out file, out tag);
		string full = ES2Format.FullPath(file);
		if (tag == null) return File.Exists(full) || Directory.Exists(full);
		return File.Exists(full) && ES2Format.Load(full).ContainsKey(tag);
	}

	static string TagOf(string path, out string file) {
		string tag;
		ES2Format.Split(path, out file, out tag);
		return tag ?? "";
	}

	public static T Load<T>(string path) {
		string file, tag = TagOf(path, out file);
		return ES2Reader.Create(file).Read<T>(tag);
	}

	public static List<T> LoadList<T>(string path) {
		string file, tag = TagOf(path, out file);
		return ES2Reader.Create(file).ReadList<T>(tag);
	}

	public static void Save<T>(T value, string path) {
		string file, tag = TagOf(path, out file);
		ES2Writer w = ES2Writer.Create(file);
		w.Write(value, tag);
		w.Save();
	}

	public static void Save<T>(List<T> value, string path) {
		string file, tag = TagOf(path, out file);
		ES2Writer w = ES2Writer.Create(file);
		w.Write(value, tag);
		w.Save();
	}

	// Deletes one tag of a file, a file, or a folder ("dir/") with all it holds.
	public static void Delete(string path) {
		string file, tag;
		ES2Format.Split(path, out file, out tag);
		string full = ES2Format.FullPath(file);
		if (tag != null) {
			if (!File.Exists(full)) return;
			var tags = ES2Format.Load(full);
			if (tags.Remove(tag)) ES2Format.Store(full, tags);
		} else if (Directory.Exists(full)) Directory.Delete(full, true);
		else if (File.Exists(full)) File.Delete(full);
	}

	// Empties the persistent data folder.
	public static void DeleteDefaultFolder() {
		string dir = Application.persistentDataPath;
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
	}
}
