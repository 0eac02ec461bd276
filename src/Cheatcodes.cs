/*
 * Debug cheats, polled every frame. While Backspace is held, releasing one of the configurable
 * keys runs a static action: clear PlayMaker mutex locks, start or put out fire at the mouse on
 * our and enemy ships, move the player's starmap ship to the nearest POI that passes a filter,
 * refill hull and resources, zero enemy ship health, or wipe prefs and save data. The three jump
 * cheats share JumpToClosestPoi and differ only in the predicate they pass. The actions are static
 * and read no field of this component.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using SOLRETOR.Space;
using UnityEngine;

namespace SOLRETOR
{
	public class Cheatcodes : MonoBehaviourExtended
	{
		public KeyCode unlockAllMutexesKey = KeyCode.Home;
		public KeyCode makeFireKey = KeyCode.G;
		public KeyCode extinguishFireKey = KeyCode.E;
		public KeyCode jumpToClosestUnvisitedPoiKey = KeyCode.H;
		public KeyCode jumpToClosestUnvisitedShopKey = KeyCode.J;
		public KeyCode jumpToClosestEnemyKey = KeyCode.K;
		public KeyCode giveResourcesKey = KeyCode.L;
		public KeyCode killEnemiesKey = KeyCode.O;
		public KeyCode deleteSavegameAndSettings = KeyCode.Delete;

		void Update()
		{
			// Backspace acts as a modifier, so pressing any of these keys alone does nothing here.
			if (!IsInAcceptKeyState)
				return;

			// GetKeyUp is true only in the frame of release, so holding a key does not repeat a
			// cheat. Several cheats run in the same frame if several keys are released together.
			if (Input.GetKeyUp(unlockAllMutexesKey))
				UnlockAllMutexes();

			if (Input.GetKeyUp(makeFireKey))
				MakeFire();

			if (Input.GetKeyUp(extinguishFireKey))
				ExtinguishFire();

			if (Input.GetKeyUp(jumpToClosestUnvisitedPoiKey))
				JumpToClosestUnvisitedPoi();

			if (Input.GetKeyUp(jumpToClosestUnvisitedShopKey))
				JumpToClosestUnvisitedShop();

			if (Input.GetKeyUp(jumpToClosestEnemyKey))
				JumpToClosestEnemy();

			if (Input.GetKeyUp(giveResourcesKey))
				GiveResources();

			if (Input.GetKeyUp(killEnemiesKey))
				KillEnemyShips();

			if (Input.GetKeyUp(deleteSavegameAndSettings))
				DeleteSavegameAndSettings();
		}

		public static bool IsInAcceptKeyState { get { return Input.GetKey(KeyCode.Backspace); } }

		public static void UnlockAllMutexes()
		{
			// Emptying the shared collection drops every lock at once, whoever holds it.
			FsmMutexes._mutexes.Clear();

			Debug.Log("Cheat. Cleared all mutex locks");
		}

		public static void MakeFire()
		{
			// Our ships are copied into a new list before enemies are appended, so the list
			// returned by PerFrameCache is never appended to.
			List<Ship> allShips = new List<Ship>(PerFrameCache.FindShips(Ownership.Owner.Me));
			allShips.AddRange(PerFrameCache.FindShips(Ownership.Owner.Enemy));

			// Every ship that has a Fire component receives the same world point, taken from the
			// mouse through Camera.main. Ships without one are skipped.
			foreach (Ship ship in allShips)
				if(ship.Fire != null)
					ship.Fire.SetFireAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));

			Debug.Log("Cheat. Tried to make fire");
		}

		public static void ExtinguishFire()
		{
			List<Ship> allShips = new List<Ship>(PerFrameCache.FindShips(Ownership.Owner.Me));
			allShips.AddRange(PerFrameCache.FindShips(Ownership.Owner.Enemy));

			foreach (Ship ship in allShips)
				if(ship.Fire != null)
					ship.Fire.ExtinguishFireAtInstantly(Camera.main.ScreenToWorldPoint(Input.mousePosition));

			Debug.Log("Cheat. Tried to extinguish fire");
		}

		public static void JumpToClosestUnvisitedPoi()
		{
			JumpToClosestPoi(
				poi =>
				{
					// A POI counts as unvisited only if it has a PlayMakerFSM with an int variable
					// "player visit count" below 1. A POI missing either one is rejected.
					PlayMakerFSM pfsm = poi.GetComponent<PlayMakerFSM>();
					FsmInt visitFsmVar = (pfsm != null) ? pfsm.FsmVariables.FindFsmInt("player visit count") : null;
					return visitFsmVar != null && visitFsmVar.Value < 1;
				});
		}

		public static void JumpToClosestUnvisitedShop()
		{
			JumpToClosestPoi(
				poi =>
				{
					PlayMakerFSM pfsm = poi.GetComponent<PlayMakerFSM>();
					FsmInt visitFsmVar = (pfsm != null) ? pfsm.FsmVariables.FindFsmInt("player visit count") : null;
					// Same visit test as above, with an added requirement of a Shop component.
					return visitFsmVar != null && visitFsmVar.Value < 1
						&& poi.GetComponent<SOLRETOR.Space.Shop>() != null;
				});
		}

		public static void JumpToClosestEnemy()
		{
			// Any POI with a Fleet component qualifies, visited or not.
			JumpToClosestPoi(poi => poi.GetComponent<Fleet>() != null);
		}

		public static void GiveResources()
		{
			PlayerData playerData = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
			if (playerData == null)
				return;

			// Every resource below logs the same reason, so the gift shows up in each resource's
			// changeReasons.
			string reason = "cheater";

			// Health is restored only when there is a ship. Add puts whatever doesn't fit in
			// containers into surplus, if surplus is tracked.
			if (playerData.Ship != null)
				playerData.Ship.Health = playerData.Ship.MaxHealth;

			playerData.Fuel.Add(100, reason);
			playerData.Organics.Add(100, reason);
			playerData.Explosives.Add(100, reason);
			playerData.Exotics.Add(100, reason);
			playerData.Synthetics.Add(100, reason);
			playerData.Metals.Add(100, reason);
			playerData.Credits += 100;

			Debug.Log("Cheat. Added resources");
		}

		public static void KillEnemyShips()
		{
			IList<Ship> ships = PerFrameCache.FindShips(Ownership.Owner.Enemy);

			foreach (Ship ship in ships)
				ship.Health = 0;

			// The count logged is the size of the enemy list, not the number of ships that were
			// actually destroyed.
			Debug.Log("Cheat. Killed " + ships.Count);
		}

		/// <summary>
		/// Linear scan for the matching POI nearest the player's starmap ship in 2D. The distance
		/// test runs before the filter, so the filter runs only on POIs closer than the best so
		/// far. Example: a POI at 5 that fails and one at 8 that passes gives 8.
		/// </summary>
		static void JumpToClosestPoi(Predicate<GameObject> filter)
		{
			StarmapShip ship = PerFrameCache.FindStarmapShip(Ownership.Owner.Me);
			if (ship == null)
				return;

			IList<GameObject> pois = PerFrameCache.FindPOIs();

			GameObject closest = null;
			float closestDistance = float.MaxValue;

			foreach (GameObject poi in pois)
			{
				// Vector2.Distance ignores z, so depth differences between objects don't count.
				float dist = Vector2.Distance(ship.transform.position, poi.transform.position);
				if (dist < closestDistance && filter(poi))
				{
					closestDistance = dist;
					closest = poi;
				}
			}

			if (closest != null)
			{
				// The whole position is copied, z included.
				ship.transform.position = closest.transform.position;
				Debug.Log("Cheat. Jumped to " + closest);
			}
			else
				Debug.Log("Cheat. No unvisited POIs left (for given filter)");
		}

		public static void DeleteSavegameAndSettings()
		{
			PlayerPrefs.DeleteAll();
			// The UID is read after prefs are cleared and written back after the ES2 folder is
			// deleted, so it survives the wipe.
			string uid = PlayerProfile.UID;
			ES2.DeleteDefaultFolder();
			PlayerProfile.ReSaveUID(uid);
		}
	}
}
