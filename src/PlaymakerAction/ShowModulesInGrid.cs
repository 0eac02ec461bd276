/*
 * Fills a GridLayoutGroup with one element per module GameObject in moduleGOs, each cloned from a
 * template element. When showGrid is false, the grid is hidden and nothing else happens. Elements
 * are rebuilt only when the array contents differ from the copy taken at the last rebuild, so
 * running every frame does not recreate them each time. Empty elements can pad the grid out to
 * width × height.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShowModulesInGrid : FsmStateAction {
		public FsmBool showGrid;
		public FsmInt gridWidth;
		public FsmInt gridHeight;
		public FsmBool dontUseGridWidthConstraint;
		
		[ArrayEditor(VariableType.GameObject, "",0,0,65536)]
		public FsmArray moduleGOs;
		[CheckForComponent(typeof(GridLayoutGroup))]
		public FsmGameObject uiGrid;
		[CheckForComponent(typeof(ModuleUIGridElement))]
		public FsmGameObject uiGridElement;
		public bool addEmptyElements;
		
		public bool everyFrame = false;
		
		/// <summary>
		/// Copy of moduleGOs at the last rebuild, compared on every run to decide whether to
		/// rebuild.
		/// </summary>
		private object[] lastModuleGOs;
		
		public override void OnEnter()
		{
			this.UpdateGrid();
			
			if (!everyFrame) {
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			this.UpdateGrid();
		}

		private void ClearUIGrid()
		{
			// Use a foreach loop to enumerate the transform.
			foreach (Transform child in this.uiGrid.Value.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		private void UpdateGrid()
		{
			this.uiGrid.Value.SetActive(this.showGrid.Value);
			
			if (!showGrid.Value) {
				return;
			}
			
			var ggl = this.uiGrid.Value.GetComponent<GridLayoutGroup>();
			
			// The constraint count is reapplied on every run, not only when the grid is rebuilt.
			if (!dontUseGridWidthConstraint.Value) {
				ggl.constraintCount = this.gridWidth.Value;
			}
			
			if (!SolretorUtil.ArrayContentsEqual(this.lastModuleGOs, this.moduleGOs.Values)) {
				this.ClearUIGrid();
				
				int nElementsAdded = 0;
				
				foreach (var val in this.moduleGOs.Values) {
					// Null entries are skipped and not counted, so padding fills their slots. With
					// a 4×2 grid and 5 modules, 3 empty elements are added.
					if (val == null) {
						continue;
					}
					var module = (val as GameObject).GetComponent<ModuleData>();
					this.CreateGridElement(module);
					
					nElementsAdded++;
				}
		
				if (addEmptyElements) {
					while (nElementsAdded < gridWidth.Value * gridHeight.Value) {
						this.CreateGridElement(null);
						nElementsAdded++;
					}
				}
				
				// Cloning the array keeps the snapshot unaffected by later writes to the same
				// Values array.
				this.lastModuleGOs = this.moduleGOs.Values.Clone() as object[];
			}
		}
		
		private void CreateGridElement(ModuleData module)
		{
			var go = GameObject.Instantiate(this.uiGridElement.Value);
			// The clone takes the template's active state, so it is activated in case the template
			// is kept hidden.
			go.gameObject.SetActive(true);
			var elem = go.GetComponent<ModuleUIGridElement>();
			if (module != null) {
				elem.itemGo = module.gameObject;
				elem.image.sprite = module.image;
				if (elem.healthFilledImage != null) {
					// The fill shows missing health: health 30 of 100 gives 1 - 0.3 = 0.7.
					elem.healthFilledImage.fillAmount = 1 - module.Health / (float) module.MaxHealth;
				}
				elem.image.enabled = module.image != null;
				elem.text.enabled = false;
				elem.hoverable.SetDataSource(module.GetCachedComponent<HoverableModule>(true));
			} else {
				if (elem.healthFilledImage != null) {
					elem.healthFilledImage.fillAmount = 0;
				}
				elem.image.enabled = false;
				elem.text.enabled = false;
			}
			
			go.transform.SetParent(this.uiGrid.Value.transform);
			

			// Parenting can change the clone's scale, so the scale is reset to one afterwards.
			go.transform.localScale = Vector3.one;
		}
	}
}
