// Stand-in for the engine's materials, shaders, fonts, world text and immediate-mode drawing (GL, GUI): values kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		internal static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// A placeholder named after the asked name, the same one each time.
		public static Shader Find(string name) {
			Shader s;
			// Any name gives a shader here, even one that no shader has, unlike the engine, whose
			// Shader.Find returns null for a name it cannot find.
			if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object {
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Renderer owner;

		public Material(Shader shader) { this.shader = shader; mainTextureScale = Vector2.one; }
		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Shader shader { get; set; }
		public Vector2 mainTextureScale { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : Color.white; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
		public bool SetPass(int pass) { return true; }
	}

	public class Font : Object { }

	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public static class GL {
		public const int LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}

	public static class GUI {
		public static void Label(Rect position, string text) { }
	}
}
