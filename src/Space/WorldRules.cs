/*
 * Holds world-wide settings and the warp graph, and scales values by position using modifier
 * fields. Each effect method passes a base value to CombineFieldEffects. That method gathers the
 * material of every object tagged "Modifier field", samples one color channel of each field
 * texture at the position, maps it to -1..1, and combines the summed delta with the base value as
 * set by a per-effect CombinerOp and scaler. Save writes the warp graph as object paths, two per
 * edge, and Load rebuilds it by finding those objects in the scene.
 */
using UnityEngine;
using System.Linq;
using QuikGraph;
using System.Collections.Generic;

namespace SOLRETOR.Space {

	public class WorldRules : MonoBehaviour, IPrimaryLoadSave {
		public enum CombinerOp {
			NoEffect, DeltaPercentage, AbsolutePercentage, AbsoluteValues, OverrideToZero, OverrideToScaler,
		}
		
		// modding support

		[SerializeField]
		#pragma warning disable 0414
		bool isSaveable = true;
		// IPrimaryLoadSave
		public bool IsSaveable { get { return isSaveable; } }

		/// <summary>
		/// Cached after the first successful lookup by tag. While no tagged object with this
		/// component exists it returns null and tries again on each call.
		/// </summary>
		static WorldRules instance;
		public static WorldRules Instance {
			get {
				if (instance == null) {
					var go = GameObject.FindGameObjectWithTag("World rules");
					if (go != null) {
						instance = go.GetComponent<WorldRules>();
					}
				}
				return instance;
			}
		}
		/// <summary>
		/// Rebuilds the material cache only when the sum of field instance IDs changes or no cache
		/// exists yet; for example, IDs 120 and -40 give hash 80. Reading Renderer.material gives
		/// each field its own material instance.
		/// </summary>
		public void LocateFields() {
			var fields = GameObject.FindGameObjectsWithTag("Modifier field");
			var newHash = 0;
			for (var i = 0; i < fields.Length; i++) {
				newHash += fields[i].GetInstanceID();
			}

			if (lastFieldsHash != newHash || fieldMaterials == null) {
				// update
				fieldMaterials = new Material[fields.Length];
				for (var i = 0; i < fields.Length; i++) {
					fieldMaterials[i] = fields[i].GetComponent<Renderer>().material;
				}
				// update hash
				lastFieldsHash = newHash;
			}
		}

		#region Effect combiners

		[SerializeField]
		CombinerOp asteroidHitChanceCombinerOp = CombinerOp.AbsolutePercentage;
		[SerializeField]
		float asteroidHitChanceScaler = 1;
		/// <summary>
		/// Adds the total rigidbody mass of asteroid colliders at the point to the red-channel
		/// field result. With the default AbsolutePercentage and no fields, the field part is 0, so
		/// only the mass remains.
		/// </summary>
		public float AsteroidDensityAt(Vector3 pos, float baseValue) {
			var colliders = Physics2D.OverlapPointAll(pos, LayerMask.GetMask("Asteroids"));

			var totalMass = 0f;
			foreach (var col in colliders) {
				totalMass += col.attachedRigidbody.mass;
			}

			var r = CombineFieldEffects(pos, baseValue, asteroidHitChanceCombinerOp, asteroidHitChanceScaler, useR: 1, useG: 0, useB: 0, useA: 0);
			return totalMass + r;
		}

		[SerializeField]
		CombinerOp radarRangeCombinerOp = CombinerOp.DeltaPercentage;
		[SerializeField]
		float radarRangeScaler = 1;
		public float RadarRangeMultiplier(Vector3 pos, float baseValue) {
			return CombineFieldEffects(pos, baseValue, radarRangeCombinerOp, radarRangeScaler, useR: 0, useG: 1, useB: 0, useA: 0);
		}
		
		[SerializeField]
		CombinerOp metersPerFuelCombinerOp = CombinerOp.DeltaPercentage;
		[SerializeField]
		float metersPerFuelScaler = 1;
		public float FuelConsumptionMultiplier(Vector3 pos, float baseValue) {
			return CombineFieldEffects(pos, baseValue, metersPerFuelCombinerOp, metersPerFuelScaler, useR: 0, useG: 0, useB: 1, useA: 0);
		}

		/// <summary>
		/// The three override ops return before any field is read. The use weights pick the
		/// channels: useR 1 with red 0.75 gives 0.75, which maps to 0.5. A channel value of 0.5 is
		/// neutral and contributes nothing.
		/// </summary>
		float CombineFieldEffects(Vector3 pos, float baseValue, CombinerOp combinerOp, float scaler, float useR, float useG, float useB, float useA) {
			if (combinerOp == CombinerOp.NoEffect) {
				return baseValue;
			}
			if (combinerOp == CombinerOp.OverrideToZero) {
				return 0;
			}
			if (combinerOp == CombinerOp.OverrideToScaler) {
				return scaler;
			}
			
			float totalDelta = 0f;
			// Refreshes fieldMaterials first, since fields may have been added or removed since
			// the last call.
			LocateFields();
			foreach (var fieldMaterial in fieldMaterials) {
				if (fieldMaterial == null || fieldMaterial.mainTexture == null) {
					continue;
				}
				var fieldTexture = fieldMaterial.mainTexture as Texture2D;
				var col = SampleStarmapFieldMap(pos, fieldTexture);
				var delta = col.r * useR + col.g * useG + col.b * useB + col.a * useA;
				delta = delta * 2f - 1f; // -1..1
				// Values within 0.01 of zero count as exactly zero, so near-neutral texels don't
				// nudge results.
				if (delta < 0.01f && delta > -0.01f) {
					delta = 0f; // snap
				}
				totalDelta += delta;
			}
			
			switch (combinerOp) {
				case CombinerOp.DeltaPercentage:
					// Base 100, scaler 1 and delta 0.5 give 150; a delta of -1.5 clamps the factor
					// to 0 instead of going negative.
					return baseValue * Mathf.Max(0, 1 + totalDelta * scaler);
				case CombinerOp.AbsolutePercentage:
					// Delta 0.5 gives 50, and neutral or absent fields give 0, not the base value.
					return baseValue * Mathf.Max(0, totalDelta * scaler);
				case CombinerOp.AbsoluteValues:
					// Adds the scaled delta directly: base 100, scaler 1 and delta 0.5 give 100.5.
					return baseValue + totalDelta * scaler;
			}
			
			return baseValue;
		}

		Material[] fieldMaterials;
		int lastFieldsHash = 0;

		Color SampleStarmapFieldMap(Vector3 pos, Texture2D fieldTexture) {
			// Maps world units to texture pixels with the texture centered on the origin: width
			// 200 and pos.x 50 give (50 + 100) / 200 = 0.75. Positions beyond the texture fall
			// outside 0..1 and follow the texture's wrap mode.
			var x = (pos.x + fieldTexture.width * 0.5f) / fieldTexture.width;
			var y = (pos.y + fieldTexture.height * 0.5f) / fieldTexture.height;

			return fieldTexture.GetPixelBilinear(x, y);
		}

		#endregion Effect combiners

		/// <summary>
		/// Undirected graph of warp links between scene objects; Load replaces it wholesale.
		/// </summary>
		public UndirectedGraph<GameObject, Edge<GameObject>> warpMap;

		public int fuelPerRepairHp;
		public int organicsPerRepairHp;
		public int explosivesPerRepairHp;
		public int exoticsPerRepairHp;
		public int syntheticsPerRepairHp;
		public int metalsPerRepairHp = 1;

		// weapons
		[Range(0.1f, 10)]
		public float weaponCritChanceMultiplier = 1f;
		[Range(0.1f, 10)]
		public float weaponAccuracyMultiplier = 1f;

		// officers skills
		[Range(0.01f, 1)]
		public float unhappynessSkillMultiplier = 0.5f;

		#region Save & Load methods

		/// <summary>
		/// Writes nothing and returns false when isSaveable is off.
		/// </summary>
		public bool Save(string filePrefix) {
			if (!IsSaveable) {
				// modded game ... do not save anything
				return false;
			}

			using (var writer = ES2Writer.Create(filePrefix + ".txt")) {
				// Only vertices that touch an edge are written, so vertices without edges do not
				// come back on load.
				var serializableMap = ConvertToSerializable(warpMap);
				writer.Write(serializableMap, "warpMapPaths");

				writer.Save();
			}

			return true;
		}

		/// <summary>
		/// If conversion fails, warpMap becomes null.
		/// </summary>
		public void Load(string filePrefix, IPrefabFinder lf) {
			using (var reader = ES2Reader.Create(filePrefix + ".txt")) {
				var serializableMap = reader.ReadList<string>("warpMapPaths");

				warpMap = ConvertFromSerializable(serializableMap);
			}
		}

		public void Link(GoLinkerParams p) { }

		/// <summary>
		/// Each edge becomes two consecutive entries, the source path then the target path, from
		/// TransformUtil.GetPath with a null root.
		/// </summary>
		static List<string> ConvertToSerializable(UndirectedGraph<GameObject, Edge<GameObject>> g) {
			var list = new List<string>();
			foreach (var edge in g.Edges) {
				list.Add(TransformUtil.GetPath(edge.Source.transform, null));
				list.Add(TransformUtil.GetPath(edge.Target.transform, null));
			}
			return list;
		}

		/// <summary>
		/// An odd length, or any path GameObject.Find can't resolve, makes the whole result null.
		/// For example, [A, B, B, C] gives distinct vertices A, B and C, and edges A-B and B-C.
		/// </summary>
		static UndirectedGraph<GameObject, Edge<GameObject>> ConvertFromSerializable(List<string> list) {
			if (list.Count % 2 != 0) {
				Debug.LogError("Can't convert List<string> to graph, length is not even (" + list.Count + ")");
				return null;
			}

			var graph = new UndirectedGraph<GameObject, Edge<GameObject>>();
			// Distinct keeps first-occurrence order, so an index into distinctList matches the
			// same index in vertexList.
			var distinctList = new List<string>(list.Distinct());
			var vertexList = new List<GameObject>();
			foreach (var vertexUniquePath in distinctList) {
				var v = GameObject.Find(vertexUniquePath);
				if (v == null) {
					Debug.LogError("Can't find graph vertex " + vertexUniquePath);
					return null;
				}

				vertexList.Add(v);
			}
			graph.AddVertexRange(vertexList);

			for (int i = 0; i < list.Count; i += 2) {
				var s1 = list[i];
				var s2 = list[i + 1];

				// IndexOf always finds the path here, since every entry of list is in
				// distinctList.
				var i1 = distinctList.IndexOf(s1);
				var i2 = distinctList.IndexOf(s2);

				var v1 = vertexList[i1];
				var v2 = vertexList[i2];

				graph.AddEdge(new Edge<GameObject>(v1, v2));
			}

			return graph;
		}

		#endregion Save & Load methods
	}
}
