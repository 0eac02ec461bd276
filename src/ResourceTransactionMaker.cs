/*
 * Handles shop trades for six resource kinds and provides a formatter that adds singular or plural
 * words to counts. A ResourceTransactionMaker is built for one resource. Each DoTransaction call
 * reads that resource's shop stock, capacity and prices, plus the buyer's stock, soft max and
 * credits, and clamps them into consistent ranges. It then works out buy and sell limits and the
 * credit cost. When not simulating and the trade is allowed, it moves the goods and credits. A
 * positive amount buys from the shop, a negative amount sells to it, and the results stay in
 * public fields for display.
 */
using System;
using UnityEngine;
using SOLRETOR.Space;
using static SOLRETOR.Ownership;

namespace SOLRETOR {

    /// <summary>
    /// Formats an int followed by a singular or plural word taken from the format string.
    /// </summary>
    public class PluralFormatProvider : IFormatProvider, ICustomFormatter {

        public object GetFormat (Type formatType)
        {
            // Returns itself for every requested type, so String.Format passes each formatted
            // argument to the Format method below.
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // Arguments with no format, or that are not int, are printed with their own ToString.
            if (format == null || !(arg is int))
                return arg.ToString();
            var n = (int)arg;
            string[] parts = format.Split(';');
            // Example: with format "crate;crates", 1 gives "1 crate", while 0, 3 or any negative
            // count gives the plural form, such as "3 crates".
            var partIndex = n == 1? 0 : 1;
            return n + " " + parts[partIndex];
        }
    }

    public class ResourceTransactionMaker {
        public enum Resource {
            Fuel,
            Organics,
            Explosives,
            Exotics,
            Synthetics,
            Metals,
        }
        /// <summary>
        /// Set at construction; it selects which shop and player fields every switch below reads
        /// and writes.
        /// </summary>
        public Resource resource;


        /// <summary>
        /// Results of the last DoTransaction call, overwritten on each call.
        /// </summary>
        public int maxCanBuy;
        public int maxCanSell;
        public bool canBuy;
        public bool canSell;
        public int costCredits;
        public bool completed;

        /// <summary>
        /// Initial values only; DoTransaction resets these to its own fallbacks before reading any
        /// shop or buyer.
        /// </summary>
        public int shopResource = 500;
        public int shopResourceMax = 1000;
        public int shopBuyPrice = 3;
        public int shopSellPrice = 2;
        public int buyerCredits = 49;
        public int buyerMaxMat = 99;
        public int buyerResource = 100;
        public int buyerResourceMax = 200;
        public ResourceTransactionMaker(Resource r) {
            resource = r;
        }
        public void DoTransaction(Shop shop, PlayerData buyer, int transactionAmount, bool simulate) {
            // A null shop leaves these fallback figures in place: 500 in stock out of 1000
            // capacity, buying at 3 and selling at 2.
            shopResource = 500;
            shopResourceMax = 1000;
            shopBuyPrice = 3;
            shopSellPrice = 2;
            if (shop != null) {
                GetShopResourceData(shop, out shopResource, out shopResourceMax, out shopBuyPrice, out shopSellPrice);
            }

            // A null buyer leaves these fallbacks in place: 150 held out of 200, with 300 credits.
            buyerResource = 150;
            buyerResourceMax = 200;
            buyerCredits = 300;
            if (buyer != null) {
                GetBuyerResourceData(buyer, out buyerResource, out buyerResourceMax, out buyerCredits);
            }
            
            // Example with the fallbacks: the shop holds 500 and the buyer has room for 50, so
            // maxCanBuy is 50; the inner Max keeps the room at 0 when the buyer is over its soft
            // max.
            maxCanBuy = Mathf.Min(shopResource, Mathf.Max(0, buyerResourceMax - buyerResource));
            // Selling is capped both by the buyer's stock and by the shop's free capacity:
            // min(150, 1000 - 500) is 150.
            maxCanSell = Mathf.Min(buyerResource, shopResourceMax - shopResource);
            // Selling uses the sell price and gives a negative cost: selling 10 at price 2 gives
            // -20, which later adds 20 credits.
            costCredits = transactionAmount * (transactionAmount < 0 ? shopSellPrice : shopBuyPrice);
            // Selling needs an amount of zero or less whose size is at most maxCanSell.
            canSell = transactionAmount <= 0 && transactionAmount >= -maxCanSell;
            // Buying needs a positive amount within maxCanBuy and enough credits; with 300 credits
            // at price 3, credits allow up to 100 units.
            canBuy = transactionAmount > 0 && transactionAmount <= maxCanBuy && buyerCredits >= costCredits;
            // Reset on every call, so a reused maker never reports an earlier success.
            completed = false;

            if (!simulate) {
                // An amount of zero passes the sell test, so a real call with zero marks the trade
                // completed without moving any goods or credits.
                if (canSell || canBuy) {
                    // Each case changes the buyer's goods, then moves the shop stock the opposite
                    // way; subtracting a negative sell amount raises the shop's stock.
                    switch(resource) {
                        case Resource.Fuel:
                        {
                            // Zero falls on the buy side here and calls Add with 0.
                            if(transactionAmount >= 0) {
                                buyer.Fuel.Add(transactionAmount, "buy");
                            } else {
                                buyer.Fuel.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.fuelAvailable -= transactionAmount;
                            break;
                        }
                        case Resource.Organics:
                        {
                            if(transactionAmount >= 0) {
                                buyer.Organics.Add(transactionAmount, "buy");
                            } else {
                                buyer.Organics.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.organicsAvailable -= transactionAmount;
                            break;
                        }
                        case Resource.Explosives:
                        {
                            if(transactionAmount >= 0) {
                                buyer.Explosives.Add(transactionAmount, "buy");
                            } else {
                                buyer.Explosives.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.explosivesAvailable -= transactionAmount;
                            break;
                        }
                        case Resource.Exotics:
                        {
                            if(transactionAmount >= 0) {
                                buyer.Exotics.Add(transactionAmount, "buy");
                            } else {
                                buyer.Exotics.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.exoticsAvailable -= transactionAmount;
                            break;
                        }
                        case Resource.Synthetics:
                        {
                            if(transactionAmount >= 0) {
                                buyer.Synthetics.Add(transactionAmount, "buy");
                            } else {
                                buyer.Synthetics.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.syntheticsAvailable -= transactionAmount;
                            break;
                        }
                        case Resource.Metals:
                        {
                            if(transactionAmount >= 0) {
                                buyer.Metals.Add(transactionAmount, "buy");
                            } else {
                                buyer.Metals.Consume(-transactionAmount, "sell");
                            }
                            if(shop != null) shop.metalsAvailable -= transactionAmount;
                            break;
                        }
                        default:
                            // Only values outside the six named enum members reach this branch.
                            throw new Exception("Shouldn't happen, no enum case for " + resource);
                    }
                    // Subtracting the cost lowers credits on a buy and raises them on a sell,
                    // since a sell cost is negative.
                    var newCredits = buyer.Credits - costCredits;
                    if (newCredits < 0) {
                        Debug.LogWarning("Credits would be less than zero after shop resource transaction for "+ costCredits +", clamping to 0. Error in shop code?");
                        buyer.Credits = 0;
                    }
                    else {
                        buyer.Credits = newCredits;
                    }
                    
                    // A zero cost is tagged as a buy.
                    buyer.creditsChangeReasons.Add(costCredits >= 0 ? "buy" : "sell");
                    completed = true;
                }
            }
        }

        /// <summary>
        /// Reads the buyer's total and soft max for the chosen resource, along with credits, and
        /// clamps them so that 0 &lt;= stock &lt;= max and credits &gt;= 0.
        /// </summary>
        void GetBuyerResourceData(PlayerData pd, out int resourceAvail, out int resourceMax, out int credits) {
            credits = pd.Credits;
            switch(resource) {
                case Resource.Fuel:
                {
                    resourceAvail = pd.Fuel.Total;
                    resourceMax = pd.Fuel.SoftMax;
                    break;
                }
                case Resource.Organics:
                {
                    resourceAvail = pd.Organics.Total;
                    resourceMax = pd.Organics.SoftMax;
                    break;
                }
                case Resource.Explosives:
                {
                    resourceAvail = pd.Explosives.Total;
                    resourceMax = pd.Explosives.SoftMax;
                    break;
                }
                case Resource.Exotics:
                {
                    resourceAvail = pd.Exotics.Total;
                    resourceMax = pd.Exotics.SoftMax;
                    break;
                }
                case Resource.Synthetics:
                {
                    resourceAvail = pd.Synthetics.Total;
                    resourceMax = pd.Synthetics.SoftMax;
                    break;
                }
                case Resource.Metals:
                {
                    resourceAvail = pd.Metals.Total;
                    resourceMax = pd.Metals.SoftMax;
                    break;
                }
                default:
                    throw new Exception("Shouldn't happen, no enum case for " + resource);
            }   

            // The max is made non-negative before it bounds the stock, so the third clamp always
            // has a valid range; a stock of 250 with a max of 200 becomes 200.
            resourceAvail = Clamp(resourceAvail, 0, int.MaxValue, "player resourceAvail");
            resourceMax = Clamp(resourceMax, 0, int.MaxValue, "player resourceMax");
            resourceAvail = Clamp(resourceAvail, 0, resourceMax, "player resourceAvail2");
            credits = Clamp(credits, 0, int.MaxValue, "player credits");
        }

        /// <summary>
        /// Reads stock, capacity and both prices for the chosen resource from the shop, then clamps
        /// them, using the shop's name as the label in error logs.
        /// </summary>
        void GetShopResourceData(Shop shop, out int resourceAvailable, out int resourceCapacity, out int buyPrice, out int sellPrice) {
            switch(resource) {
                case Resource.Fuel:
                {
                    resourceAvailable = shop.fuelAvailable;
                    resourceCapacity = shop.fuelCapacity;
                    buyPrice = shop.fuelBuyPrice;
                    sellPrice = shop.fuelSellPrice;
                    break;
                }
                case Resource.Organics:
                {
                    resourceAvailable = shop.organicsAvailable;
                    resourceCapacity = shop.organicsCapacity;
                    buyPrice = shop.organicsBuyPrice;
                    sellPrice = shop.organicsSellPrice;
                    break;
                }
                case Resource.Explosives:
                {
                    resourceAvailable = shop.explosivesAvailable;
                    resourceCapacity = shop.explosivesCapacity;
                    buyPrice = shop.explosivesBuyPrice;
                    sellPrice = shop.explosivesSellPrice;
                    break;
                }
                case Resource.Exotics:
                {
                    resourceAvailable = shop.exoticsAvailable;
                    resourceCapacity = shop.exoticsCapacity;
                    buyPrice = shop.exoticsBuyPrice;
                    sellPrice = shop.exoticsSellPrice;
                    break;
                }
                case Resource.Synthetics:
                {
                    resourceAvailable = shop.syntheticsAvailable;
                    resourceCapacity = shop.syntheticsCapacity;
                    buyPrice = shop.syntheticsBuyPrice;
                    sellPrice = shop.syntheticsSellPrice;
                    break;
                }
                case Resource.Metals:
                {
                    resourceAvailable = shop.metalsAvailable;
                    resourceCapacity = shop.metalsCapacity;
                    buyPrice = shop.metalsBuyPrice;
                    sellPrice = shop.metalsSellPrice;
                    break;
                }
                default:
                    throw new Exception("Shouldn't happen, no enum case for " + resource);
            }   

            resourceAvailable = Clamp(resourceAvailable, 0, int.MaxValue, shop.name);
            resourceCapacity = Clamp(resourceCapacity, 0, int.MaxValue, shop.name);
            resourceAvailable = Clamp(resourceAvailable, 0, resourceCapacity, shop.name);
            // Prices are raised to at least 1, so a buy costs at least one credit per unit and a
            // sell pays at least one.
            buyPrice = Clamp(buyPrice, 1, int.MaxValue, shop.name);
            sellPrice = Clamp(sellPrice, 1, int.MaxValue, shop.name);
        }

        /// <summary>
        /// Returns the value bounded to [min, max] and logs an error naming the field whenever it
        /// has to change it; min is checked first.
        /// </summary>
        static int Clamp(int value, int min, int max, string name) {
            if (value < min) {
                Debug.LogError(name + ": " + value + " < " + min + ", but it shouldn't be. fixing");
                return min;
            }
            if (value > max) {
                Debug.LogError(name + ": " + value + " > " + max + ", but it shouldn't be. fixing");
                return max;
            }
            return value;
        }
    }
}
