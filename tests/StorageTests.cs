// Job 8, storage: modules go into a storage container (AddToStorage, StorageModule) and back into slots (MoveModule).
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using StandIns;
using UnityEngine;
using Xunit;
using Owner = SOLRETOR.Ownership.Owner;

namespace SOLRETOR.Tests {
	/// <summary>
	/// Tests storing modules in a storage container and moving them back into slots, building each
	/// scene on the base class's ship rig and driving the actions through small machines. Storage
	/// makes a container with a one-row grid, InSlot puts a module under a tagged slot root and
	/// slot, and Store and Move run AddToStorage and MoveModule. After a move, each test steps the
	/// host and checks the ship's power, health and status. Store reports which of its three events
	/// fired through the machine's active state name.
	/// </summary>
	public class StorageTests : ShipRigTest {
		/// <summary>
		/// Adds a storage-container module whose grid is slots wide and one high. Its storage child
		/// is parented without keeping world position, and stored modules are checked to end up
		/// under that transform.
		/// </summary>
		StorageModule Storage(int slots) {
			var m = Module("Storage", ModuleData.Type.StorageContainer);
			var s = m.gameObject.AddComponent<StorageModule>();
			s.storage = new GameObject("storage").transform;
			s.storage.SetParent(m.transform, false);
			// The grid size is the capacity. With Storage(2), storing two modules leaves the check
			// full, and a third store sends the full event.
			s.gridWidth = slots; s.gridHeight = 1;
			return s;
		}

		// A slot root tagged as in the ship prefab, its slot, and a module in it.
		ModuleData InSlot(string name, int power = 0, int ops = 0) {
			// The root is parented to the ship without keeping world position. The slot and its
			// module hang below the root, so SlotOf can read the slot back as the module's parent.
			var root = new GameObject(name + " slot root") { tag = "Module slot root" };
			root.transform.SetParent(ship.transform, false);
			root.AddComponent<ModuleSlotRoot>();
			var slot = new GameObject("slot") { tag = "Module slot" };
			slot.transform.SetParent(root.transform, false);
			slot.AddComponent<ModuleSlot>();
			return Module(name, ModuleData.Type.Other, power, ops: ops, parent: slot.transform);
		}

		/// <summary>
		/// Holds only while the module sits in its slot, so the tests read it before storing or
		/// moving. Afterwards the parent is the storage or another slot.
		/// </summary>
		static GameObject SlotOf(ModuleData m) { return m.transform.parent.gameObject; }

		// Runs an action as a machine's start state; each named event leads to a state of its name.
		static string Run(FsmStateAction action, params string[] events) { return Run(events, action).ActiveStateName; }

		/// <summary>
		/// The result names the event the action sent: stored, full, or none when goToAdd holds
		/// null.
		/// </summary>
		static string Store(GameObject go) {
			return Run(new AddToStorage { owner = Owner.Me, goToAdd = new FsmGameObject { Value = go },
				successEvent = FsmEvent.GetFsmEvent("stored"), storageFullEvent = FsmEvent.GetFsmEvent("full"),
				goIsNullEvent = FsmEvent.GetFsmEvent("none") }, "stored", "full", "none");
		}

		/// <summary>
		/// No events are given to MoveModule, so the machine runs only for its side effects, and
		/// the result is read from the transforms.
		/// </summary>
		static void Move(ModuleData m, GameObject target) {
			Run(new MoveModule { targetSlot = new FsmGameObject { Value = target },
				gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = new FsmGameObject { Value = m.gameObject } } });
		}

		[Fact]
		public void ModuleGoesIntoStorageAndBackIntoItsSlot() {
			MakeShip();
			Reactor(5, 0);
			var storage = Storage(2);
			var engine = InSlot("Engine", power: 2, ops: 1);
			engine.maxHealthAdd = 3;
			// Manning operator spot 0 with the reactor's 5 power lets the engine work after one
			// step. Its extra 3 health shows up later as the ship's maximum health.
			Operate(engine, 0, 1);
			var slot = SlotOf(engine);
			Host.Step();
			Assert.True(engine.IsWorking);

			Assert.Equal("stored", Store(engine.gameObject));
			// After this step the engine is unmanned and not working, and its 2 power and 3
			// maximum health are gone from the ship's totals.
			Host.Step();
			Assert.True(engine.IsPackedForStoring);
			Assert.Same(storage.storage, engine.transform.parent);
			// The engine takes the first of the two grid places, which is expected at local x
			// -0.32.
			Assert.Equal(new Vector3(-0.32f, 0, 0), engine.transform.localPosition);
			Assert.Null(engine.operatorSpots[0].assignedCrewmember);
			Assert.False(engine.IsWorking);
			Assert.Equal("In storage", engine.GetStatusString());
			Assert.Equal(0, ship.PowerConsumed);
			Assert.Equal(0, ship.MaxHealth);
			Assert.False(ship.PowerDistributor.LastPowerConsumers.Contains(engine));

			// Storing cleared the operator, so the engine is manned again before the step that
			// brings back its 2 power and 3 maximum health.
			Move(engine, slot);
			Operate(engine, 0, 1);
			Host.Step();
			Assert.Same(slot.transform, engine.transform.parent);
			Assert.False(engine.IsPackedForStoring);
			Assert.True(engine.IsWorking);
			Assert.Equal(2, ship.PowerUsefullyConsumedNow);
			Assert.Equal(3, ship.MaxHealth);
			Assert.Empty(storage.GetModulesInStorage());
		}

		[Fact]
		public void StoredContainerGivesBackItsStoresAndFullStorageRefuses() {
			MakeShip();
			var storage = Storage(2);
			var a = Container(6, 10);
			var b = Container(7, 10);
			var spare = Module("Spare");
			var other = Module("Other");
			var isAvailable = new FsmBool("available"); var isFull = new FsmBool("full"); var hasRoom = new FsmBool("room");
			FsmBuilder.Add(new GameObject("Storage check"))
				.State("Check", new CheckStorage { owner = Owner.Me, everyFrame = true, storeIsAvailable = isAvailable, storeIsFull = isFull, storeHasRoom = hasRoom })
				.Variable(isAvailable).Variable(isFull).Variable(hasRoom);
			Host.Step();
			Assert.True(isAvailable.Value && hasRoom.Value && !isFull.Value);

			// b's 7 go to a (4 fit) and the rest to the surplus.
			Assert.Equal("stored", Store(b.gameObject));
			// b's 7 fuel fills a from 6 to 10, and the 3 left over go to the surplus, so the total
			// is 10 + 3 = 13 while the stored b holds 0.
			Assert.Equal(0, b.Fuel);
			Assert.Equal(10, a.Fuel);
			Assert.Equal(3, player.Fuel.Surplus);
			Assert.Equal(13, player.Fuel.Total);

			// With b and spare stored, both grid places are taken, so the check turns full with no
			// room, and the next store is refused.
			Assert.Equal("stored", Store(spare.gameObject));
			Host.Step();
			Assert.True(isAvailable.Value && isFull.Value && !hasRoom.Value);
			Assert.Equal("full", Store(other.gameObject));
			// A refused module keeps its old parent and is not packed.
			Assert.Same(ship.transform, other.transform.parent);
			Assert.False(other.IsPackedForStoring);
			Assert.Equal("none", Store(null));

			// A stored storage container is no storage.
			storage.GetComponent<ModuleData>().PackForStoring();
			Host.Step();
			Assert.False(isAvailable.Value || hasRoom.Value);
			Assert.True(isFull.Value);
		}

		[Fact]
		public void MovingOntoAnOccupiedSlotSwapsStoresOrDropsTheOneThere() {
			MakeShip();
			var storage = Storage(3);
			var engine = InSlot("Engine", ops: 1);
			var sensor = InSlot("Sensor", ops: 1);
			GameObject engineSlot = SlotOf(engine), sensorSlot = SlotOf(sensor);
			var spare = Module("Spare");
			Store(spare.gameObject);
			// The sensor is manned only so the swap can be seen to clear its operator.
			Operate(sensor, 0, 1);

			// Slot to slot: the two trade places.
			Move(engine, sensorSlot);
			Assert.Same(sensorSlot.transform, engine.transform.parent);
			Assert.Same(engineSlot.transform, sensor.transform.parent);
			Assert.Null(sensor.operatorSpots[0].assignedCrewmember);

			// From storage: the one in the slot goes into storage.
			Move(spare, engineSlot);
			// Spare leaves storage for the engine slot, and the sensor that sat there is packed
			// into the container in its place.
			Host.Step();
			Assert.Same(engineSlot.transform, spare.transform.parent);
			Assert.False(spare.IsPackedForStoring);
			Assert.Same(storage.storage, sensor.transform.parent);
			Assert.True(sensor.IsPackedForStoring);

			// From elsewhere (a dock): the one in the slot is left where the mover was.
			var dock = new GameObject("Dock").transform;
			var bought = Module("Bought", parent: dock);
			// The bought module sits at world (5, 1, 0) under the dock. The engine it displaces
			// from the sensor slot takes that parent and that world position.
			bought.transform.position = new Vector3(5, 1, 0);
			Move(bought, sensorSlot);
			Assert.Same(sensorSlot.transform, bought.transform.parent);
			Assert.Same(dock, engine.transform.parent);
			Assert.Equal(new Vector3(5, 1, 0), engine.transform.position);

			// Onto its own slot: nothing moves.
			Move(bought, sensorSlot);
			// A move onto the slot the module already holds leaves it there.
			Assert.Same(sensorSlot.transform, bought.transform.parent);
		}
	}
}
