/*
 * Spawns a random number of point-of-interest prefabs and positions them on the star map. OnEnter
 * seeds Unity's Random from the seed plus the placement value, draws the count, checks it against
 * the prefab pool, then instantiates, optionally stores and places the instances. Placement reads
 * the objects tagged "Star" and "POI" and falls back to Random when the chosen mode has nothing to
 * work with. Most modes rejection-sample positions until one keeps minDistance from stars,
 * existing POIs and earlier instances, giving up after MAX_ITER_COUNT tries.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Random = UnityEngine.Random;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {

[ActionCategory("SOLRETOR")]
[Tooltip("Creates and places POIs on starmap")]
public class CreatePOIs : FsmStateAction {
	/// <summary>
	/// This caps the sampling attempts for each instance; once it is reached, the last sampled
	/// position is used anyway and the instance is counted in the final error log.
	/// </summary>
	const int MAX_ITER_COUNT = 100;

	public enum Placement {
		Random,
		AroundStars,
		OnHighways,
		AroundLeftmostStar,
		AroundRightmostStar,
		OnPOIs
	}

	public FsmInt seed;

	[Tooltip("Number of randomly chosen POIs to be instantiated")]
	public FsmInt minCount, maxCount;
	/// <summary>
	/// Drawn anew in each OnEnter and read by both CheckIfPossible and Create.
	/// </summary>
	int count;

	public FsmBool allowDuplicates;

	[ObjectType(typeof(Placement))]
	public FsmEnum placement;

	[Tooltip("POI parent is normally determined by Placement. If set then this overrides that")]
	public FsmGameObject parentGameObject;

	[Tooltip("If placing around stars, this is from star. If placing randomly, this is from world center")]
	public FsmFloat minRadius;

	[Tooltip("If placing around stars, this is from star. If placing randomly, this is from world center")]
	public FsmFloat maxRadius;

	[Tooltip("Minimum distance from all other stars or POIs")]
	public FsmFloat minDistance;

	[Tooltip("A random selection of POIs indicated by count will be instantiated")]
	[ArrayEditor(VariableType.GameObject)]
	public FsmArray poiPrefabs;

	[UIHint(UIHint.Variable)]
	[ArrayEditor(VariableType.GameObject)]
	public FsmArray storeInstances;


	public override void Reset() {
	}

	public override void OnEnter() {
		Finish();
		// Adding the mode's int value gives different sequences for different modes with the same
		// seed; for example, seed 10 with OnHighways (2) seeds 12.
		Random.InitState(seed.Value + (int)(Placement)placement.Value);
		// The int overload excludes the maximum, so minCount 2 and maxCount 5 yield 2 to 4, and
		// equal bounds yield exactly minCount.
		count = Random.Range(minCount.Value, maxCount.Value);
		// On failure nothing is created and storeInstances is left as it was.
		if(!CheckIfPossible()) {
			return;
		}
		GameObject[] instances = Create();
		if(!storeInstances.IsNone) {
			// These are the same GameObjects that Place moves next.
			storeInstances.Values = instances;
		}
		Place(instances);
	}

	bool CheckIfPossible() {
		if(!allowDuplicates.Value) {
			// Without duplicates each prefab can be used only once, so count cannot exceed the
			// pool size.
			if(count > poiPrefabs.Length) {
				LogError("Requested " + count + " unique POIs, but only " + poiPrefabs.Length + " to choose from");
				return false;
			}
		}
		else {
			// With duplicates any non-empty pool is enough, and a count of 0 passes even with an
			// empty pool.
			if(count > 0 && poiPrefabs.Length <= 0) {
				LogError("Requested " + count + " POIs, but none to choose from");
				return false;
			}
		}
		return true;
	}

	GameObject[] Create() {
		List<int> usedIndices = new List<int>();
		GameObject[] instances = new GameObject[count];
		for(int i = 0; i < count; ++i) {
			int index = Random.Range(0, poiPrefabs.Length);
			if(!allowDuplicates.Value) {
				// This redraw ends because CheckIfPossible guaranteed that count is no larger than
				// the pool, so an unused index always remains.
				while(usedIndices.Contains(index)) {
					index = Random.Range(0, poiPrefabs.Length);
				}
			}
			instances[i] = Object.Instantiate(poiPrefabs.Get(index) as GameObject);
			usedIndices.Add(index);
		}
		return instances;
	}

	void Place(GameObject[] instances) {
		GameObject[] stars = GameObject.FindGameObjectsWithTag("Star");
		GameObject[] pois = GameObject.FindGameObjectsWithTag("POI");
		// A highway needs two distinct stars. The fallback writes to the FSM variable, so later
		// runs also use Random and seed with its offset.
		if((Placement)placement.Value == Placement.OnHighways && stars.Length <= 1 && instances.Length > 0) {
			LogError("No star pairs to place POIs in between, falling back to Random");
			placement.Value = Placement.Random;
		}
		if((Placement)placement.Value == Placement.OnPOIs && pois.Length <= 0 && instances.Length > 0) {
			LogError("No POIs to place POIs on, falling back to Random");
			placement.Value = Placement.Random;
		}
		if((Placement)placement.Value == Placement.AroundStars
			|| (Placement)placement.Value == Placement.AroundLeftmostStar
			|| (Placement)placement.Value == Placement.AroundRightmostStar) {
			if(stars.Length <= 0 && instances.Length > 0) {
				LogError("No stars to place POIs around, falling back to Random");
				placement.Value = Placement.Random;
			}
		}
		// Counts the instances for which no sampled position passed every distance check.
		int exceedIterCountCount = 0;
		switch((Placement)placement.Value) {
			case Placement.AroundStars:
				for(int i = 0; i < instances.Length; ++i) {
					GameObject star;
					Vector2 pos;
					int c = 0;
					// A continue inside do-while jumps to the loop condition, so each rejected
					// sample still increments c.
					do {
						// Each attempt may choose a different star.
						star = stars[Random.Range(0, stars.Length)];
						pos = (Vector2)star.transform.position + InsideCircle(minRadius.Value, maxRadius.Value);
						if(TooClose(stars, stars.Length, pos)) {
							continue;
						}
						if(TooClose(pois, pois.Length, pos)) {
							continue;
						}
						// Only instances 0 to i-1 have been placed. Later ones still sit where
						// they were instantiated, so passing i leaves them out.
						if(TooClose(instances, i, pos)) {
							continue;
						}
						break;
					}
					while(++c < MAX_ITER_COUNT);
					// c reaches MAX_ITER_COUNT only when every attempt was rejected.
					if(c == MAX_ITER_COUNT) {
						++exceedIterCountCount;
					}
					// The position assigned afterwards is in world space, so parenting first does
					// not shift it.
					SetParent(instances[i], star);
					instances[i].transform.position = pos;
					// Runs after the position is set because the orbit radius is derived from the
					// star's offset from the placed POI.
					ShowOrbitIfPossible(instances[i], star);
				}
				break;
			case Placement.OnHighways:
				for(int i = 0; i < instances.Length; ++i) {
					// The start star is fixed for each instance. The end star is picked on the
					// first attempt and kept, so retries vary only t along the same segment.
					Transform start = stars[Random.Range(0, stars.Length)].transform;
					Transform end = null;	// I'm using this null check below, but compiler thinks the variable might be used uninit'ed
					Vector2 pos;
					int c = 0;
					do {
						// This loop needs at least two distinct stars, which the fallback above
						// guarantees.
						while(end == null || start == end) {
							end = stars[Random.Range(0, stars.Length)].transform;
						}
						// t lies in 0..1; for example, 0.25 places the POI a quarter of the way
						// from start to end, and z is dropped in the conversion to Vector2.
						float t = Random.value;
						pos = Vector3.Lerp(start.position, end.position, t);
						if(TooClose(stars, stars.Length, pos)) {
							continue;
						}
						if(TooClose(pois, pois.Length, pos)) {
							continue;
						}
						if(TooClose(instances, i, pos)) {
							continue;
						}
						break;
					}
					while(++c < MAX_ITER_COUNT);
					if(c == MAX_ITER_COUNT) {
						++exceedIterCountCount;
					}
					// Highway POIs are left without a star parent unless parentGameObject
					// overrides this.
					SetParent(instances[i], null);
					instances[i].transform.position = pos;
				}
				break;
			case Placement.AroundLeftmostStar:
			case Placement.AroundRightmostStar:
				// The fallback above guarantees at least one star. The scan compares x only, and
				// ties keep the earlier star.
				GameObject startStar = stars[0];
				for(int i = 1; i < stars.Length; ++i) {
					if((Placement)placement.Value == Placement.AroundLeftmostStar && stars[i].transform.position.x < startStar.transform.position.x) {
						startStar = stars[i];
					}
					if((Placement)placement.Value == Placement.AroundRightmostStar && stars[i].transform.position.x > startStar.transform.position.x) {
						startStar = stars[i];
					}
				}
				for(int i = 0; i < instances.Length; ++i) {
					Vector2 star = startStar.transform.position;
					Vector2 pos;
					int c = 0;
					do {
						pos = star + InsideCircle(minRadius.Value, maxRadius.Value);
						if(TooClose(stars, stars.Length, pos)) {
							continue;
						}
						if(TooClose(pois, pois.Length, pos)) {
							continue;
						}
						if(TooClose(instances, i, pos)) {
							continue;
						}
						break;
					}
					while(++c < MAX_ITER_COUNT);
					if(c == MAX_ITER_COUNT) {
						++exceedIterCountCount;
					}
					SetParent(instances[i], startStar);
					instances[i].transform.position = pos;
					ShowOrbitIfPossible(instances[i], startStar);
				}
				break;
			case Placement.OnPOIs:
				for(int i = 0; i < instances.Length; ++i) {
					// There is no distance check here: each instance sits exactly on a randomly
					// chosen existing POI and becomes its child.
					GameObject poi = pois[Random.Range(0, pois.Length)];
					SetParent(instances[i], poi);
					instances[i].transform.position = poi.transform.position;
				}
				break;
			case Placement.Random:
			default:
				for(int i = 0; i < instances.Length; ++i) {
					Vector2 pos;
					int c = 0;
					do {
						pos = InsideCircle(minRadius.Value, maxRadius.Value);
						// Stretching x by 1.6 turns the ring into an ellipse; with maxRadius 10, x
						// reaches 16 while y stays within 10. Distance checks then use the
						// stretched point.
						pos.x *= 1.6f;
						if(TooClose(stars, stars.Length, pos)) {
							continue;
						}
						if(TooClose(pois, pois.Length, pos)) {
							continue;
						}
						if(TooClose(instances, i, pos)) {
							continue;
						}
						break;
					}
					while(++c < MAX_ITER_COUNT);
					if(c == MAX_ITER_COUNT) {
						++exceedIterCountCount;
					}
					SetParent(instances[i], null);
					instances[i].transform.position = pos;
				}
				break;
		}
		if(exceedIterCountCount > 0) {
			LogError("Couldn't find a point that satisfies minDistance rule for " + exceedIterCountCount + " instances");
		}
	}

	static Vector2 InsideCircle(float minRadius, float maxRadius) {
		// With a non-positive maximum every attempt samples the origin, so all distance retries
		// see the same point.
		if(maxRadius <= 0.0f) {
			Debug.LogWarning("maxRadius=" + maxRadius + " is <=0. Returning Vector2.zero");
			return Vector2.zero;
		}
		// Clamping keeps the sampling ring wide enough to hit; for example, min 10 and max 10
		// become min 9.5.
		if(minRadius > maxRadius * 0.95f) {
			Debug.LogWarning("minRadius=" + minRadius + " is too close to maxRadius=" + maxRadius + ". Adjusting minRadius to " + (maxRadius * 0.95f));
			minRadius = maxRadius * 0.95f;
		}
		Vector3 pos;
		float m;
		do {
			// Samples uniformly inside the full disk and rejects points closer to the centre than
			// minRadius.
			pos = Random.insideUnitCircle * maxRadius;
			m = pos.magnitude;
		}
		while(m < minRadius || m > maxRadius);
		return pos;
	}

	// POIs too close next to each other look weird and needs bigger radius to make it uniqueAround
	bool TooClose(GameObject[] poiPositions, int poiPositionsLength, Vector2 newPoiPos) {
		// Comparing squared lengths avoids square roots. With minDistance 0 nothing is ever too
		// close, because no squared length is below 0.
		float minDist2 = minDistance.Value * minDistance.Value;
		for(int i = 0; i < poiPositionsLength; ++i) {
			Vector2 poiPos = poiPositions[i].transform.position;
			if((poiPos - newPoiPos).sqrMagnitude < minDist2) {
				return true;
			}
		}
		return false;
	}

	void SetParent(GameObject instance, GameObject parent) {
		// A set parentGameObject overrides the parent chosen by placement, and a null parent puts
		// the instance at the scene root.
		if(parentGameObject.Value == null) {
			instance.transform.SetParent(parent == null ? null : parent.transform);
		}
		else {
			instance.transform.SetParent(parentGameObject.Value == null ? null : parentGameObject.Value.transform);
		}
	}

	void ShowOrbitIfPossible(GameObject poi, GameObject star) {
		// Inactive children are included, so a hidden orbit is found and then switched on.
		DrawCircle orbit = poi.GetComponentInChildren<DrawCircle>(true);
		if(orbit != null) {
			Transform orbitTransform = orbit.transform;
			orbit.gameObject.SetActive(true);
			// After this move, localPosition holds the star's offset in the space of the orbit's
			// parent, and its x,y length becomes the radius.
			orbitTransform.position = star.transform.position;
			// Distance from star to POI
			orbit.radius = Mathf.Sqrt(orbitTransform.localPosition.x * orbitTransform.localPosition.x + orbitTransform.localPosition.y * orbitTransform.localPosition.y);
		}
	}
}
}
