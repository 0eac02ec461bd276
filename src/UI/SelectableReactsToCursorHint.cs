/*
 * Makes this object act as if the pointer entered it while the PlayMaker global "g cursor hint"
 * string equals cursorHint, and as if the pointer left once they differ. Enter and exit are sent
 * only on a change, which is tracked in showing. An empty cursorHint or a missing global turns
 * this off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HutongGames.PlayMaker;

namespace SOLRETOR.UI
{
	[ExecuteInEditMode]
	public class SelectableReactsToCursorHint : MonoBehaviourExtended
	{
		private const string PLAYMAKER_CURSOR_HINT_VAR_NAME = "g cursor hint";

		public string cursorHint;
		private FsmString cursorHintVar;
		private bool showing;

		private Selectable Selectable { get { return this.GetCachedComponent<Selectable>(true); } }

		void Start()
		{
			this.cursorHintVar = FsmVariables.GlobalVariables.FindFsmString(PLAYMAKER_CURSOR_HINT_VAR_NAME);
			this.showing = false;
			this.DoIt();
		}

		void Update()
		{
			this.DoIt();
		}

		private void DoIt()
		{
			if(this.cursorHintVar == null || string.IsNullOrEmpty(this.cursorHint))
			{
				return;
			}

			bool should = this.cursorHintVar.Value == this.cursorHint;
			if(this.showing != should)
			{
				if(should)
				{
					ExecuteEvents.Execute<IPointerEnterHandler>(this.gameObject, null, (x,y) => x.OnPointerEnter(null));
				}
				else
				{
					ExecuteEvents.Execute<IPointerExitHandler>(this.gameObject, null, (x, y) => x.OnPointerExit(null));
				}

				this.showing = should;
			}
		}
	}
}
