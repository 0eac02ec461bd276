/*
 * Sets the cursor to the texture and hotspot that the UI skin returns for the chosen cursor kind,
 * once or every frame.
 */
using HutongGames.PlayMaker;
using UnityEngine;

using SOLRETOR.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory ("SOLRETOR")]
	[Tooltip ("...")]
	public class SetCursor : FsmStateAction
	{
		[ObjectType (typeof(UISkin.Cursor))]
		public FsmEnum cursor;

		public FsmBool visible;
		public bool everyFrame;
		
		public override void OnEnter ()
		{
			DoIt(true);

			if (!everyFrame)
				Finish();
		}

		public override void OnUpdate()
		{
			if (everyFrame)
				DoIt(false);
		}

		void DoIt (bool onEnter)
		{
			Vector2 hotspot = Vector2.zero;
			Texture2D tex;
			UISkin.CursorHotspot spot;
			UISkin.Instance.GetCursor (out tex, out spot, (UISkin.Cursor)cursor.Value);

			// Center hotspots use integer halves of the texture size, e.g. 33×33 gives (16,16);
			// otherwise the hotspot stays at (0,0).
			if (spot == UISkin.CursorHotspot.Center && tex != null)
			{
				hotspot.x = tex.width / 2;
				hotspot.y = tex.height / 2;
			}

			// ForceSoftware makes Unity draw the cursor in software instead of using the hardware
			// cursor.
			Cursor.SetCursor(tex, hotspot, UnityEngine.CursorMode.ForceSoftware);
		}

	}
}
