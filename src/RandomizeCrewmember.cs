// Rolls a crewmember's look once at Start: keeps one of the appearance children, removes the others and gives the Crewmember its sprites.
using System;
using UnityEngine;

namespace SOLRETOR {
	[RequireComponent(typeof(Crewmember))]
	public class RandomizeCrewmember : MonoBehaviourExtended {
		[Serializable]
		public class Appearance {
			// A child holding this look's sprites; the children of the looks not chosen are destroyed.
			public GameObject body;
			public Sprite avatarHead;
			public Sprite avatarBody;
		}

		public Appearance[] appearances;
		// Saved with the crewmember; a Load sets it and disables this component, so Start does not roll again.
		public int chosenAppearanceIndex;

		void Start() {
			chosenAppearanceIndex = UnityEngine.Random.Range(0, appearances.Length);
			SetNonRandomizedAppearance(GetCachedComponent<Crewmember>(true));
		}

		/// <summary>Applies the look at chosenAppearanceIndex to the crewmember.</summary>
		public void SetNonRandomizedAppearance(Crewmember crewmember) {
			for (int i = 0; i < appearances.Length; i++)
				if (i != chosenAppearanceIndex && appearances[i].body != null)
					Destroy(appearances[i].body);

			Appearance a = appearances[chosenAppearanceIndex];
			crewmember.avatarHead = a.avatarHead;
			crewmember.avatarBody = a.avatarBody;
			SpriteRenderer sr = a.body == null ? null : a.body.GetComponent<SpriteRenderer>();
			if (sr != null) crewmember.bodySpriteRenderer = sr;
		}
	}
}
