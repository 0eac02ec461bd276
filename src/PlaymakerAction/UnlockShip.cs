/*
 * Tracks unlocked ships by prefab name in a list persisted with ES2 at SAVE_PATH. The action loads
 * that list, or starts an empty one, appends and saves a new name, and fires alreadyUnlockedEvent
 * for a name already present. CheckIfUnlocked counts ships flagged isUnlockedByDefault without
 * reading the save, and otherwise looks the name up in the saved list.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class UnlockShip : FsmStateAction
	{
		public FsmEvent alreadyUnlockedEvent;
		[CheckForComponent(typeof(Ship))]
		public FsmGameObject shipPrefab;

		const string SAVE_PATH = "permanent.txt?tag=unlockedShips";

		public override void OnEnter()
		{
			DoIt();
			Finish();
		}

		void DoIt()
		{
			if ( shipPrefab.Value == null )
			{
				return;
			}

			string prefabName = shipPrefab.Value.name;
			// The list is reloaded from storage on every call, so it reflects what is saved rather
			// than any cached copy.
			List<string> unlockedList = ES2.Exists(SAVE_PATH) ? ES2.LoadList<string>(SAVE_PATH) : new List<string>();
			if ( !unlockedList.Contains(prefabName) )
			{
				unlockedList.Add(prefabName);
				ES2.Save<string>(unlockedList, SAVE_PATH);
			}
			else
			{
				Fsm.Event(alreadyUnlockedEvent);
			}
		}

		public static bool CheckIfUnlocked(Ship ship)
		{
			if ( ship == null )
			{
				return false;
			}

			if ( ship.isUnlockedByDefault )
			{
				return true;
			}

			if ( !ES2.Exists(SAVE_PATH) )
			{
				return false;
			}

			List<string> unlockedList = ES2.LoadList<string>(SAVE_PATH);
			// Matching is by ship.name against the stored prefab names, so the passed object's
			// name must equal the prefab name that was saved.
			return unlockedList.Contains(ship.name);
		}
	}
}
