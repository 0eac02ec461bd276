// Job 3, player id and permanent unlocks: PlayerProfile, and the UnlockShip, UnlockPicture and UnlockablePictureList actions.
using System.Linq;
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SOLRETOR.Tests {
	public class PlayerProfileTests : GameTest {
		/// <summary>
		/// Builds a ship prefab asset. With byDefault set, CheckIfUnlocked counts the ship as
		/// unlocked with no saved unlock, as the second test shows for "Scout".
		/// </summary>
		static Ship ShipPrefab(string name, bool byDefault = false) {
			var go = new GameObject(name);
			var ship = go.AddComponent<Ship>();
			ship.isUnlockedByDefault = byDefault;
			Host.MakeAsset(go);
			return ship;
		}

		/// <summary>
		/// Puts the actions in a "Run" state and steps once. FINISHED leads to "Done" and the
		/// "already" event to "Already", so a machine still in "Run" means its actions have not
		/// finished.
		/// </summary>
		static PlayMakerFSM Run(params FsmStateAction[] actions) {
			var fsm = FsmBuilder.Add(new GameObject("Machine"), "Machine").State("Run", actions).State("Done").State("Already")
				.Transition("Run", "FINISHED", "Done").Transition("Run", "already", "Already");
			Host.Step();
			return fsm;
		}

		/// <summary>
		/// Player data tagged "PlayerData" and owned by Me. The third test shows that pictures
		/// unlock only when this exists at the time UnlockPicture runs.
		/// </summary>
		static void PlayerData() {
			var go = new GameObject("Player data") { tag = "PlayerData" };
			go.AddComponent<PlayerData>().Ownership.SetOwner(Ownership.Owner.Me);
		}

		/// <summary>
		/// The sprite takes the picture's name, which is what Shown reads back from the gallery.
		/// </summary>
		static UnlockablePicture Picture(string name) {
			var go = new GameObject(name);
			var p = go.AddComponent<UnlockablePicture>();
			p.picture = new Sprite { name = name };
			Host.MakeAsset(go);
			return p;
		}

		// The gallery screen: a collection of pictures, an item prototype with an "Image" child, a container.
		static Transform Gallery(UnlockablePicture locked, params UnlockablePicture[] pictures) { PlayMakerFSM fsm; return Gallery(out fsm, locked, pictures); }
		/// <summary>
		/// Items follow the collection's order. A picture that is not unlocked shows the locked
		/// picture's sprite, so its name reads "Locked". The machine is returned through fsm so a
		/// test can re-enter "Run" and rebuild the list.
		/// </summary>
		static Transform Gallery(out PlayMakerFSM fsm, UnlockablePicture locked, params UnlockablePicture[] pictures) {
			var all = new GameObject("Pictures");
			all.AddComponent<GameObjectCollection>().gameObjects = pictures.Select(p => p.gameObject).ToArray();
			var proto = new GameObject("Item");
			new GameObject("Image").AddComponent<Image>().transform.SetParent(proto.transform);
			proto.SetActive(false);
			var container = new GameObject("Grid").transform;
			fsm = Run(new UnlockablePictureList { unlockablePicturesPrefab = all, uiListItemProto = proto, uiListContainer = container.gameObject, lockedUnlockablePicture = locked });
			return container;
		}

		/// <summary>
		/// Reads each container child's "Image" sprite name in child order. For example, {
		/// "Nebula", "Locked", "Locked" } means only the first of three pictures is unlocked.
		/// </summary>
		static string[] Shown(Transform container) {
			return container.Cast<Transform>().Select(t => t.Find("Image").GetComponent<Image>().sprite.name).ToArray();
		}

		[Fact]
		public void IdShipAndPictureUnlocksStayInTheNextRun() {
			// This is read before anything is saved, and the run after NewRun must get the same id
			// back.
			string uid = PlayerProfile.UID;
			var ship = ShipPrefab("Corvette");
			Run(new UnlockShip { shipPrefab = ship.gameObject });
			PlayerData();
			var a = Picture("Nebula");
			Run(new UnlockPicture { unlockablePicture = a });
			SavegameManager.SaveGlobalVars();

			NewRun();
			// Global vars are loaded again in the new run, so the ship and picture unlocks below
			// come from the saved file.
			SavegameManager.LoadGlobalVars();
			Assert.Equal(16, uid.Length);
			Assert.All(uid, c => Assert.True(char.IsLetterOrDigit(c) || c == '+' || c == '/'));
			Assert.Equal(uid, PlayerProfile.UID);
			// A freshly made prefab with the same name counts as unlocked, so unlocks are matched
			// by ship name, not by object.
			Assert.True(UnlockShip.CheckIfUnlocked(ShipPrefab("Corvette")));
			Assert.Equal(new[] { "Nebula", "Locked", "Locked" }, Shown(Gallery(Picture("Locked"), Picture("Nebula"), Picture("Pulsar"), Picture("Comet"))));

			// A re-saved id goes only to the file: this run keeps its id, the next reads the new one.
			PlayerProfile.ReSaveUID("ABCDEFGHIJKLMNOP");
			Assert.Equal(uid, PlayerProfile.UID);
			NewRun();
			Assert.Equal("ABCDEFGHIJKLMNOP", PlayerProfile.UID);
		}

		[Fact]
		public void UnlockShipAnswersForSavedDefaultAndOtherShips() {
			Assert.False(UnlockShip.CheckIfUnlocked(ShipPrefab("Corvette")));
			Assert.True(UnlockShip.CheckIfUnlocked(ShipPrefab("Scout", true)));
			Assert.False(UnlockShip.CheckIfUnlocked(null));
			// The first unlock of a ship finishes into "Done". A later unlock of the same name
			// sends alreadyUnlockedEvent, which leads to "Already".
			Assert.Equal("Done", Run(new UnlockShip { shipPrefab = ShipPrefab("Corvette").gameObject, alreadyUnlockedEvent = FsmEvent.GetFsmEvent("already") }).ActiveStateName);
			Run(new UnlockShip { shipPrefab = ShipPrefab("Frigate").gameObject });
			var again = Run(new UnlockShip { shipPrefab = ShipPrefab("Corvette").gameObject, alreadyUnlockedEvent = FsmEvent.GetFsmEvent("already") });
			Assert.Equal("Already", again.ActiveStateName);
			// The saved list holds each ship once, in unlock order; the repeated Corvette adds
			// nothing.
			Assert.Equal(new[] { "Corvette", "Frigate" }, ES2.LoadList<string>("permanent.txt?tag=unlockedShips"));
			Assert.False(UnlockShip.CheckIfUnlocked(ShipPrefab("Cruiser")));
		}

		[Fact]
		public void PictureUnlocksOnlyWithPlayerDataAndGalleryIsRebuilt() {
			var a = Picture("Nebula");
			var b = Picture("Pulsar");
			// This runs before any player data exists. It stays waiting in "Run", and the asserts
			// below show it does not unlock even after player data appears.
			var waiting = Run(new UnlockPicture { unlockablePicture = a });
			PlayerData();
			Host.Step();
			Assert.Equal("Run", waiting.ActiveStateName);
			Assert.False(UnlockPicture.IsUnlocked("Nebula"));
			Assert.Equal("Done", Run(new UnlockPicture { unlockablePicture = a }).ActiveStateName);
			PlayMakerFSM gallery;
			var grid = Gallery(out gallery, Picture("Locked"), a, b);
			Assert.Equal(new[] { "Nebula", "Locked" }, Shown(grid));
			// Unlocking outside the gallery leaves the shown items unchanged until the list action
			// runs again on re-entering "Run".
			UnlockPicture.Unlock(b);
			gallery.SetState("Run");
			Host.Step();
			Assert.Equal(new[] { "Nebula", "Pulsar" }, Shown(grid));
		}
	}
}
