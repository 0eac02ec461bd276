/*
 * Builds the sector list on the start-game screen from the main quest's sectors. It keeps the
 * selection in storeSectorNumber (1-based) and storeSectorFatePoints. OnEnter replaces the button
 * children with one button per sector. Clicks go to ButtonClicked, which stores the choice,
 * refreshes the detail view through UpdateSectorSelection and recolours every button. A sector is
 * treated as locked when its index is greater than completedSectorCount.
 */
using System.Linq;
using SOLRETOR.UI;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SOLRETOR.PlaymakerAction
{
	[HutongGames.PlayMaker.ActionCategory("SOLRETOR")]
	[HutongGames.PlayMaker.Tooltip("Sector selection in start game screen")]
	public class SectorSelection : HutongGames.PlayMaker.FsmStateAction
	{
		public HutongGames.PlayMaker.FsmInt completedSectorCount;
		[HutongGames.PlayMaker.ObjectType(typeof(MainQuest))]
		public HutongGames.PlayMaker.FsmObject mainQuestPrefab;
		[HutongGames.PlayMaker.ObjectType(typeof(VerticalLayoutGroup))]
		public HutongGames.PlayMaker.FsmObject buttonGroup;
		[HutongGames.PlayMaker.ObjectType(typeof(Button))]
		public HutongGames.PlayMaker.FsmObject buttonProto;
		[HutongGames.PlayMaker.ObjectType(typeof(Text))]
		public HutongGames.PlayMaker.FsmObject name;
		[HutongGames.PlayMaker.ObjectType(typeof(Image))]
		public HutongGames.PlayMaker.FsmObject image;
		[HutongGames.PlayMaker.ObjectType(typeof(Text))]
		public HutongGames.PlayMaker.FsmObject description;
		public HutongGames.PlayMaker.FsmGameObject lockedIndicator;
		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmInt storeSectorNumber;
		[HutongGames.PlayMaker.UIHint(HutongGames.PlayMaker.UIHint.Variable)]
		public HutongGames.PlayMaker.FsmInt storeSectorFatePoints;
		[HutongGames.PlayMaker.ObjectType(typeof(Button))]
		public HutongGames.PlayMaker.FsmObject nextButton;
		[UnityEngine.Range(0, 1)]
		public HutongGames.PlayMaker.FsmFloat buttonDarkenMultiplier = new HutongGames.PlayMaker.FsmFloat { Value = 0.5f };

		int sectorIndex;

		public override void OnEnter()
		{
			var mq = mainQuestPrefab.Value as MainQuest;
			var buttonsGroup = buttonGroup.Value as VerticalLayoutGroup;

			// A stored number of 0 or less counts as no choice yet and selects sector 1 with its
			// starting fate points.
			if (storeSectorNumber.Value <= 0) {
				storeSectorNumber.Value = 1;
				storeSectorFatePoints.Value = mq.sectors[0].startFatePoints;
			}
			// Converts the stored 1-based number to an index and clamps it to the sector range.
			sectorIndex = UnityEngine.Mathf.Clamp(storeSectorNumber.Value - 1, 0, mq.sectors.Length - 1);

			// destroy previous buttons. make proper buttons
			foreach (UnityEngine.Transform transf in buttonsGroup.transform) {
				UnityEngine.Object.Destroy(transf.gameObject);
			}
			var completedSectors = UnityEngine.Mathf.Max(0, completedSectorCount.Value);
			int ind = 0;
			foreach (var item in mq.sectors) {
				var btn = UnityEngine.Object.Instantiate(
					(buttonProto.Value as Button),
					buttonsGroup.transform
				);
				btn.gameObject.SetActive(true);
				btn.name = item.name;
				// Sectors at indices up to completedSectors show their names: with 2 completed,
				// indices 0 to 2 are named, and index 3 shows lockedSector.name formatted with 4.
				btn.GetComponent<Text>().text = (ind <= completedSectors ? item.name : string.Format(mq.lockedSector.name, ind + 1));
				// A copy per iteration, so each listener keeps its own index instead of sharing
				// the loop variable.
				int capturedInd = ind;
				btn.onClick.AddListener(() => { ButtonClicked(capturedInd); });
				UpdateButtonColor(btn.GetComponent<Graphic>(), ind);
				++ind;
			}

			UpdateSectorSelection();
		}

		void ButtonClicked(int buttonIndex)
		{
			sectorIndex = buttonIndex;
			UpdateSectorSelection();
			storeSectorNumber.Value = sectorIndex + 1;
			// The fate points of the clicked sector are stored even when it is locked; for a
			// locked sector only the next button is disabled.
			storeSectorFatePoints.Value = (mainQuestPrefab.Value as MainQuest).sectors[sectorIndex].startFatePoints;

			// update all buttons
			var buttonsGroup = buttonGroup.Value as VerticalLayoutGroup;
			// Recolours buttons by child position, which matches the sector index as long as the
			// group's children are exactly the buttons made in OnEnter.
			for (int n = 0; n < buttonsGroup.transform.childCount; ++n) {
				var graphic = buttonsGroup.transform.GetChild(n).GetComponent<Graphic>();
				UpdateButtonColor(graphic, n);
			}
		}

		void UpdateButtonColor(Graphic buttonGraphic, int buttonIndex)
		{
			var gvs = GlobalVisualSettings.Instance;
			if (gvs != null) {
				// Color times float also scales alpha, so with the default 0.5 the unselected
				// buttons are both darker and more transparent.
				buttonGraphic.color = buttonIndex == sectorIndex ? gvs.uiColor : gvs.uiColor * buttonDarkenMultiplier.Value;
			}
		}

		void UpdateSectorSelection()
		{
			var mq = mainQuestPrefab.Value as MainQuest;
			if (mq == null || mq.sectors.Length <= 0) return;

			sectorIndex = UnityEngine.Mathf.Clamp(sectorIndex, 0, mq.sectors.Length - 1);
			var completedSectors = UnityEngine.Mathf.Max(0, completedSectorCount.Value);

			// Uses the same rule as the button labels: the index must be at most completedSectors
			// to be open.
			bool locked = sectorIndex > completedSectors;
			lockedIndicator.Value.SetActive(locked);
			// A locked sector shows the shared locked entry's sprite and description instead of
			// its own.
			var sectorInfo = locked ? mq.lockedSector : mq.sectors[sectorIndex];

			(name.Value as Text).text = (locked ? string.Format(mq.lockedSector.name, sectorIndex + 1) : mq.sectors[sectorIndex].name);
			{
				(image.Value as Image).sprite = sectorInfo.sprite;
			}
			(description.Value as Text).text = sectorInfo.description;
			(nextButton.Value as Button).interactable = (sectorIndex <= completedSectors);
		}
	}
}
