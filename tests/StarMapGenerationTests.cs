// Job 5, star map generation: a sector generator made with a seed runs the star map actions in a scene's order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HutongGames.PlayMaker;
using QuikGraph;
using QuikGraph.Algorithms;
using SOLRETOR.Generator;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using StandIns;
using UnityEngine;
using Xunit;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Each test builds only the scene objects it needs, then runs the actions under test through
	/// Run or through a machine stepped with Host.Step. Afterwards it checks positions, parents and
	/// machine variables.
	/// </summary>
	public class StarMapGenerationTests : GameTest {
		/// <summary>
		/// These are the numeral suffixes a planet's name may carry after its host star's name. The
		/// planet-name check in Generate accepts any of these ten.
		/// </summary>
		static readonly string[] Roman = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };

		/// <summary>
		/// Makes a tagged object at pos. A machine named like the object is added only when
		/// variables are given, so on an object made without vars, FsmName and Var find no
		/// PlayMakerFSM and would throw.
		/// </summary>
		static GameObject Obj(string name, string tag, Vector2 pos, params NamedVariable[] vars) {
			var go = new GameObject(name) { tag = tag };
			go.transform.position = pos;
			if (vars.Length > 0) {
				var f = FsmBuilder.Add(go, name);
				foreach (var v in vars) f.Variable(v);
			}
			return go;
		}

		/// <summary>
		/// SetParent with worldPositionStays false keeps the new object's local position at zero,
		/// so the child sits exactly at its parent's position.
		/// </summary>
		static GameObject Child(GameObject parent, string name) {
			var c = new GameObject(name);
			c.transform.SetParent(parent.transform, false);
			return c;
		}

		/// <summary>
		/// Registers the object as an asset through Host and returns it, so it can be used inline,
		/// as with the CreatePOIs test prefabs.
		/// </summary>
		static GameObject Asset(GameObject go) { Host.MakeAsset(go); return go; }

		/// <summary>
		/// Wraps objects in an FsmArray, the form the actions take for prefab pools and target
		/// lists.
		/// </summary>
		static FsmArray Arr(params GameObject[] gos) { return new FsmArray { Values = gos }; }

		/// <summary>
		/// A gate is a POI with destination and arrivals variables, and arrivals is set to its own
		/// child. The "line" child carries the LineRendererEndpoints that the LinkWarps test reads
		/// to check a line runs from the gate to its partner.
		/// </summary>
		static GameObject Gate(string name, Vector2 pos) {
			var go = Obj(name, "POI", pos, new FsmGameObject("destination"), new FsmGameObject("arrivals"));
			go.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("arrivals").Value = Child(go, "arrivals");
			var line = Child(go, "line");
			line.AddComponent<LineRenderer>();
			line.AddComponent<LineRendererEndpoints>();
			return go;
		}

		/// <summary>
		/// Forwards to the Run overload that takes a string array, here an empty one.
		/// </summary>
		static PlayMakerFSM Run(params FsmStateAction[] actions) { return Run(new string[0], actions); }

		/// <summary>
		/// Ellipse test x²/a² + y²/b² ≤ 1, with a slack of 0.0001 for float error. For example, (8,
		/// 0) against half sizes 8 and 4.5 gives exactly 1 and counts as inside.
		/// </summary>
		static bool InEllipse(Vector2 p, float halfW, float halfH) {
			return p.x * p.x / (halfW * halfW) + p.y * p.y / (halfH * halfH) <= 1.0001f;
		}

		/// <summary>
		/// Checks every pair once (j starts after i), and the failure message names the two objects
		/// that are too close.
		/// </summary>
		static void AssertApart(IList<GameObject> gos, float min) {
			for (int i = 0; i < gos.Count; i++)
				for (int j = i + 1; j < gos.Count; j++)
					Assert.True(Vector2.Distance(gos[i].transform.position, gos[j].transform.position) >= min, gos[i].name + " near " + gos[j].name);
		}

		/// <summary>
		/// Returns the raw values of the named FsmArray on the object's machine; callers cast them
		/// to GameObject.
		/// </summary>
		static object[] Var(GameObject go, string array) {
			return go.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmArray(array).Values;
		}

		/// <summary>
		/// Reads the machine's "name" string, which the naming actions fill.
		/// </summary>
		static string FsmName(GameObject go) {
			return go.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmString("name").Value;
		}

		// The sector scene: its size, the world rules, the field, the prefabs and a generator prefab whose machine
		// runs the actions in order; the game's machine makes the generator with the seed.
		string Generate(int seed) {
			// A 16 × 9 scene gives the half sizes 8 and 4.5 that the stars' ellipse check uses.
			var sc = new GameObject("Sector").AddComponent<SceneCharacteristics>();
			sc.width = 16;
			sc.height = 9;
			// WorldRules is created under its tag; the warp map check later reads
			// WorldRules.Instance.warpMap from it.
			new GameObject("World rules") { tag = "World rules" }.AddComponent<WorldRules>();
			var fp = new GameObject("Field params").AddComponent<StarmapFieldParams>();
			// The field object is later expected to be scaled to 32 on every axis, matching this
			// map size.
			fp.mapWidth = fp.mapHeight = 32;
			fp.scale = 3;
			// The field object's MeshRenderer is expected to end up with the generated texture as
			// its material's main texture.
			var fieldGo = new GameObject("Field");
			fieldGo.AddComponent<MeshRenderer>();

			// Each star's icon colour channels are expected to fall within rgbMin..rgbMax, 0.4 to
			// 0.9.
			var starPrefab = Obj("Star", "Star", Vector2.zero, new FsmString("name"));
			var star = starPrefab.AddComponent<Star>();
			star.rgbMin = 0.4f;
			star.rgbMax = 0.9f;
			star.starmapIcon = Child(starPrefab, "starmap icon").AddComponent<SpriteRenderer>();
			star.sectorIcon = Child(starPrefab, "sector icon").AddComponent<SpriteRenderer>();
			// Planets have station chance 1, so each one gets a station. Asteroids keep the
			// FsmFloat default of 0 and are marked "wont get fleet", which the station and fleet
			// checks rely on.
			var planet = Obj("Planet", "POI", Vector2.zero, new FsmString("name"), new FsmBool("is planet") { Value = true }, new FsmFloat("station chance") { Value = 1 });
			planet.AddComponent<POI>().starmapOrbitLine = Child(planet, "orbit");
			planet.GetComponent<POI>().starmapOrbitLine.AddComponent<DrawCircle>();
			// The orbit line starts hidden, like the orbit child in the PlacePOIs test.
			planet.GetComponent<POI>().starmapOrbitLine.SetActive(false);
			var asteroids = Obj("Asteroids", "POI", Vector2.zero, new FsmString("name"), new FsmBool("is planet"), new FsmBool("wont get fleet") { Value = true }, new FsmFloat("station chance"));
			// The states refer to these prefabs by index: 3 is the warpgate, 4 the station and 5
			// the fleet.
			GameObject[] prefabs = { starPrefab, planet, asteroids, Gate("Warpgate", Vector2.zero), new GameObject("Station"), new GameObject("Fleet") };
			foreach (var p in prefabs) Asset(p);

			// These variables are shared by the generator's states. The seed is set when the
			// generator is created, and each array is filled by one state and read by later ones
			// and by the checks below.
			var generator = Obj("Sector generator", "Sector generator", Vector2.zero, new FsmInt("seed"), new FsmArray("stars"), new FsmArray("planets"),
				new FsmArray("gates"), new FsmArray("fleets"), new FsmTexture("field"));
			// The states run in this order: seed the random generator; make, place and name 8
			// stars; make 6–9 POIs around the stars, name them and add stations; make 3 gates on
			// the highways and link them; build the field; build the warp map; seat 3 fleets.
			generator.GetComponent<PlayMakerFSM>()
				.State("Seed", new SetRandomSeed { seed = new FsmInt("seed") })
				.State("Stars", new InstantiateFromPool { count = 8, prefabPool = Arr(starPrefab), allowDuplicates = true, storeInstances = new FsmArray("stars") },
					new PlaceStars { POIs = new FsmArray("stars"), sceneCharacteristics = sc, minDistance = 2 },
					new NameStars { starGOs = new FsmArray("stars"), alterGameObjectNameToo = true })
				.State("POIs", new CreatePOIs { seed = new FsmInt("seed"), minCount = 6, maxCount = 10, allowDuplicates = true, placement = (Enum)CreatePOIs.Placement.AroundStars,
						minRadius = 0.8f, maxRadius = 1.5f, minDistance = 0.5f, poiPrefabs = Arr(planet, asteroids), storeInstances = new FsmArray("planets") },
					new NamePOIs { poiGOs = new FsmArray("planets") },
					new AddPrefabsByChance { targets = new FsmArray("planets"), prefabSelection = Arr(prefabs[4]), fsmChanceFloatVarName = "station chance", resetLocalTRS = true })
				.State("Gates", new InstantiateFromPool { count = 3, prefabPool = Arr(prefabs[3]), allowDuplicates = true, storeInstances = new FsmArray("gates") },
					new PlacePOIs { POIs = new FsmArray("gates"), placement = (Enum)PlacePOIs.Placement.OnHighways, minDistance = 0.5f },
					new LinkWarps { seed = new FsmInt("seed") })
				.State("Field", new CreateField { seed = new FsmInt("seed"), fieldParams = fp, storeTexture = new FsmTexture("field"), targetGameObject = fieldGo })
				.State("Warp map", new CreateWarpMap { connectivity = 0.3f })
				.State("Fleets", new InstantiateFromPool { count = 3, prefabPool = Arr(prefabs[5]), allowDuplicates = true, storeInstances = new FsmArray("fleets") },
					new PlaceStarmapFleets { fleets = new FsmArray("fleets"), notOnLeftmostStarPOIs = true })
				.State("Done");
			var states = new[] { "Seed", "Stars", "POIs", "Gates", "Field", "Warp map", "Fleets", "Done" };
			// Each state moves to the next on FINISHED. "Done" has no transition, so the machine
			// stops there, and the test asserts that.
			for (int i = 0; i < states.Length - 1; i++) generator.GetComponent<PlayMakerFSM>().Transition(states[i], "FINISHED", states[i + 1]);
			Asset(generator);
			// The Game machine's only state creates the generator from its prefab with the given
			// seed, which the "Seed" state then applies.
			FsmBuilder.Add(new GameObject("Game"), "Game").State("New sector", new CreateWithSeed { prefab = generator, seed = seed, storeInstance = new FsmGameObject() });
			// The test expects three frames to be enough for the whole chain to reach "Done", and
			// asserts this just below.
			Host.Step(3);

			var gen = GameObject.FindGameObjectWithTag("Sector generator");
			Assert.Equal("Done", gen.GetComponent<PlayMakerFSM>().ActiveStateName);
			var stars = Var(gen, "stars").Cast<GameObject>().ToList();
			Assert.Equal(8, stars.Count);
			AssertApart(stars, 2);
			foreach (var s in stars) {
				// The ellipse half sizes 8 × 4.5 are half of the 16 × 9 scene.
				Assert.True(InEllipse(s.transform.position, 8, 4.5f), s.name);
				Assert.NotEqual("", FsmName(s));
				// With alterGameObjectNameToo, the object name becomes the clone name, a space,
				// and the drawn name.
				Assert.Equal("Star(Clone) " + FsmName(s), s.name);
				var c = s.GetComponent<Star>().starmapIcon.color;
				Assert.Equal(c, s.GetComponent<Star>().sectorIcon.color);
				// Both icons must share one colour, and every channel must lie in the star's
				// 0.4–0.9 range.
				Assert.True(new[] { c.r, c.g, c.b }.All(x => x >= 0.4f && x <= 0.9f), c.ToString());
			}

			var pois = Var(gen, "planets").Cast<GameObject>().ToList();
			// minCount 6 and maxCount 10 give 6 to 9 POIs, because the maximum is excluded, as the
			// CreatePOIs test also checks.
			Assert.InRange(pois.Count, 6, 9);
			var gates = Var(gen, "gates").Cast<GameObject>().ToList();
			// Stars, POIs and gates must all be at least 0.5 apart, the minDistance both POIs and
			// gates use. Stars were already checked against 2.
			AssertApart(stars.Concat(pois).Concat(gates).ToList(), 0.5f);
			foreach (var p in pois) {
				// AroundStars placement parents each POI to a star, 0.8 to 1.5 from it.
				var host = p.transform.parent.gameObject;
				Assert.True(stars.Contains(host));
				Assert.InRange(Vector2.Distance(p.transform.position, host.transform.position), 0.8f, 1.5f);
				// The kind is read from the clone name. Planets take their star's name plus a
				// numeral, and asteroids keep an empty name.
				bool isPlanet = p.name.StartsWith("Planet");
				if (isPlanet) Assert.True(Roman.Any(r => FsmName(p) == FsmName(host) + " " + r), FsmName(p));
				else Assert.Equal("", FsmName(p));
				// Station chances of 1 and 0 give exactly one station on each planet and none on
				// asteroids. resetLocalTRS leaves the station at the planet's local origin.
				var children = p.transform.Cast<Transform>().Where(t => t.name == "Station(Clone)").ToList();
				Assert.Equal(isPlanet ? 1 : 0, children.Count);
				if (isPlanet) Assert.Equal(Vector3.zero, children[0].localPosition);
			}
			// With three gates, one pair is linked and the odd gate keeps a null destination.
			Assert.Equal(2, gates.Count(o => o.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("destination").Value != null));

			var field = (Texture2D)gen.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmTexture("field").Value;
			Assert.Same(field, fieldGo.GetComponent<MeshRenderer>().material.mainTexture);
			Assert.Equal(new Vector3(32, 32, 32), fieldGo.transform.localScale);
			var pixels = field.GetPixels();
			// The texture must hold both fully opaque and fully clear pixels, so the field is not
			// uniform.
			Assert.True(pixels.Any(c => c.a == 1) && pixels.Any(c => c.a == 0));

			var g = WorldRules.Instance.warpMap;
			// GameObjects have no natural order, so both sequences are sorted by instance id; this
			// checks that the vertices are exactly the stars, whatever order they were added in.
			Assert.Equal(stars.OrderBy(s => s.GetInstanceID()), g.Vertices.OrderBy(s => s.GetInstanceID()));
			// A single connected component means every star can reach every other one.
			Assert.Equal(1, g.ConnectedComponents(new Dictionary<GameObject, int>()));

			var leftmost = stars.OrderBy(s => s.transform.position.x).First().transform;
			// A fleet's seat is the object it is parented to.
			var seats = Var(gen, "fleets").Cast<GameObject>().Select(f => f.transform.parent).ToList();
			// Three distinct seats means no POI holds two fleets.
			Assert.Equal(3, seats.Distinct().Count());
			// Seats must be POIs, not asteroids ("wont get fleet"), and not bodies orbiting the
			// leftmost star (notOnLeftmostStarPOIs).
			Assert.All(seats, t => Assert.True(t.CompareTag("POI") && !t.name.StartsWith("Asteroids") && t.parent != leftmost));

			// Builds a fingerprint of the whole map: star names, positions and colours; POI and
			// gate names and positions; every pixel's alpha and red; warp edges; fleet seats. Two
			// runs with the same seed must produce equal strings.
			var map = new StringBuilder();
			foreach (var s in stars) map.Append(FsmName(s)).Append(s.transform.position).Append(s.GetComponent<Star>().starmapIcon.color);
			// When the "name" value is null, the object name is used instead.
			foreach (var p in pois.Concat(gates)) map.Append(FsmName(p) ?? p.name).Append(p.transform.position);
			foreach (var c in pixels) map.Append(c.a).Append(c.r);
			// Edges are written as indices into the stars list, so the string does not depend on
			// instance ids that change between runs.
			foreach (var e in g.Edges) map.Append(stars.IndexOf(e.Source)).Append('-').Append(stars.IndexOf(e.Target)).Append(' ');
			foreach (var t in seats) map.Append(t.position);
			return map.ToString();
		}

		[Fact]
		public void SameSeedGivesSameMapAndAnotherSeedAnother() {
			var first = Generate(7);
			// Each Generate builds a whole scene, so Host.Reset runs between generations before
			// the next one is compared.
			Host.Reset();
			Assert.Equal(first, Generate(7));
			Host.Reset();
			Assert.NotEqual(first, Generate(8));
		}

		// Stars at (-6,0), (0,3), (5,-1), a POI at (2,2); two markers are placed by the mode, 1..2 from their centre, 0.5 apart.
		[Theory]
		[InlineData(PlacePOIs.Placement.Random)]
		[InlineData(PlacePOIs.Placement.AroundStars)]
		[InlineData(PlacePOIs.Placement.OnHighways)]
		[InlineData(PlacePOIs.Placement.AroundLeftmostStar)]
		[InlineData(PlacePOIs.Placement.AroundRightmostStar)]
		[InlineData(PlacePOIs.Placement.OnPOIs)]
		[InlineData(PlacePOIs.Placement.OnStars)]
		public void PlacePOIsPlacesByEachMode(PlacePOIs.Placement mode) {
			// A fixed random seed makes the placement the same on every run of each mode.
			UnityEngine.Random.InitState(3);
			// The stars are bare tagged objects with no machine; PlacePOIs is expected to find
			// them by tag.
			var stars = new[] { new Vector2(-6, 0), new Vector2(0, 3), new Vector2(5, -1) }.Select(p => Obj("Star", "Star", p)).ToList();
			var poi = Obj("Station", "POI", new Vector2(2, 2));
			// Both markers start at (9, 9), away from every star and the POI, so a marker left
			// unmoved would fail the mode checks.
			var markers = new[] { Obj("Marker", "Untagged", new Vector2(9, 9)), Obj("Marker", "Untagged", new Vector2(9, 9)) };
			// Only the first marker has an orbit child; its activation and radius are checked
			// after the switch.
			var orbit = Child(markers[0], "orbit").AddComponent<DrawCircle>();
			orbit.gameObject.SetActive(false);
			Run(new PlacePOIs { POIs = Arr(markers), placement = (Enum)mode, minRadius = 1, maxRadius = 2, minDistance = 0.5f });

			// OnPOIs and OnStars put markers exactly on a host, so the spacing rule cannot hold
			// there.
			bool spaced = mode != PlacePOIs.Placement.OnPOIs && mode != PlacePOIs.Placement.OnStars;
			if (spaced) AssertApart(stars.Concat(markers).Concat(new[] { poi }).ToList(), 0.5f);
			foreach (var m in markers) {
				Vector2 pos = m.transform.position;
				var parent = m.transform.parent == null ? null : m.transform.parent.gameObject;
				switch (mode) {
					case PlacePOIs.Placement.Random:
						Assert.Null(parent);
						// Random placement must land in a ring: inside the 3.2 × 2 ellipse but
						// outside the 1.6 × 1 one. Scaling by 0.9999 keeps points just past the
						// inner ellipse from counting as inside it.
						Assert.True(InEllipse(pos, 3.2f, 2) && !InEllipse(pos * 0.9999f, 1.6f, 1));
						break;
					case PlacePOIs.Placement.OnHighways:
						Assert.Null(parent);
						// A point lies on the segment between two stars when |ap| + |pb| − |ab| ≈
						// 0. For example, the midpoint (−3, 1.5) of (−6, 0) and (0, 3) gives 3.354
						// + 3.354 − 6.708 = 0.
						Assert.True(stars.Any(a => stars.Any(b => a != b && Mathf.Abs(Vector2.Distance(a.transform.position, pos)
							+ Vector2.Distance(pos, b.transform.position) - Vector2.Distance(a.transform.position, b.transform.position)) < 1e-3f)));
						break;
					case PlacePOIs.Placement.OnPOIs:
						Assert.Same(poi, parent);
						Assert.Equal((Vector2)poi.transform.position, pos);
						break;
					case PlacePOIs.Placement.OnStars:
						Assert.True(stars.Contains(parent));
						Assert.Equal((Vector2)parent.transform.position, pos);
						break;
					default:
						// The Leftmost and Rightmost modes must use (−6, 0) and (5, −1).
						// AroundStars may use any star, so the marker's own parent is taken as its
						// host.
						var host = mode == PlacePOIs.Placement.AroundLeftmostStar ? stars[0] : mode == PlacePOIs.Placement.AroundRightmostStar ? stars[2] : parent;
						Assert.Same(host, parent);
						Assert.True(stars.Contains(host));
						// The distance must lie within minRadius..maxRadius, here 1 to 2.
						Assert.InRange(Vector2.Distance(host.transform.position, pos), 1, 2);
						break;
				}
			}
			// The orbit line turns on only in the three Around modes, and its radius must equal
			// the marker's distance from its parent to 3 decimals.
			bool orbits = mode == PlacePOIs.Placement.AroundStars || mode == PlacePOIs.Placement.AroundLeftmostStar || mode == PlacePOIs.Placement.AroundRightmostStar;
			Assert.Equal(orbits, orbit.gameObject.activeSelf);
			if (orbits) Assert.Equal(Vector2.Distance(markers[0].transform.position, markers[0].transform.parent.position), orbit.radius, 3);
		}

		// With no star pair OnHighways falls back to Random, and the machine's mode stays Random afterwards.
		[Fact]
		public void PlacePOIsFallsBackToRandomWithoutStarPair() {
			// A single star far off gives no pair of stars to build a highway from.
			Obj("Star", "Star", new Vector2(20, 20));
			var marker = Obj("Marker", "Untagged", new Vector2(9, 9));
			// The mode is passed as an FsmEnum so the test can read back the Random value the
			// action writes into it.
			var mode = new FsmEnum { Value = PlacePOIs.Placement.OnHighways };
			Run(new PlacePOIs { POIs = Arr(marker), placement = mode, maxRadius = 2 });
			Assert.Equal(PlacePOIs.Placement.Random, (PlacePOIs.Placement)mode.Value);
			Assert.Null(marker.transform.parent);
			// The same outer ellipse as Random mode in the theory above.
			Assert.True(InEllipse(marker.transform.position, 3.2f, 2));
		}

		// New stars (tagged, still at the origin) keep the minimum distance from each other, older stars and POIs,
		// inside the scene's ellipse; when the rule can't be met they are still placed.
		[Fact]
		public void PlaceStarsKeepsMinimumDistanceInsideTheScene() {
			var sc = new GameObject("Sector").AddComponent<SceneCharacteristics>();
			// A 20 × 10 scene gives the 10 × 5 half sizes checked below.
			sc.width = 20;
			sc.height = 10;
			// This existing star and POI are already placed; the new stars must keep 1.5 away from
			// them as well.
			var old = new List<GameObject> { Obj("Old star", "Star", new Vector2(-4, 0)), Obj("POI", "POI", new Vector2(3, 1)) };
			var map = new GameObject("Starmap");
			// Fifteen new stars all start at the origin.
			var stars = Enumerable.Range(0, 15).Select(i => Obj("Star", "Star", Vector2.zero)).ToList();
			// parentGameObject puts every placed star under the map object.
			Run(new PlaceStars { POIs = Arr(stars.ToArray()), sceneCharacteristics = sc, minDistance = 1.5f, parentGameObject = map });
			AssertApart(stars.Concat(old).ToList(), 1.5f);
			Assert.All(stars, s => Assert.True(InEllipse(s.transform.position, 10, 5) && s.transform.parent == map.transform));

			// A minimum distance of 100 cannot be met in a 20 × 10 scene; the stars are still
			// expected inside the ellipse. Without parentGameObject, their parent stays null.
			var crowded = new[] { Obj("Star", "Star", new Vector2(50, 50)), Obj("Star", "Star", new Vector2(50, 50)) };
			Run(new PlaceStars { POIs = Arr(crowded), sceneCharacteristics = sc, minDistance = 100 });
			Assert.All(crowded, s => Assert.True(InEllipse(s.transform.position, 10, 5) && s.transform.parent == null));
		}

		// The count is drawn from [min, max), unique prefabs unless duplicates are allowed, the same seed draws the same;
		// more unique POIs than prefabs are refused.
		[Fact]
		public void CreatePOIsDrawsCountAndUniquePrefabsFromTheSeed() {
			// Four prefabs with distinct names, so duplicates can be spotted by name.
			var prefabs = new[] { "A", "B", "C", "D" }.Select(n => Asset(Obj(n, "POI", Vector2.zero))).ToArray();
			// Each call runs CreatePOIs with seed 5 and returns the instances it stored.
			Func<int, int, object[]> create = (min, max) => {
				var store = new FsmArray();
				Run(new CreatePOIs { seed = 5, minCount = min, maxCount = max, placement = (Enum)CreatePOIs.Placement.Random, maxRadius = 5, poiPrefabs = Arr(prefabs), storeInstances = store });
				return store.Values;
			};
			var first = create(3, 5).Cast<GameObject>().Select(g => g.name).ToList();
			// [3, 5) allows only 3 or 4 POIs.
			Assert.InRange(first.Count, 3, 4);
			Assert.Equal(first.Count, first.Distinct().Count());
			// The same seed must draw the same prefabs in the same order.
			Assert.Equal(first, create(3, 5).Cast<GameObject>().Select(g => g.name));
			int before = GameObject.FindGameObjectsWithTag("POI").Length;
			// Five unique POIs from four prefabs are refused: the store stays empty, and the POI
			// tag count shows that nothing was instantiated.
			Assert.Empty(create(5, 5));
			Assert.Equal(before, GameObject.FindGameObjectsWithTag("POI").Length);
		}

		// Five gates: two pairs linked both ways (destination = the other's arrivals, line from self to the other), one left
		// alone; a POI not named Warpgate is not linked.
		[Fact]
		public void LinkWarpsPairsGatesBothWaysAndLeavesTheOddOneAlone() {
			// Five gates at x = 0..4 give two pairs and one gate left over.
			var gates = Enumerable.Range(0, 5).Select(i => Gate("Warpgate " + i, new Vector2(i, 0))).ToList();
			// This object has the same gate variables but a different name, so only the name keeps
			// it out of the linking.
			var other = Gate("Wreck", Vector2.zero);
			Run(new LinkWarps { seed = 11 });
			Func<GameObject, string, GameObject> v = (go, n) => go.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject(n).Value;
			var linked = gates.Where(gt => v(gt, "destination") != null).ToList();
			Assert.Equal(4, linked.Count);
			foreach (var gt in linked) {
				// The partner is the gate whose arrivals is this gate's destination; Single also
				// fails if two gates match.
				var partner = gates.Single(o => v(o, "arrivals") == v(gt, "destination"));
				Assert.NotSame(gt, partner);
				// The link must hold both ways.
				Assert.Same(v(gt, "arrivals"), v(partner, "destination"));
				var line = gt.GetComponentInChildren<LineRendererEndpoints>();
				// The gate's line must run from the gate itself to its partner.
				Assert.Same(gt, line.start);
				Assert.Same(partner, line.end);
			}
			Assert.Null(v(other, "destination"));
		}

		// One fleet a POI, none on a POI that won't get one; a fleet left over stays put and sends the event.
		[Fact]
		public void PlaceStarmapFleetsSendsEventWhenPOIsRunOut() {
			// The planet is the only POI that can take a fleet; the nebula is marked "wont get
			// fleet".
			var free = Obj("Planet", "POI", new Vector2(3, 0));
			Obj("Nebula", "POI", new Vector2(-3, 0), new FsmBool("wont get fleet") { Value = true });
			var fleets = new[] { new GameObject("Fleet 1"), new GameObject("Fleet 2") };
			// Fleet 1 starts at (7, 7), so moving it onto the planet's position shows up in the
			// check below.
			fleets[0].transform.position = new Vector3(7, 7, 0);
			var f = FsmBuilder.Add(new GameObject("Generator"), "Generator")
				.State("Fleets", new PlaceStarmapFleets { fleets = Arr(fleets), tooManyFleetsEvent = FsmEvent.GetFsmEvent("too many") })
				.State("Too many").Transition("Fleets", "too many", "Too many");
			// One frame runs the action; the leftover fleet fires "too many" and moves the machine
			// to "Too many".
			Host.Step();
			Assert.Equal("Too many", f.ActiveStateName);
			Assert.Same(free.transform, fleets[0].transform.parent);
			Assert.Equal(free.transform.position, fleets[0].transform.position);
			// Fleet 2 finds no free POI, so it keeps no parent.
			Assert.Null(fleets[1].transform.parent);
		}

		// The names halve two gods' names, the last god (Nemesis: "Nem...", "...sis") included.
		[Fact]
		public void RandomNamesDrawOnEveryGodIncludingTheLast() {
			var name = new FsmString();
			Run(new GenerateRandomName { storeName = name });
			Assert.NotEqual("", name.Value);
			// Seed 1 fixes the draw; among these 500 names, the last god must show up as a first
			// or second half.
			UnityEngine.Random.InitState(1);
			var names = Enumerable.Range(0, 500).Select(i => GenerateRandomName.Gen()).ToList();
			Assert.All(names, n => Assert.NotEqual("", n));
			Assert.True(names.Any(n => n.StartsWith("Nem") || n.EndsWith("sis")));
		}

		// Three clusters far apart with nearest-neighbour links only; the map joins them, reusing the rules' graph.
		[Fact]
		public void CreateWarpMapLetsEveryStarReachEveryOtherAcrossClusters() {
			// The rules start with their own graph holding a stray vertex, to check that the
			// action reuses and refills it.
			var rules = new GameObject("World rules") { tag = "World rules" }.AddComponent<WorldRules>();
			// The false argument disallows parallel edges in the QuikGraph graph.
			var old = rules.warpMap = new UndirectedGraph<GameObject, Edge<GameObject>>(false);
			old.AddVertex(new GameObject("Gone"));
			// Three clusters sit about 80 units apart, near (−40, 0), (40, 0) and (0, 40). With
			// connectivity 0 only the joining links can bridge them.
			var stars = new[] { new Vector2(-40, 0), new Vector2(-41, 1), new Vector2(-39, 1), new Vector2(40, 0), new Vector2(41, 1),
				new Vector2(39, 1), new Vector2(0, 40), new Vector2(1, 41) }.Select(p => Obj("Star", "Star", p)).ToList();
			Run(new CreateWarpMap { connectivity = 0 });
			var g = rules.warpMap;
			// The graph must be the same instance, and a vertex count equal to the star count
			// shows the stray vertex was removed.
			Assert.Same(old, g);
			Assert.Equal(stars.Count, g.VertexCount);
			foreach (var a in stars) {
				// Dijkstra with unit weights from each star; paths(b) returns false when b cannot
				// be reached.
				var paths = g.ShortestPathsDijkstra(e => 1, a);
				foreach (var b in stars) {
					IEnumerable<Edge<GameObject>> path;
					Assert.True(a == b || paths(b, out path), a.transform.position + " to " + b.transform.position);
				}
			}
		}
	}
}
