/*
 * Builds a made-up name by joining the start of one entry of a fixed name list with the end of
 * another, using Unity's global random generator. The result is stored in storeName on entry.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class GenerateRandomName : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		public FsmString storeName;
		//--------------------------------------------------------------
		public GenerateRandomName()
		{

		}
		//--------------------------------------------------------------
		public override void OnEnter()
		{
			// Finish only marks the action done; DoIt still runs afterwards and writes the name in
			// the same call.
			Finish();
			DoIt();
		}
		//--------------------------------------------------------------
		void DoIt()
		{
			storeName.Value = Gen();
		}
		//--------------------------------------------------------------
		public static void SetSeed(int seed)
		{
			Random.InitState(seed);
		}
		//--------------------------------------------------------------
		public static string Gen()
		{
			int firstIndex = Random.Range(0, gods.Length);

			int secondIndex;
			// Draws until the indices differ, which needs at least two entries. A name listed
			// twice can still appear on both sides.
			do
				secondIndex = Random.Range(0, gods.Length);
			while (secondIndex == firstIndex);

			// The int Range excludes its upper bound, so the left part is half the word minus 0 or
			// 1 characters. The right part is half the word minus 1 up to plus 1, and neither
			// falls below 1. For example, "Venus" gives "V" or "Ve" and "Mars" gives "s", "rs" or
			// "ars", so one result is "Vers".
			int first  = Mathf.Max(1, gods[firstIndex].Length / 2 + Random.Range(-1, 1));
			int second = Mathf.Max(1, gods[secondIndex].Length / 2 + Random.Range(-1, 2));

			string left  = gods[firstIndex].Substring(0, first);
			string right = gods[secondIndex].Substring(gods[secondIndex].Length - second, second);
			if (left + right == "es")
				left = string.Empty;
			return left + right;
		}
		//--------------------------------------------------------------
		static string[] gods = new[]
		{
			"Aphrodite", 	"Venus",
			"Apollo", 	"Apollo",
			"Ares",		"Mars",
			"Artemis", 	"Diana",
			"Athena",		"Minerva",
			"Demeter", 	"Ceres",
			"Dionysus", 	"Liber",
			"Hephaestus",	"Vulcan",
			"Hera",		"Juno",
			"Hermes",		"Mercury",
			"Hestia",		"Vesta",
			"Poseidon",	"Neptune",
			"Zeus",		"Jupiter",

			"Aion",
			"Aether",
			"Ananke",	
			"Chaos",
			"Chronos",
			"Erebus",
			"Eros",
			"Hypnos",
			"Nesoi",
			"Uranus",
			"Gaia",
			"Ourea",
			"Phanes",
			"Pontus",
			"Tartarus",
			"Thanatos",
			"Hemera",
			"Nyx",
			"Nemesis",
		};
		//--------------------------------------------------------------
	}
}
