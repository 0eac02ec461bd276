/*
 * Prices a repair of some number of health points and, unless simulating, applies it. Health rises
 * by the amount, and credits fall by the amount times the shop's point price. Public fields keep
 * the inputs and results of the last call for display.
 */
using UnityEngine;
using SOLRETOR.Space;

namespace SOLRETOR {
    public class RepairTransactionMaker {
        public bool canBuy;
        public int costCredits;
        public bool completed;

        public int shopHealthPointPrice = 3;
        public int buyerCredits = 49;
        public int buyerHealth = 100;
        public int buyerHealthMax = 200;

        public void DoTransaction(Shop shop, PlayerData buyer, int transactionAmount, bool simulate) {
            shopHealthPointPrice = 3;
            if (shop != null) {
                shopHealthPointPrice = shop.healthPointPrice;
            }

            // These fallbacks stay in place when there is no buyer ship; the field initializers
            // above are overwritten on every call.
            buyerHealth = 100;
            buyerHealthMax = 200;
            buyerCredits = 300;
            var s = buyer!=null? buyer.Ship : null;
            if (s != null) {
                buyerHealth = s.Health;
                buyerHealthMax = s.MaxHealth;
                buyerCredits = buyer.Credits;
            }

            // Example: 20 points at price 3 cost 60, so with 49 credits canBuy is false; the test
            // looks only at credits, not at room left below max health.
            costCredits = transactionAmount * shopHealthPointPrice;
            canBuy = buyerCredits >= costCredits;
            completed = false;
            if (!simulate) {
                if (canBuy) {
                    buyer.Ship.Health += transactionAmount;
                    // If credits still fall short at commit time, a warning is logged and credits
                    // are set to 0 rather than going negative.
                    if (buyer.Credits < costCredits) {
                        Debug.LogWarning("Credits would be less than zero after shop repair for "+ costCredits +", clamping to 0. Error in shop code?");
                        buyer.Credits = 0;
                    }
                    else {
                        buyer.Credits -= costCredits;
                    }
                    buyer.creditsChangeReasons.Add("repair");
                    completed = true;
                }
            }
        }
    }
}
