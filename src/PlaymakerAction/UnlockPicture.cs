/*
 * Keeps a static list of unlocked picture prefab names. The action adds the given picture's name
 * when a player record for Me exists. IsUnlocked answers membership checks, and WriteTo and
 * ReadFrom save and restore the list under a key through ES2.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class UnlockPicture : FsmStateAction
	{
		static List<string> unlockedPicturePrefabNames = new List<string>();

		[ObjectType(typeof(UnlockablePicture))]
		public FsmObject unlockablePicture;

		public override void OnEnter()
		{
			PlayerData you = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
			UnlockablePicture up = unlockablePicture.Value as UnlockablePicture;
			if ( you == null || up == null )
			{
				// This path returns without Finish, so the action stays active.
				return;
			}

			Unlock(up);

			Finish();
		}

		public static void WriteTo(ES2Writer w, string key)
		{
			w.Write<string>(new List<string>(unlockedPicturePrefabNames), key);
		}

		public static void ReadFrom(ES2Reader r, string key)
		{
			// The loaded list replaces the current one entirely, so names unlocked before loading
			// but absent from the save are dropped.
			unlockedPicturePrefabNames = new List<string>(r.ReadList<string>(key));
		}

		public static void Unlock(UnlockablePicture up)
		{
			// The Contains check keeps each name in the list only once.
			if ( !unlockedPicturePrefabNames.Contains(up.name) )
			{
				unlockedPicturePrefabNames.Add(up.name);
			}
		}

		public static bool IsUnlocked(string unlockablePicturePrefabName)
		{
			return unlockedPicturePrefabNames.Contains(unlockablePicturePrefabName);
		}
	}
}
