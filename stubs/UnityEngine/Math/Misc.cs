// Stand-in for the engine's Gizmos (nothing is drawn), SystemInfo (values from this machine) and Space.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum Space { World, Self }

	public static class Gizmos {
		public static Color color = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class SystemInfo {
		static string ProcLine(string file, string key) {
			try { return File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key)); } catch (Exception) { return null; }
		}
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType {
			get {
				string l = ProcLine("/proc/cpuinfo", "model name");
				return l != null ? l.Substring(l.IndexOf(':') + 1).Trim() : Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "Unknown";
			}
		}
		/// <summary>
		/// This reads only from /proc/meminfo, so it gives 0 wherever that file is missing; Unity
		/// reports the machine's memory on each platform.
		/// </summary>
		public static int systemMemorySize {
			get {
				string l = ProcLine("/proc/meminfo", "MemTotal");
				long kb;
				return l != null && long.TryParse(new string(l.Where(char.IsDigit).ToArray()), out kb) ? (int)(kb / 1024) : 0;
			}
		}
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static int graphicsMemorySize { get { return 0; } }
	}
}
