/*
 * Rebuilds a picture gallery list on entry. It destroys the container's children, then for each
 * object in the prefab's GameObjectCollection it instantiates the item prototype and sets its
 * child "Image" sprite. Unlocked entries get their own picture, and entries not yet unlocked get
 * the shared locked placeholder. Items appear in collection order.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class UnlockablePictureList : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(GameObjectCollection))]
		public FsmGameObject unlockablePicturesPrefab;
		[RequiredField]
		public FsmGameObject uiListItemProto;
		[RequiredField]
		public FsmGameObject uiListContainer;
		[RequiredField]
		[ObjectType(typeof(UnlockablePicture))]
		public FsmObject lockedUnlockablePicture;

		public override void OnEnter()
		{
			ClearPictures();

			GameObjectCollection goc = unlockablePicturesPrefab.Value.GetComponent<GameObjectCollection>();
			if ( goc == null )
			{
				return;
			}

			foreach ( GameObject go in goc.gameObjects )
			{
				if ( UnlockPicture.IsUnlocked(go.name) )
				{
					AddPicture(go.GetComponent<UnlockablePicture>());
				}
				else
				{
					AddPicture(lockedUnlockablePicture.Value as UnlockablePicture);
				}
			}
		}

		public override void OnExit()
		{
		}

		void ClearPictures()
		{
			foreach ( Transform tr in uiListContainer.Value.transform )
			{
				// Destroy is deferred to the end of the frame, so the old children still exist
				// while the new ones are added.
				GameObject.Destroy(tr.gameObject);
			}
		}

		void AddPicture(UnlockablePicture pic)
		{
			GameObject go = GameObject.Instantiate(uiListItemProto.Value);
			go.SetActive(true);
			// SetParent keeps the world position by default, and the scale is then reset to one to
			// undo any parent scaling.
			go.transform.SetParent(uiListContainer.Value.transform);
			go.transform.localScale = Vector3.one;
			// The prototype must have a direct child named "Image" with an Image component.
			go.transform.Find("Image").GetComponent<Image>().sprite = pic.picture;
		}
	}
}
