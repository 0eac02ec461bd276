// Stand-in for the engine's renderers (sprite, mesh, line): enabled state, materials, sorting and line points kept.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		Material shared;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return shared; } set { shared = value; } }

		// Reading gives this renderer its own copy of the shared material, once.
		public Material material {
			get {
				if (shared == null || shared.owner != this) {
					shared = shared == null ? new Material(Shader.Find("Default")) : new Material(shared) { name = shared.name + " (Instance)" };
					shared.owner = this;
				}
				return shared;
			}
			set { shared = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer {
		Vector3[] points = { Vector3.zero, new Vector3(0, 0, 1) };

		public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
		public float widthMultiplier { get; set; } = 1f;

		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
		// Sets at most positionCount points, as the engine does.
		public void SetPositions(Vector3[] positions) { Array.Copy(positions, points, Math.Min(positions.Length, points.Length)); }
	}
}
