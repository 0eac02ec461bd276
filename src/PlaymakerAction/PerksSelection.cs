/*
 * Builds the perk-picking grid for the start-game screen and keeps the player's picks within a
 * fate budget. OnEnter destroys the old grid children, collects Perk components from the prefab
 * array plus the chosen mothership's ShipSpecificPerks, and creates one toggle element per perk.
 * Every toggle change, reset or hover updates the info panel and calls UpdateCostDisplay.
 * UpdateCostDisplay compares the summed repCost of ticked perks with TotalFate and enables or
 * disables toggles and the next button to match. When next is clicked and the cost fits, the
 * ticked prefabs are written to storeSelectedPerkPrefabs, the action finishes and finishedEvent is
 * sent. The perkGridElements list is filled in OnEnter and cleared in OnExit, and every other
 * method reads from it.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Perks selection in start game screen")]
    public class PerksSelection : FsmStateAction
    {
        /// <summary>
        /// The three fate values are added together by TotalFate to make the spending budget, and
        /// each one also has its own text block.
        /// </summary>
        public FsmInt prevRunFate;
        public FsmInt sectorFate;
        public FsmInt firstRunFate;

        [CheckForComponent(typeof(Ship))]
        public FsmGameObject chosenMothership;

        [ArrayEditor(VariableType.GameObject)]
        public FsmArray availablePerkPrefabs;

        [ArrayEditor(VariableType.GameObject)]
        public FsmArray storeSelectedPerkPrefabs;

        [ObjectType(typeof (GridLayoutGroup))]
        public FsmObject grid;


        [ObjectType(typeof (PerkUIGridElement))] //match the component to make it easier configure
        public FsmObject gridItemProto;

        [ObjectType(typeof (Text))]
        public FsmObject selectedItemName;

        [ObjectType(typeof (Image))]
        public FsmObject selectedItemImage;

        [ObjectType(typeof (Text))]
        public FsmObject selectedItemEffects;

        [ObjectType(typeof (Text))]
        public FsmObject selectedItemDescription;

        [ObjectType(typeof (Perk))]
        public FsmObject testPerk;

        [ObjectType(typeof (Text))]
        public FsmObject totalFateText;


        public FsmGameObject prevRunFateGo;

        [ObjectType(typeof (Text))]
        public FsmObject prevRunFateText;

        public FsmGameObject sectorFateGo;

        [ObjectType(typeof (Text))]
        public FsmObject sectorFateText;

        public FsmGameObject firstRunFateGo;

        [ObjectType(typeof (Text))]
        public FsmObject firstRunFateText;


        [ObjectType(typeof (Text))]
        public FsmObject selectedPerksTotalCost;


        [ObjectType(typeof (Button))]
        public FsmObject resetButton;

        [ObjectType(typeof (Button))]
        public FsmObject nextButton;


        public FsmGameObject perkInfoGroup;


        /// <summary>
        /// Holds the grid elements created in OnEnter, in grid order. Cost sums, hover detection,
        /// reset and the final selection all walk this list.
        /// </summary>
        List<PerkUIGridElement> perkGridElements = new List<PerkUIGridElement>();


        public FsmEvent finishedEvent;

        /// <summary>
        /// Recomputed on every read from the current variable values, so changes made elsewhere in
        /// the FSM show up on the next refresh. For example, prevRunFate 3, sectorFate 2 and
        /// firstRunFate 0 give 5.
        /// </summary>
        private int TotalFate
        {
            get { return prevRunFate.Value + sectorFate.Value + firstRunFate.Value; }
        }

        /// <summary>
        /// Button listeners are added here and removed in OnExit, so each entry into the state
        /// registers them once.
        /// </summary>
        public override void OnEnter()
        {
            (nextButton.Value as Button).onClick.AddListener(NextClicked);
            (resetButton.Value as Button).onClick.AddListener(ResetClicked);

            Transform gridTransform = (grid.Value as GridLayoutGroup).transform;

            // Object.Destroy is deferred until the end of the frame, so the old children are still
            // present while this loop walks the transform. The new elements are appended after
            // them.
            foreach (Transform child in gridTransform)
            {
                Object.Destroy(child.gameObject);
            }

            var allAvailablePerks = new List<Perk>();

            // Entries that are not GameObjects, or that carry no Perk component, are skipped
            // without notice.
            foreach (var item in availablePerkPrefabs.Values)
            {
                var pg = item as GameObject;
                if (pg != null)
                {
                    var p = pg.GetComponent<Perk>();
                    if (p != null)
                    {
                        allAvailablePerks.Add(p);
                    }
                }
            }

            // Perks specific to the mothership are appended after the general ones, so they come
            // last in the grid.
            if (chosenMothership.Value != null)
            {
                var ship = chosenMothership.Value.GetComponent<Ship>();
                if (ship != null)
                {
                    var mothershipPerks = ship.GetCachedComponent<ShipSpecificPerks>();
                    if (mothershipPerks != null)
                    {
                        allAvailablePerks.AddRange(mothershipPerks.perkPrefabs);
                    }
                }
            }


            // The list is emptied before refilling so it holds only the elements created in this
            // entry.
            perkGridElements.Clear();

            foreach (var perk in allAvailablePerks)
            {
                // Cloning the prototype component returns the PerkUIGridElement on the new copy,
                // parented under the grid. The copy is activated so it shows even when the
                // prototype is kept inactive.
                var guiElement =
                    Object.Instantiate(gridItemProto.Value as PerkUIGridElement, gridTransform);
                guiElement.gameObject.SetActive(true);
                guiElement.name = perk.displayName;
                guiElement.perkPrefab = perk;
                guiElement.repCost.text = perk.repCost.ToString();
                guiElement.image.sprite = perk.menuSprite;
                var p1 = perk; // the closure wont accept the iterator variable
                guiElement.toggle.onValueChanged.AddListener((bool ticked) =>
                {
                    OnToggleChanged(p1, ticked);
                });

                perkGridElements.Add(guiElement);
            }

            // The first refresh sets the cost texts and interactable states before anything is
            // ticked. The info panel stays hidden until a perk is hovered or ticked.
            UpdateCostDisplay();
            perkInfoGroup.Value.SetActive(false);
        }


        public override void OnExit()
        {
            (resetButton.Value as Button).onClick.RemoveListener(ResetClicked);
            (nextButton.Value as Button).onClick.RemoveListener(NextClicked);
            // Emptying the list stops any later OnUpdate or callback from reaching the old
            // elements. The objects themselves are destroyed on the next OnEnter.
            perkGridElements.Clear();
        }

        /// <summary>
        /// Checked every frame, and the first hovered element in grid order wins. When nothing is
        /// hovered, the panel keeps showing the last perk.
        /// </summary>
        public override void OnUpdate()
        {
            PerkUIGridElement hoverControl = null;

            foreach (var perkUIGridElement in perkGridElements)
            {
                if (perkUIGridElement.hoverableUI.hover)
                {
                    hoverControl = perkUIGridElement;
                    break;
                }
            }


            if (hoverControl != null)
            {
                UpdatePerkUI(hoverControl.perkPrefab);
            }
        }


        /// <summary>
        /// Unticking leaves the info panel unchanged, but the cost and availability are still
        /// recalculated.
        /// </summary>
        private void OnToggleChanged(Perk p, bool ticked)
        {
            if (ticked)
            {
                UpdatePerkUI(p);
            }
            UpdateCostDisplay();
        }

        /// <summary>
        /// The budget is checked again here, not only through the button's interactable state. The
        /// stored array keeps the grid order of the ticked perks.
        /// </summary>
        private void NextClicked()
        {
            int totalCost = SumPerksTotalRepCost();
            bool ok = TotalFate >= totalCost;
            if (ok)
            {
                var selected = new List<GameObject>();

                foreach (var perkUIGridElement in perkGridElements)
                {
                    if (perkUIGridElement.toggle.isOn)
                    {
                        selected.Add(perkUIGridElement.perkPrefab.gameObject);
                    }
                }

                // Finish is called before the event, so the action is complete when the FSM moves
                // on.
                storeSelectedPerkPrefabs.Values = selected.ToArray();
                Finish();
                Fsm.Event(finishedEvent);
            }
        }

        /// <summary>
        /// Setting isOn to false fires each toggle's onValueChanged, which already refreshes the
        /// costs. The final call covers the case where nothing was ticked.
        /// </summary>
        private void ResetClicked()
        {
            foreach (var perkUIGridElement in perkGridElements)
            {
                if (perkUIGridElement.toggle.isOn)
                {
                    perkUIGridElement.toggle.isOn = false;
                }
            }
            UpdateCostDisplay();
        }


        /// <summary>
        /// The panel is activated lazily on first use. Its four fields are then overwritten with
        /// the given perk, with effects listed one per line.
        /// </summary>
        private void UpdatePerkUI(Perk p)
        {
            if (!perkInfoGroup.Value.activeSelf)
            {
                perkInfoGroup.Value.SetActive(true);
            }

            (selectedItemName.Value as Text).text = p.displayName;
            (selectedItemImage.Value as Image).sprite = p.menuSprite;
            (selectedItemEffects.Value as Text).text = p.BuildEffects("\n");
            (selectedItemDescription.Value as Text).text = p.description;
        }

        /// <summary>
        /// A ticked toggle stays interactable so it can be unticked. An unticked one is enabled
        /// only if its cost fits in what is left. For example, with TotalFate 5 and 3 already
        /// ticked, 2 remain, so a cost-2 perk is enabled and a cost-3 perk is disabled.
        /// </summary>
        private void UpdateCostDisplay()
        {
            int totalCost = SumPerksTotalRepCost();

            foreach (var perkUIGridElement in perkGridElements)
            {
                perkUIGridElement.toggle.interactable = perkUIGridElement.toggle.isOn ||
                                                        perkUIGridElement.perkPrefab.repCost <= TotalFate - totalCost;
            }


            (selectedPerksTotalCost.Value as Text).text = totalCost.ToString();
            // No container is passed for the total, so its block is never hidden, even at zero.
            UpdateFateBlock(totalFateText, null, TotalFate);
            UpdateFateBlock(prevRunFateText, prevRunFateGo, prevRunFate.Value);
            UpdateFateBlock(sectorFateText, sectorFateGo, sectorFate.Value);
            UpdateFateBlock(firstRunFateText, firstRunFateGo, firstRunFate.Value);

            // With nothing ticked the cost is 0, so next is enabled unless TotalFate is negative.
            bool ok = TotalFate >= totalCost;
            (nextButton.Value as Button).interactable = ok;
        }

        /// <summary>
        /// Does nothing when the text object is unset. Otherwise it writes the value and shows the
        /// container only for non-zero values; for example, firstRunFate 0 hides firstRunFateGo.
        /// SetActive is called only when the state actually changes.
        /// </summary>
        private static void UpdateFateBlock(FsmObject fsmTextObj, FsmGameObject fsmGo, int value)
        {
            if (fsmTextObj.Value != null)
            {
                (fsmTextObj.Value as Text).text = value.ToString();

                bool show = value != 0;
                if (fsmGo != null && fsmGo.Value != null)
                {
                    if (fsmGo.Value.activeSelf != show)
                    {
                        fsmGo.Value.SetActive(show);
                    }
                }
            }
        }
        


        /// <summary>
        /// Adds the repCost of every ticked element. An empty or fully unticked grid gives 0.
        /// </summary>
        private int SumPerksTotalRepCost()
        {
            int totalCost = 0;
            foreach (var pg in perkGridElements)
            {
                if (pg.toggle.isOn)
                {
                    totalCost += pg.perkPrefab.repCost;
                }
            }
            return totalCost;
        }
    }
}
