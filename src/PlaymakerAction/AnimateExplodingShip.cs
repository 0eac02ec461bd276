/*
 * Plays a timed ship-destruction sequence on the owner object, driven by a timer that OnUpdate
 * advances each frame. OnEnter resolves the GameObject and its Ship, caches the child damage
 * visualizers and resets the one-shot flags and the timer. Each update compares the timer against
 * configured windows: it spawns the large explosion once, switches to the exterior view once,
 * ramps the damage shaders, and spawns random module explosions. When the timer reaches
 * totalDuration, it raises doneEvent and finishes.
 */
using HutongGames.PlayMaker;
using System;
using System.Linq;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class AnimateExplodingShip : FsmStateAction {
		public FsmOwnerDefault gameObject;
		public FsmBool destroyCrew;
		public FsmGameObject shipExplosionPrefab;
		public FsmEvent doneEvent;
		public FsmFloat shipExplosionStartTime = new FsmFloat() { Value = 1f };
		public FsmFloat moduleExplosionsStartTime = new FsmFloat() { Value = 0f };
		public FsmFloat moduleExplosionsDuration = new FsmFloat() { Value = 2f };
		public FsmFloat avgModuleExplosionsPerSecond = new FsmFloat() { Value = 5f };
		public FsmFloat switchToExteriorTime = new FsmFloat() { Value = 0.5f };
		public FsmFloat shaderUpdateStartTime = new FsmFloat() { Value = 0f };
		public FsmFloat shaderUpdateDuration = new FsmFloat() { Value = 2f };
		public FsmFloat totalDuration = new FsmFloat() { Value = 2f };

		/// <summary>
		/// These flags keep the large explosion and the exterior switch to once per state entry,
		/// and OnEnter clears them so the sequence can replay.
		/// </summary>
		private bool shipExplosionStarted = false;
		private bool switchToExteriorDone = false;
		private GameObject go;
		private Ship ship;
		private ShipDamageVisualizer[] dmgVisualizers;
		private float timer;

		public override void OnEnter() {
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			ship = go != null ? go.GetComponent<Ship>() : null;
			// When the owner or its Ship is missing, the action finishes at once and the sequence
			// never starts.
			if (go == null || ship == null) {
				Finish();
				return;
			}
			dmgVisualizers = go.GetComponentsInChildren<ShipDamageVisualizer>();
			shipExplosionStarted = false;
			switchToExteriorDone = false;
			timer = 0;
		}

		public override void OnUpdate() {
			if (shipExplosionPrefab.Value != null && timer >= shipExplosionStartTime.Value && !shipExplosionStarted) {
				UnityEngine.Object.Instantiate(shipExplosionPrefab.Value, go.transform.position, go.transform.rotation);
				shipExplosionStarted = true;
			}
			if (timer >= switchToExteriorTime.Value && !switchToExteriorDone) {
				SwitchToExterior();
				switchToExteriorDone = true;
			}

			if (timer >= shaderUpdateStartTime.Value && timer <= shaderUpdateStartTime.Value + shaderUpdateDuration.Value) {
				// This guards against a zero duration, which would make the window a single
				// instant. With start 0, duration 2 and timer 0.5, progress is 0.25.
				float denominator = shaderUpdateDuration.Value > 0 ? shaderUpdateDuration.Value : 0.001f;
				UpdateDmgVis(Mathf.Clamp01((timer - shaderUpdateStartTime.Value) / denominator));
			}
			if (timer >= moduleExplosionsStartTime.Value && timer <= (moduleExplosionsStartTime.Value + moduleExplosionsDuration.Value)) {
				UpdateModuleExplosions();
			}
			// The checks run before the timer advances, so the first frame is evaluated at time 0.
			if (timer >= totalDuration.Value) {
				Fsm.Event(doneEvent);
				Finish();
			}
			timer += Time.deltaTime;
		}

		private void SwitchToExterior() {
			foreach (Transform child in go.transform) {
				if (child.tag == "Module slot root") {
					// Module slot roots are moved 10000 units along x rather than destroyed.
					child.Translate(10000, 0, 0);
				}
				else if (child.name.Contains("Interior")) {
					UnityEngine.Object.Destroy(child.gameObject);
				}
				else if (child.name.Contains("Exterior")) {
					child.gameObject.SetActive(true);
					var sr = child.GetComponentsInChildren<SpriteRenderer>();
					foreach (var thing in sr) {
						thing.enabled = true;
					}
				}
				else if (child.name.Contains("door")) {
					child.gameObject.SetActive(false);
				}
			}

			if (destroyCrew.Value) {
				// Crew are matched by being anywhere under the ship in the hierarchy, not only as
				// direct children.
				var allCrew = PerFrameCache.FindCrewmembers((Crewmember c) => { return c != null && c.transform.IsChildOf(go.transform); });
				foreach (var crew in allCrew) {
					UnityEngine.Object.Destroy(crew.gameObject);
				}
			}

			if (ship != null) {
				ship.shield.ShieldPoints = 0;
				if (ship.Fire != null) {
					ship.Fire.enabled = false;
				}
				var showShipHoverAndSelect = ship.GetComponent<ShowShipHoverAndSelect>();
				if (showShipHoverAndSelect != null) {
					showShipHoverAndSelect.enabled = false;
				}
			}

			var allParticles = TransformUtil.GetChildrenWithTag<ParticleSystem>(go.transform, "Ship thruster");
			foreach (var ps in allParticles) {
				var emission = ps.emission;
				emission.enabled = false;
			}
		}

		private void UpdateModuleExplosions() {
			// A per-frame chance of deltaTime times the rate gives that many explosions per second
			// on average. At 60 fps and 5 per second, the chance is about 0.083 per frame. Frames
			// of 0.2 s or longer spawn nothing.
			if (Time.deltaTime < 0.2f && UnityEngine.Random.value < (Time.deltaTime * avgModuleExplosionsPerSecond.Value)) {
				var modules = PerFrameCache.FindModules((ModuleData m) => { return m != null && !m.IsPackedForStoring && m.transform.IsChildOf(go.transform); });
				if (modules.Count > 0) {
					var mod = modules[UnityEngine.Random.Range(0, modules.Count)];
					if (mod.explosionPrefab != null) {
						var explosion = GameObject.Instantiate(mod.explosionPrefab, mod.transform.position, mod.transform.rotation);
						var actualExpl = explosion.GetComponent<Explosion>();
						if (actualExpl != null) {
							// Explosions spawned on modules leave no damage spots.
							actualExpl.createDamageSpot = false;
						}
					}
				}
			}
		}

		private void UpdateDmgVis(float normalizedDestructionLevel) {
			if (dmgVisualizers == null) {
				return;
			}
			foreach (var dmgVis in dmgVisualizers) {
				// Visualizers that are inactive are switched on before their destruction level is
				// set.
				if (dmgVis != null && !dmgVis.gameObject.activeSelf) {
					dmgVis.gameObject.SetActive(true);
				}
				dmgVis.UpdateDestructionVisuals(normalizedDestructionLevel);
			}
		}
	}
}
