/*
 * Drives a repair screen where a slider picks the health the ship should have after repair. Each
 * refresh simulates that repair to show the gain, its credit cost, the price per point, the health
 * fill and an affordability warning, and it enables the confirm button. Plus and minus buttons
 * step the slider by one. Every transaction here is a simulation, so health and credits never
 * change; the chosen amount only goes into storeRepairAmount.
 */
using HutongGames.PlayMaker;
using static SOLRETOR.Ownership;
using SOLRETOR.Space;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class ShopRepairManager : FsmStateAction {
        [RequiredField]
        [CheckForComponent(typeof(Shop))]
        public FsmOwnerDefault shop;
        [RequiredField]
        [ObjectType(typeof(Owner))]
        public FsmEnum buyer;
        [RequiredField]
        [ObjectType(typeof(Image))]
        public FsmObject healthFillImage;
        [RequiredField]
        [ObjectType(typeof(Text))]
        public FsmObject transactionCostInfo;
        [RequiredField]
        [ObjectType(typeof(Text))]
        public FsmObject transactionAmountInfo;
        public FsmGameObject warningIcon;
        [ObjectType(typeof(Text))]
        public FsmObject oneHealthRepairCostInfo;
        [RequiredField]
        [ObjectType(typeof(Slider))]
        public FsmObject slider;
        [ObjectType(typeof(Button))]
        public FsmObject plusOneButton;
        [ObjectType(typeof(Button))]
        public FsmObject minusOneButton;
        [ObjectType(typeof(Button))]
        public FsmObject confirmButton;
        [RequiredField]
        public FsmFloat storeSliderValue ;
        [RequiredField]
        public FsmInt storeRepairAmount;

        /// <summary>
        /// When false, the action finishes right after the entry refresh, so the displays are
        /// computed once on entering the state.
        /// </summary>
        public bool everyFrame;

        /// <summary>
        /// Target health taken from the slider, never lower than the ship's current health.
        /// </summary>
        int healthAfterRepair;
        /// <summary>
        /// Created on each entry and reused on every refresh; buyerHealth from the previous
        /// simulation is read before the next simulation runs.
        /// </summary>
        RepairTransactionMaker rtm;
        public override void OnEnter() {
            rtm = new RepairTransactionMaker();
            AddButtonListeners();
            DoIt(true);
            if (!everyFrame) {
                Finish();
            }
        }

        /// <summary>
        /// Removes exactly the listeners OnEnter added, so re-entering the state does not stack
        /// duplicate click handlers on the buttons.
        /// </summary>
        public override void OnExit() {
            RemoveButtonListeners();
        }
        
        void AddButtonListeners() {
            var b = plusOneButton.Value as Button;
            if (b!=null) b.onClick.AddListener(PlusOneClicked);
            b = minusOneButton.Value as Button;
            if (b!=null) b.onClick.AddListener(MinusOneClicked);
        }

        void RemoveButtonListeners() {
            var b = plusOneButton.Value as Button;
            if (b!=null) b.onClick.RemoveListener(PlusOneClicked);
            b = minusOneButton.Value as Button;
            if (b!=null) b.onClick.RemoveListener(MinusOneClicked);
        }
        

        /// <summary>
        /// Unity's Slider clamps the value to its range; the new position is picked up by the next
        /// refresh.
        /// </summary>
        void PlusOneClicked() {
            var s = (slider.Value as Slider);
            s.value++;
        }

        void MinusOneClicked() {
            var s = (slider.Value as Slider);
            s.value--;
        }

        public override void OnUpdate() {
            DoIt(false);
        }

        

        void DoIt(bool firstTime) {
            var shopGo = Fsm.GetOwnerDefaultTarget(shop);
            var s = shopGo != null? shopGo.GetComponent<Shop>() : null;
            var b = PerFrameCache.FindPlayerData((Owner)buyer.Value);
            int buyAmount = 0;

            var sld =  (slider.Value as Slider);
            // On entry, a zero-amount simulation fills buyerHealth and buyerHealthMax before the
            // slider is read, and the slider position is restored from storeSliderValue.
            if (firstTime) {
                rtm.DoTransaction(s, b, 0, true);
                sld.maxValue = rtm.buyerHealthMax;
                sld.value = storeSliderValue.Value;
            }
            // Example: at 120 of 200 health, a slider at 100 gives 120 and a repair of 0, while a
            // slider at 150 gives 150 and a repair of 30, costing 30 times the point price.
            healthAfterRepair = Mathf.Max((int)sld.value, rtm.buyerHealth);
            sld.value = healthAfterRepair;
            buyAmount = healthAfterRepair - rtm.buyerHealth;
            rtm.DoTransaction(s, b, buyAmount, true);

            // The max is applied again after the real simulation, so a change in the ship's
            // maximum health reaches the slider.
            sld.maxValue = rtm.buyerHealthMax;
            
            Image buyerHealthFill = healthFillImage.Value as Image;
            // The float cast avoids integer division, so 100 of 200 fills half the bar; the bar
            // shows current health, not health after the repair.
            buyerHealthFill.fillAmount = (float)rtm.buyerHealth/rtm.buyerHealthMax;
            
            (transactionAmountInfo.Value as Text).text = "+" + buyAmount +" HP";

            (transactionCostInfo.Value as Text).text = rtm.costCredits.ToString();
            
            if (warningIcon.Value != null) warningIcon.Value.SetActive(!rtm.canBuy);

            var cb = confirmButton.Value as Button;
            // Confirm is enabled only for a repair that is both affordable and greater than zero.
            if (cb!=null) cb.interactable = rtm.canBuy && buyAmount > 0;

            var c = oneHealthRepairCostInfo.Value as Text;
            if (c!=null) {
                c.text = rtm.shopHealthPointPrice.ToString();
            }
            
            storeRepairAmount.Value = buyAmount;
        }
    }
}
