/*
 * Drives a buy/sell panel for one resource between a buyer and a shop, using a signed amount where
 * positive buys and negative sells. The amount maps onto a slider from -1 to 1: the positive half
 * spans up to the buy limit and the negative half down to the sell limit. On entry the stored
 * amount places the slider; on later updates the slider sets the amount. Each pass evaluates the
 * amount through ResourceTransactionMaker, steps it toward zero until that direction is allowed,
 * then refreshes tanks, prices, warnings and cost text and writes the amount back to
 * storeTransactionAmount.
 */
using HutongGames.PlayMaker;
using SOLRETOR.Space;
using SOLRETOR.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction {
	[ActionCategory("SOLRETOR")]
	[Tooltip("...")]
	public class ShopResourceManager : FsmStateAction {
		[RequiredField]
		[CheckForComponent(typeof(Shop))]
		public FsmOwnerDefault shop;
		[RequiredField, ObjectType(typeof(Ownership.Owner))]
		public FsmEnum buyer;
		[RequiredField, ObjectType(typeof(ResourceTransactionMaker.Resource))]
		public FsmEnum resource;
		[RequiredField, ObjectType(typeof(Image))]
		public FsmObject shipTankFillImage;
		[RequiredField, ObjectType(typeof(Text))]
		public FsmObject shipTankFillText;
		[RequiredField, ObjectType(typeof(Image))]
		public FsmObject shopTankFillImage;
		[RequiredField, ObjectType(typeof(Text))]
		public FsmObject shopTankFillText;
		[RequiredField, ObjectType(typeof(Slider))]
		public FsmObject slider;
		[ObjectType(typeof(Button))]
		public FsmObject sliderPlusOneBtn;
		[ObjectType(typeof(Button))]
		public FsmObject sliderMinusOneBtn;
		[RequiredField, ObjectType(typeof(Text))]
		public FsmObject transactionCostInfo;
		[RequiredField, ObjectType(typeof(Text))]
		public FsmObject shopResourceBuyCost;
		[RequiredField, ObjectType(typeof(Text))]
		public FsmObject shopResourceSellCost;
		[RequiredField]
		public FsmInt storeTransactionAmount;
		public FsmGameObject warningIcon;
		[ObjectType(typeof(Text))]
		public FsmObject warningText;
		public FsmGameObject confirmButtonGO;
		public FsmGameObject confirmContainer;
		
		public bool everyFrame = false;
		
		/// <summary>
		/// Signed amount for the current pass; the buyer's tank gains it and the shop's tank loses
		/// it.
		/// </summary>
		private int transactionAmount;
		/// <summary>
		/// Limits from the most recent DoTransaction call; the sell limit is negated to form the
		/// slider's lower bound, so PlusOne, MinusOne and DoIt all map with the same range.
		/// </summary>
		private int lastMaxCanBuy;
		private int lastMaxCanSell;
		/// <summary>
		/// Created anew on each entry for the resource selected at that moment.
		/// </summary>
		private ResourceTransactionMaker rtm = null;
		
		public override void OnEnter()
		{
			// Restoring from the FSM variable lets a re-entered state resume the amount it ended
			// with.
			transactionAmount = storeTransactionAmount.Value;
			this.rtm = new ResourceTransactionMaker((ResourceTransactionMaker.Resource)resource.Value);
			var sp = sliderPlusOneBtn.Value as Button;
			if (sp != null) {
				// Listeners are added on every entry and removed in OnExit; without the removal,
				// repeated entries would stack them and one click would step several times.
				sp.onClick.AddListener(this.PlusOne);
			}
			var sm = sliderMinusOneBtn.Value as Button;
			if (sm != null) {
				sm.onClick.AddListener(this.MinusOne);
			}
			
			
			// Passing true makes the stored amount position the slider, rather than a stale slider
			// value overwriting the amount.
			DoIt(true);
			
			if (!everyFrame) {
				Finish();
			}
		}

		public override void OnExit()
		{
			var sp = sliderPlusOneBtn.Value as Button;
			if (sp != null) {
				sp.onClick.RemoveListener(this.PlusOne);
			}
			var sm = sliderMinusOneBtn.Value as Button;
			if (sm != null) {
				sm.onClick.RemoveListener(this.MinusOne);
			}
			
		}
		
		public override void OnUpdate()
		{
			DoIt(false);
		}
		
		/// <summary>
		/// Piecewise linear map: s in [0,1] goes to [0,rMax], s in [-1,0) goes to [rMin,0), with
		/// both bounds forced to include zero. With rMin=-10 and rMax=40, s=0.5 gives
		/// Lerp(0,40,0.5)=20, and s=-0.3 gives Lerp(-10,0,0.7)=-3.
		/// </summary>
		private static int SliderToResource(float s, int rMin, int rMax)
		{
			//s rangeMin: -1, rangeMax: 1
			//r rangeMin: rMin, rangeMax: rMax
			if (rMin > 0) rMin = 0;
			if (rMax < 0) rMax = 0;
			
			s = Mathf.Clamp(s, -1, 1);
			
			return s >= 0 
				? Mathf.RoundToInt(Mathf.Lerp(0, rMax, s)) 
				: Mathf.RoundToInt(Mathf.Lerp(rMin, 0, s + 1));
		}
		
		/// <summary>
		/// Inverse of SliderToResource: r=20 with rMax=40 gives 0.5, and r=-3 with rMin=-10 gives
		/// -0.3. A side with zero width returns 0 instead of dividing by zero. The clamp keeps the
		/// result within -1..1.
		/// </summary>
		private static float ResourceToSlider(int r, int rMin, int rMax)
		{
			if (rMin > 0) rMin = 0;
			if (rMax < 0) rMax = 0;
			
			r = Mathf.Clamp(r, rMin, rMax);
			
			return r >= 0 
				? rMax != 0 ? (float)(r) / rMax : 0  
				: rMin != 0 ? -(float)(r) / rMin : 0;
		}
		
		/// <summary>
		/// Reads the amount back from the slider, adds one and writes the slider; ResourceToSlider
		/// clamps at the buy limit. DoIt reads the new slider position on its next run.
		/// </summary>
		private void PlusOne()
		{
			var s = slider.Value as Slider;
			var r = SliderToResource(s.value, -lastMaxCanSell, lastMaxCanBuy);
			s.value = ResourceToSlider(r + 1, -lastMaxCanSell, lastMaxCanBuy);
		}
		
		private void MinusOne()
		{
			var s = slider.Value as Slider;
			var r = SliderToResource(s.value, -lastMaxCanSell, lastMaxCanBuy);
			s.value = ResourceToSlider(r - 1, -lastMaxCanSell, lastMaxCanBuy);
		}
		
		private void DoIt(bool firstTime)
		{
			var go = Fsm.GetOwnerDefaultTarget(this.shop);
			var shop = go != null 
				? go.GetComponent<Shop>() 
				: null;
			var playerData = PerFrameCache.FindPlayerData((Ownership.Owner)buyer.Value);
			var s = slider.Value as Slider;
			
			
			
			// On entry the stored amount drives the slider; on later frames the slider drives the
			// amount. The limits come from a trial transaction of the stored amount first, because
			// the slider mapping needs them and the walk-down below needs its verdict.
			if (firstTime) {
				this.rtm.DoTransaction(shop, playerData, transactionAmount, true);
				lastMaxCanBuy = rtm.maxCanBuy;
				lastMaxCanSell = rtm.maxCanSell;
				s.value = ResourceToSlider(transactionAmount, -lastMaxCanSell, lastMaxCanBuy);
			} else {
				// Rounding can leave the slider a little off from the amount it maps to; the snap
				// after the loop handles the zero case.
				transactionAmount = SliderToResource(s.value, -lastMaxCanSell, lastMaxCanBuy);
				
				this.rtm.DoTransaction(shop, playerData, transactionAmount, true);
				lastMaxCanBuy = rtm.maxCanBuy;
				lastMaxCanSell = rtm.maxCanSell;
			}
			
			// Walk-down: while a nonzero amount is not allowed in its direction, step it one unit
			// toward zero, re-evaluate and move the slider. For example, buying 12 when only 9 is
			// affordable takes three steps. The loop ends at the first allowed amount or at zero,
			// so it runs at most |amount| times; the exits happen through the breaks.
			for (
				bool exitLoop = (transactionAmount > 0 && rtm.canBuy)
				|| (transactionAmount < 0 && rtm.canSell)
				|| (transactionAmount == 0);
			!exitLoop; )
			{
				
				if (transactionAmount > 0) --transactionAmount;
			
				if (transactionAmount < 0) ++transactionAmount;
				
				this.rtm.DoTransaction(shop, playerData, transactionAmount, true);
				lastMaxCanBuy = rtm.maxCanBuy;
				lastMaxCanSell = rtm.maxCanSell;
				s.value = ResourceToSlider(transactionAmount, -lastMaxCanSell, lastMaxCanBuy);
				
				if (transactionAmount > 0 && rtm.canBuy) {
					break;
				} else if (transactionAmount < 0 && rtm.canSell) {
					break;
				} else if (transactionAmount == 0) {
					break;
				}
			}
			// Small slider offsets round to zero (with a buy limit of 40, s=0.01 gives 0.4, which
			// rounds to 0), so the slider is centred to match.
			if (transactionAmount == 0 && s.value != 0) {
				s.value = 0;
			}
			
			
			(shopResourceSellCost.Value as Text).text = rtm.shopSellPrice.ToString();
			(shopResourceBuyCost.Value as Text).text = rtm.shopBuyPrice.ToString();
			
			var img = shipTankFillImage.Value as Image;
			// The ship tank shows its level after the transaction, as a fraction of its maximum;
			// the shop tank below mirrors it by subtracting the amount.
			int amountAfter = rtm.buyerResource + transactionAmount;
			img.fillAmount = amountAfter / (float)rtm.buyerResourceMax;
			(shipTankFillText.Value as Text).text = amountAfter.ToString();
			
			img = shopTankFillImage.Value as Image;
			amountAfter = rtm.shopResource - transactionAmount;
			img.fillAmount = amountAfter / (float)rtm.shopResourceMax;
			(shopTankFillText.Value as Text).text = amountAfter.ToString();
			
			if (confirmContainer.Value != null)
			{
				// The confirm container is shown only for a nonzero amount, and SetActive is
				// called only when the state changes.
				var val = transactionAmount != 0;
				if (confirmContainer.Value.activeSelf != val) {
					confirmContainer.Value.SetActive(val);
				}
			}
			
			if (warningIcon.Value != null) {
				// The icon appears only when neither direction is allowed. The text is rewritten
				// only for the direction that failed; otherwise it keeps its last value.
				warningIcon.Value.SetActive(!(rtm.canSell || rtm.canBuy));
				var warningText = this.warningText.Value as Text;
				if (warningText != null) {
					if (transactionAmount < 0 && !rtm.canSell) {
						warningText.text = "can't sell that much";
					} else if (transactionAmount > 0 && !rtm.canBuy) {
						warningText.text = "can't buy that much";
					}
				}
			}
			
			if (confirmButtonGO.Value != null) {
				confirmButtonGO.Value.SetActive(rtm.canSell || rtm.canBuy);
			}
			
			var transactionCostText = this.transactionCostInfo.Value as Text;
			// A zero amount counts as a buy here, but FormatCost returns empty text for zero
			// anyway.
			transactionCostText.text = this.FormatCost(transactionAmount >= 0, 
			                                           transactionAmount, 
			                                           rtm.costCredits);
			
			// Written back so the amount survives the state exiting and entering again.
			storeTransactionAmount.Value = transactionAmount;
		}
		
		/// <summary>
		/// Builds the confirmation text. Zero yields an empty string. For a sell, the amount and
		/// cost are both negated so the amount reads as a positive quantity. The plural-aware
		/// provider formats the numbers, and resource values without a case fall back to
		/// "resource".
		/// </summary>
		private string FormatCost(bool buy, int transactionAmount, int transactionCost)
		{
			if (transactionAmount == 0) {
				return string.Empty;
			} else if (!buy) {
				transactionAmount = -transactionAmount;
				transactionCost = -transactionCost;
			}
			
			string resrc;
			switch ((ResourceTransactionMaker.Resource)resource.Value) {
			case ResourceTransactionMaker.Resource.Fuel:
				resrc = "fuel";
				break;
			case ResourceTransactionMaker.Resource.Organics:
				resrc = "organics";
				break;
			case ResourceTransactionMaker.Resource.Explosives:
				resrc = "explosives";
				break;
			case ResourceTransactionMaker.Resource.Exotics:
				resrc = "exotics";
				break;
			case ResourceTransactionMaker.Resource.Synthetics:
				resrc = "synthetics";
				break;
			case ResourceTransactionMaker.Resource.Metals:
				resrc = "metals";
				break;
			default:
				resrc = "resource";
				break;
			}
			
			return string.Format(new SOLRETOR.PluralFormatProvider(), 
			                     "{0} {1} {2}\nfor {3} credits", 
			                     buy ? "Buy" : "Sell",
			                     transactionAmount, 
			                     resrc, 
			                     transactionCost);
		}
	}
}
