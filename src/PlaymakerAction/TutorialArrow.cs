/*
 * Points a tutorial arrow at a marker in the scene. On entry it finds the TutorialArrowTag whose
 * arrowTag matches, creates the arrow UI from the skin prefab, fills in its text and hides it.
 * Each update then shows the arrow and copies the marker's position and orientation, and exit
 * destroys it. If no marker matches, it fires arrowTagNotFound and finishes without creating an
 * arrow.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class TutorialArrow : FsmStateAction
	{
		public FsmString text;
		[Tooltip("All TutorialArrowTag components in scene are looked through. The first with this tag will determine arrow position")]
		public FsmString arrowTag;
		public FsmEvent arrowTagNotFound;

		// internal
		TutorialArrowTag tutorialArrowTag;
		TutorialArrowUI tutorialArrow;

		public override void OnEnter()
		{
			tutorialArrowTag = FindFromScene(arrowTag.Value);
			if ( tutorialArrowTag == null )
			{
				Fsm.Event(arrowTagNotFound);
				Finish();
				return;
			}

			tutorialArrow = CreateIfNeeded.Do<TutorialArrowUI>(UISkin.Instance.tutorialArrowPrefab);
			// The text box is shown only for non-empty text, so a null or "" value gives a bare
			// arrow.
			tutorialArrow.textContainer.SetActive(!string.IsNullOrEmpty(text.Value));
			tutorialArrow.text.text = text.Value;
			// The arrow stays inactive until UpdatePosAndRot first places it, so it is not seen at
			// a stale position.
			tutorialArrow.gameObject.SetActive(false);
		}

		public override void OnExit()
		{
			DestroyIfPresent.Do<TutorialArrowUI>(UISkin.Instance.tutorialArrowPrefab);
		}

		public override void OnUpdate()
		{
			UpdatePosAndRot();
		}

		void UpdatePosAndRot()
		{
			if ( tutorialArrow != null )
			{
				if ( !tutorialArrow.gameObject.activeSelf )
				{
					tutorialArrow.gameObject.SetActive(true);
				}
				tutorialArrow.transform.position = tutorialArrowTag.transform.position;
				// orientation is used as a z rotation in degrees, and the text container is then
				// reset to identity so the text stays upright while the arrow turns.
				tutorialArrow.transform.rotation = Quaternion.Euler(0f, 0f, (float)tutorialArrowTag.orientation);
				tutorialArrow.textContainer.transform.rotation = Quaternion.identity;
			}
		}

		static TutorialArrowTag FindFromScene(string arrowTag)
		{
			// Only objects carrying this Unity tag are searched, and the first whose component
			// arrowTag equals the argument wins, in the order FindGameObjectsWithTag returns them.
			GameObject[] gos = GameObject.FindGameObjectsWithTag("Tutorial arrow tag");
			foreach ( GameObject go in gos )
			{
				TutorialArrowTag tag = go.GetComponent<TutorialArrowTag>();
				if ( tag.arrowTag == arrowTag )
				{
					return tag;
				}
			}
			return null;
		}
	}
}
