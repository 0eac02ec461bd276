// Stand-in for the engine's animator: parameters kept by name (triggers as bools), no states are played.
using System.Collections.Generic;

namespace UnityEngine {
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animator : Behaviour {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public AnimatorUpdateMode updateMode { get; set; }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { int v; ints.TryGetValue(name, out v); return v; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }
		/// <summary>
		/// The trigger stays set, since nothing here consumes it as the engine's transitions would.
		/// </summary>
		public void SetTrigger(string name) { bools[name] = true; }
	}
}
