/*
 * Gives a star a random color within rgbMin..rgbMax and paints it onto every sprite under its
 * starmap and sector icons. Init picks the color once; Load restores the saved color and clears
 * the randomize flag before calling Init, so a loaded star keeps its color. Save writes the
 * transform, color, FSM state, secondary components and children. FSM links are resolved one frame
 * after load.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SOLRETOR.UI;

namespace SOLRETOR {
	public class Star : MonoBehaviourExtended, IPrimaryLoadSave, IAutoInit, IHoverMessageHandlers, ISelectHandler {
		/// <summary>
		/// Cleared after the first pick and by Load, so later Init calls from Start or IAutoInit
		/// don't reroll.
		/// </summary>
		bool shouldRandomize = true;
		[Range(0, 1)]
		public float rgbMin;
		[Range(0, 1)]
		public float rgbMax = 1;

		Color color;

		public SpriteRenderer starmapIcon;
		public SpriteRenderer sectorIcon;
		
		// modding support

		[SerializeField]
		#pragma warning disable 0414
		private bool isSaveable = true;
		// IPrimaryLoadSave
		public bool IsSaveable { get { return isSaveable; } }

		PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(true); } }

		void Start() {
			Init();
		}
		public void Init() {
			if (shouldRandomize) {
				// Each channel is drawn on its own, inclusive at both ends; alpha stays 1.
				color = new Color(
					Random.Range(rgbMin, rgbMax), 
					Random.Range(rgbMin, rgbMax), 
					Random.Range(rgbMin, rgbMax)
				);
				shouldRandomize = false;
			}

			// The true argument includes inactive children.
			starmapIcon.GetComponentsInChildren<SpriteRenderer>(true).ForEach(sr => sr.color = color);
			sectorIcon.GetComponentsInChildren<SpriteRenderer>(true).ForEach(sr => sr.color = color);
		}

		#region Save & load methods

		public bool Save(string filePrefix) {
			if (!IsSaveable) {
				// modded game ... do not save anything
				return false;
			}

			using (var writer = ES2Writer.Create(filePrefix + ".txt")) {
				writer.Write(transform, "transform");
				writer.Write(color, "color");
				SavegameManager.SaveFsm(writer, Fsm);
				SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
				SavegameManager.SaveChildren(filePrefix, gameObject, writer);

				writer.Save();
			}

			return true;
		}

		public void Load(string filePrefix, IPrefabFinder pf) {
			using (var reader = ES2Reader.Create(filePrefix + ".txt")) {
				reader.ReadComponent("transform", gameObject);
				color = reader.Read<Color>("color");
				var gp = SavegameManager.LoadFsm(reader, Fsm, pf);
				// link next frame, because FSM might not be initialized yet
				this.RunNextFrame(Link, gp);
				SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
				SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);

				// don't randomize
				shouldRandomize = false;
				// Reapplies the restored color to the icons.
				Init();
			}
		}

		public void Link(GoLinkerParams p) {
			SavegameManager.LinkFsm(p, Fsm);
		}

		#endregion Save & load methods


		#region UI sounds

		public void OnHoverEnter() {
			var audioPlayer = UIAudioPlayer.Instance;
			if (audioPlayer != null) {
				audioPlayer.PlayOneShot(audioPlayer.defaultStarHover);
			}
		}

		public void OnHoverExit() { }

		public void OnSelect(BaseEventData eventData) {
			var audioPlayer = UIAudioPlayer.Instance;
			if (audioPlayer != null) {
				audioPlayer.PlayOneShot(audioPlayer.defaultStarSelect);
			}
		}

		#endregion UI sounds
	}
}
