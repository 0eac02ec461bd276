/*
 * Each frame, switches the CameraController between store and intview scene characteristics. The
 * choice depends on whether the point of interest is a store. That is read from the "is store"
 * bool in the PlayMaker FSM on the GameObject held by the global "POI" variable.
 */
using HutongGames.PlayMaker;
using SOLRETOR.PlaymakerAction;
using UnityEngine;

namespace SOLRETOR
{
	[RequireComponent(typeof(CameraController))]
	public class IntviewCamera : MonoBehaviourExtended
	{
		CameraController CameraController
		{
			get
			{
				return GetCachedComponent<CameraController>(true);
			}
		}

		public SceneCharacteristics intviewSceneCharacteristics;
		public SceneCharacteristics storeSceneCharacteristics;

		void Update()
		{
			if (CurrentPoiIsStore())
			{
				// The assignment is made only when the value differs, so an unchanged frame writes
				// nothing.
				if (CameraController.sceneCharacteristics != storeSceneCharacteristics)
				{
					CameraController.sceneCharacteristics = storeSceneCharacteristics;
				}
			}
			else
			{
				if (CameraController.sceneCharacteristics != intviewSceneCharacteristics)
				{
					CameraController.sceneCharacteristics = intviewSceneCharacteristics;
				}
			}
		}

		/// <summary>
		/// Returns false at the first missing piece: no POI variable, no object, no FSM, no "is
		/// store" bool, or a false value.
		/// </summary>
		static bool CurrentPoiIsStore()
		{
			var poiGo = FsmVariables.GlobalVariables.GetFsmGameObject("POI");
			if (poiGo != null && poiGo.Value != null)
			{
				var poiPmf = poiGo.Value.GetComponent<PlayMakerFSM>();
				if (poiPmf != null)
				{
					var isStore = poiPmf.FsmVariables.FindFsmBool("is store");
					if (isStore != null && isStore.Value)
					{
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
