/*
 * Builds a rectangular frame of four BoxCollider2D strips around the scene area, sized from the
 * camera controller's scene characteristics. Solid strips go on the hard-edge container and
 * trigger strips on the soft-edge container. Creation runs on Start when createOnStart is set, or
 * from the component's context menu, and each run first destroys the box colliders already under
 * the container.
 */
using UnityEngine;
using SOLRETOR.UI;

namespace SOLRETOR {
	public class SpaceBoundary : MonoBehaviour {
		public float hardEdgeOffset = 10f;
		public float hardEdgeSize = 10f;

		public float softEdgeOffset = 1f;
		public float softEdgeSize = 19f;

		public CameraController cameraController;
		public GameObject hardEdgeContainer;
		public GameObject softEdgeContainer;

		public bool createOnStart = false;

		void Start() {
			if (createOnStart) {
				CreateColliders();
			}
		}

		[ContextMenu("(Re)create colliders now")]
		void CreateColliders() {
			DestroyColliders(hardEdgeContainer);

			CreateColliders(hardEdgeContainer, hardEdgeOffset, hardEdgeSize);

			DestroyColliders(softEdgeContainer);

			var colliders = CreateColliders(softEdgeContainer, softEdgeOffset, softEdgeSize);
			foreach (var col in colliders) {
				col.isTrigger = true;
			}
		}

		/// <summary>
		/// Strips surround the rect (0, 0, width, height): each sits edgeOffset outside it and is
		/// edgeSize thick. The horizontal strips extend by offset plus size at both ends to cover
		/// the corners. For example, width 100, offset 10 and size 10 give strips 140 long centered
		/// at x 50, with y centers at -15 and at height + 15.
		/// </summary>
		Collider2D[] CreateColliders(GameObject container, float edgeOffset, float edgeSize) {
			var sc = cameraController.sceneCharacteristics;
			var rect = new Rect(0, 0, sc.width, sc.height);

			// top
			var topCol = container.AddComponent<BoxCollider2D>();
			topCol.offset = new Vector2(rect.x + rect.width * 0.5f, rect.y - edgeOffset - edgeSize * 0.5f);
			topCol.size = new Vector2(rect.width + (edgeSize + edgeOffset) * 2, edgeSize);

			// bottom
			var botCol = container.AddComponent<BoxCollider2D>();
			botCol.offset = new Vector2(topCol.offset.x, rect.y + rect.height + edgeOffset + edgeSize * 0.5f);
			botCol.size = topCol.size;

			// left
			var leftCol = container.AddComponent<BoxCollider2D>();
			leftCol.offset = new Vector2(rect.x - edgeOffset - edgeSize * 0.5f, rect.y + rect.height * 0.5f);
			leftCol.size = new Vector2(edgeSize, rect.height + (edgeSize + edgeOffset) * 2);

			// right
			var rightCol = container.AddComponent<BoxCollider2D>();
			rightCol.offset = new Vector2(rect.x + rect.width + edgeOffset + edgeSize * 0.5f, leftCol.offset.y);
			rightCol.size = leftCol.size;

			return new Collider2D[] { topCol, botCol, leftCol, rightCol };
		}

		void DestroyColliders(GameObject container) {
			var cols = container.GetComponentsInChildren<BoxCollider2D>();
			foreach (var col in cols) {
				// Destroy takes effect at the end of the frame, so the old colliders still exist
				// while the new ones are added.
				Destroy(col);
			}
		}
	}
}
