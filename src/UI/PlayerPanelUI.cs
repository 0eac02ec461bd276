/*
 * Drives the player's HUD panel: every frame it looks up the PlayerData for showFor and writes
 * crew, credits, reputation, cargo resources, power, shield and health into Text labels and fill
 * bars. Each shown value has its own ResourceBlock. The block remembers the last value written,
 * rewrites the label only on a change, spawns a floating signed popup with the deduplicated change
 * reasons, and fades the label and bar colour along changingAnim. Health is also drawn as a row of
 * instantiated pieces that switch between healthy and lost visuals. Tooltips for shield, power and
 * each cargo resource are built as multi-line strings from modules, the power distributor and
 * producer/consumer lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.UI
{
    /// <summary>
    /// Start must run before Update, since Update uses the blocks that Start creates.
    /// </summary>
    public class PlayerPanelUI : MonoBehaviourExtended
    {
        /// <summary>
        /// Per-value display state: it holds the last value and max written to the label, plus a
        /// timer since the last change that drives the highlight fade.
        /// </summary>
        private class ResourceBlock
        {
            public int resouceChangeSize;
            public float animDuration;
            public Color textChangingColor;
            public AnimationCurve changingAnim;
            public float risingTextSpeed;
            public Color barColor;

            private int lastValue, lastMaxValue;
            private float timer;

            /// <summary>
            /// Starts from built-in defaults, then copies the animation settings from the owning
            /// panel; barColor stays white unless one is passed. lastValue and lastMaxValue start
            /// at -1, so the first Show counts as a change (unless both values are -1), while
            /// FireRaisingText skips the popup for that first fill.
            /// </summary>
            public ResourceBlock(PlayerPanelUI ui, Color? barColor = null)
            {
                this.resouceChangeSize = 20;
                this.animDuration = 6;
                this.textChangingColor = Color.green;
                this.changingAnim = AnimationCurve.Linear(0, 0, 1, 0);
                this.risingTextSpeed = 10;
                this.barColor = Color.white;
                
                this.lastValue = -1;
                this.lastMaxValue = -1;

                this.resouceChangeSize = ui.resouceChangeSize;
                this.animDuration = ui.animDuration;
                this.textChangingColor = ui.textChangingColor;
                this.changingAnim = ui.changingAnim;
                this.risingTextSpeed = ui.risingTextSpeed;
                if (barColor != null)
                {
                    this.barColor = barColor.Value;
                }
            }

            /// <summary>
            /// Update reads this before calling Show, so the previous health is still known after
            /// Show overwrites it.
            /// </summary>
            public int LastValue { get { return lastValue; } }
            public int LastMaxValue { get { return lastMaxValue; } }

            /// <summary>
            /// Shows a PlayerResource as "Total / SoftMax" and feeds its changeReasons into the
            /// popup.
            /// </summary>
            public bool Show(PlayerResource r, Text text, GameObject changeShowPos)
            {
                return PrivateShow(r.Total, r.SoftMax, text, changeShowPos, null, r.changeReasons);
            }

            /// <summary>
            /// Passing int.MaxValue as the max makes PrivateShow print only the current value, with
            /// no cap.
            /// </summary>
            public bool Show(int curValue, Text text, GameObject changeShowPos, List<string> changeReasons)
            {
                return PrivateShow(curValue, int.MaxValue, text, changeShowPos, null, changeReasons);
            }

            /// <summary>
            /// Capped value with an optional fill bar; no change reasons are attached.
            /// </summary>
            public bool Show(int curValue, int maxValue, Text text, GameObject changeShowPos, Image bar)
            {
                return PrivateShow(curValue, maxValue, text, changeShowPos, bar);
            }

            /// <summary>
            /// Does nothing and returns false when text is null. When the value or max changes, it
            /// fires the popup, rewrites the label and resets the timer. Every call then recolours
            /// the label and bar from changingAnim at timer / animDuration and advances the timer.
            /// Returns true only on the call where the value or max changed.
            /// </summary>
            private bool PrivateShow(int curValue, int maxValue, Text text, GameObject changeShowPos, Image bar,
                List<string> reasons = null)
            {
                bool change = false;
                if (text != null)
                {
                    if (lastValue != curValue || lastMaxValue != maxValue)
                    {
                        FireRaisingText(changeShowPos, curValue, lastValue, reasons);
                        text.text = maxValue != int.MaxValue ? curValue + " / " + maxValue : curValue.ToString();
                        if (bar != null)
                        {
                            // The float cast avoids integer division, which would give 0 for any
                            // partial fill; for example, 30 and 120 give "30 / 120" and a fill of
                            // 0.25.
                            bar.fillAmount = (float)curValue / (float)maxValue;
                        }
                        timer = 0;
                        lastValue = curValue;
                        lastMaxValue = maxValue;
                        change = true;
                    }

                    GlobalVisualSettings gvs = GlobalVisualSettings.Instance;
                    // Falls back to white when no GlobalVisualSettings instance exists.
                    Color normalSettingColor = gvs != null ? gvs.uiColor : Color.white;
                    // A curve output of 0 gives the normal colour and 1 gives the highlight
                    // colour; the default curve Linear(0,0,1,0) is flat at 0, so without a curve
                    // set in the inspector no highlight shows.
                    text.color = Color.Lerp(normalSettingColor, textChangingColor, changingAnim.Evaluate(timer / animDuration));
                    if (bar != null && gvs != null && gvs.healthSpecter != null)
                    {
                        // The resting bar colour is sampled horizontally from the healthSpecter
                        // texture at the fill fraction, for example u = 0.25 for a quarter-full
                        // bar, so it shifts as the bar empties.
                        Color normalColor = gvs.healthSpecter.GetPixelBilinear(bar.fillAmount, 0.5f);
                        bar.color = Color.Lerp(normalColor, barColor, changingAnim.Evaluate(timer / animDuration));
                    }
                    // Unscaled time keeps the fade running when Time.timeScale is reduced or zero.
                    timer += Time.unscaledDeltaTime;
                }
                return change;
            }

            /// <summary>
            /// Returns at once on the first fill, while lastValue is still -1. Otherwise duplicate
            /// reasons are dropped in first-seen order, joined with spaces and appended to the
            /// signed difference. The caller's list is then cleared so a reason appears in one
            /// popup only; this happens even when the difference is zero, for example when only the
            /// max changed.
            /// </summary>
            private void FireRaisingText(GameObject posGO, int value, int lastValue, List<string> reasons)
            {
                if (lastValue < 0) { return; }

                string reasonString = String.Empty;
                if (reasons != null)
                {
                    List<string> processedReasons = new List<string>();
                    foreach (string reason in reasons)
                    {
                        if (!processedReasons.Contains(reason))
                        {
                            processedReasons.Add(reason);
                        }
                    }
                    reasonString = " " + string.Join(" ", processedReasons.ToArray());
                    reasons.Clear();
                }
                int dif = value - lastValue;
                if (dif != 0)
                {
                    Vector2 pos = new Vector2(0, 1);
                    // The format "+#;-#" yields "+5" or "-3", and zero never reaches here; the
                    // text is wrapped in a rich-text size tag using resouceChangeSize.
                    string text = " <size=" + resouceChangeSize + ">" + dif.ToString("+#;-#") + reasonString + "</size>";
                    // Green for gains and red for losses, placed in UI space at offset (0, 1) from
                    // posGO; the popup's lifetime matches the highlight fade.
                    RisingText rt = RisingText.FireAndForget(posGO, text, dif >= 0 ? Color.green : Color.red, SOLRETOR.RisingText.Space.UI, pos);
                    rt.lifetime = animDuration;
                    rt.speed = risingTextSpeed;
                }
            }
        }

        /// <summary>
        /// Returns the PlayMakerFSM on this object through the cached component lookup.
        /// </summary>
        public PlayMakerFSM Fsm
        {
            get
            {
                return this.GetCachedComponent<PlayMakerFSM>(true);
            }
        }

        /// <summary>
        /// Each ResourceBlock copies these settings when Start builds it.
        /// </summary>
        public AnimationCurve changingAnim = AnimationCurve.Linear(0, 0, 1, 0);
        public Color textChangingColor = new Color(0, 0, 0);
        /// <summary>
        /// Used as the bar highlight colours of the health and shield blocks; the label highlight
        /// always uses textChangingColor.
        /// </summary>
        public Color healthChangingColor = new Color(0, 0, 0);
        public Color shieldChangingColor = new Color(0, 0, 0);
        public float animDuration = 1;
        public float risingTextSpeed = 20;
        [Tooltip("if 0 then global size is used")]
        public int resouceChangeSize = 10;

        /// <summary>
        /// Owner whose PlayerData is looked up every frame.
        /// </summary>
        public Ownership.Owner showFor;

        public Image healthBar;
        public Image shieldBar;
        /// <summary>
        /// Holds a child at index 0 that is never treated as a piece, plus one piece per point of
        /// MaxHealth; see UpdateHealthPieces.
        /// </summary>
        public Transform healthPiecesContainer;
        public Transform healthPiecePrototype;
        public Transform healthPieceLostPrefab;
        public Transform healthPieceLostContainer;

        public Text crew, fuel, organics, explosives, exotics, synthetics, metals, power;
        public Text credits, repPoints;
        public Text health, shield;
        public HoverableUI shieldDetailsHover;
        public HoverableUI powerDetailsHover;

        public GameObject crewChangeShowPos, fuelChangeShowPos, organicsChangeShowPos, explosivesChangeShowPos;
        public GameObject exoticsChangeShowPos, syntheticsChangeShowPos, metalsChangeShowPos;
        public GameObject powerChangeShowPos, creditsChangeShowPos, repPointsChangeShowPos;
        public GameObject healthChangeShowPos, shieldChangeShowPos;
        /// <summary>
        /// Hover components of the six cargo labels, fetched once in Start.
        /// </summary>
        private HoverableUI fh;
        private HoverableUI oh;
        private HoverableUI eh;
        private HoverableUI xh;
        private HoverableUI sh;
        private HoverableUI mh;

        /// <summary>
        /// Lifetime and speed of the world-space popup over the starmap ship when health changes.
        /// </summary>
        public float starmapHealthAnimDuration = 1;
        public float starmapHealthRisingTextSpeed = 20;

        private ResourceBlock healthBlock, shieldBlock, crewBlock, powerBlock, creditsBlock, repBlock, fuelBlock;
        private ResourceBlock organicsBlock, exoticsBlock, explosivesBlock, syntheticsBlock, metalsBlock;

        /// <summary>
        /// The blocks are built here so they pick up the inspector values; Update is then called
        /// once so the panel is filled on the same frame.
        /// </summary>
        void Start()
        {
            this.healthBlock = new ResourceBlock(this, healthChangingColor);
            this.shieldBlock = new ResourceBlock(this, shieldChangingColor);
            this.crewBlock = new ResourceBlock(this);
            this.powerBlock = new ResourceBlock(this);
            this.creditsBlock = new ResourceBlock(this);
            this.repBlock = new ResourceBlock(this);
            this.fuelBlock = new ResourceBlock(this);
            this.organicsBlock = new ResourceBlock(this);
            this.exoticsBlock = new ResourceBlock(this);
            this.explosivesBlock = new ResourceBlock(this);
            this.syntheticsBlock = new ResourceBlock(this);
            this.metalsBlock = new ResourceBlock(this);

            fh = fuel.GetComponent<HoverableUI>();
            oh = organics.GetComponent<HoverableUI>();
            eh = explosives.GetComponent<HoverableUI>();
            xh = exotics.GetComponent<HoverableUI>();
            sh = synthetics.GetComponent<HoverableUI>();
            mh = metals.GetComponent<HoverableUI>();

            this.Update();
        }
        void Update()
        {
            // While no PlayerData exists for showFor, nothing on the panel changes and the labels
            // keep their last content.
            PlayerData pd = PerFrameCache.FindPlayerData(showFor);

            if (pd == null)
            {
                return;
            }
            if (pd.Ship != null)
            {
                UpdateHealthPieces(pd.Ship);
            }

            // The shield and power tooltips are rebuilt every frame, whereas SetResourceHovers
            // builds the cargo tooltips only while they are hovered.
            if (shieldDetailsHover != null)
            {
                shieldDetailsHover.hoverText = BuildShieldHoverText(pd);
            }

            if (powerDetailsHover != null)
            {
                powerDetailsHover.hoverText = BuildPowerHoverText(pd);
            }

            // Crew, credits and reputation have no cap and show a bare number; the six cargo
            // resources use the PlayerResource overload with Total / SoftMax.
            crewBlock.Show(pd.CrewCount, crew, crewChangeShowPos, pd.crewChangeReasons);
            creditsBlock.Show(pd.Credits, credits, creditsChangeShowPos, pd.creditsChangeReasons);
            repBlock.Show(pd.RepPoints, repPoints, repPointsChangeShowPos, pd.repPointsChangeReasons);
            fuelBlock.Show(pd.Fuel, fuel, fuelChangeShowPos);
            organicsBlock.Show(pd.Organics, organics, organicsChangeShowPos);
            explosivesBlock.Show(pd.Explosives, explosives, explosivesChangeShowPos);
            exoticsBlock.Show(pd.Exotics, exotics, exoticsChangeShowPos);
            syntheticsBlock.Show(pd.Synthetics, synthetics, syntheticsChangeShowPos);
            metalsBlock.Show(pd.Metals, metals, metalsChangeShowPos);
            SetResourceHovers(pd, fh, oh, eh, xh, sh, mh);

            // Power, shield and health need a ship; without one, their labels keep their last
            // values.
            Ship ship = pd.Ship;
            if (ship == null) { return; }

            // Shows power usefully consumed against capacity, for example "40 / 60", with no bar.
            powerBlock.Show(pd.Ship.PowerUsefullyConsumedNow, pd.Ship.PowerCapacity,
                power, powerChangeShowPos, null);

            shieldBlock.Show(ship.shield.ShieldPoints, ship.shield.MaxShieldPoints,
                shield, shieldChangeShowPos, shieldBar);
            // Captured before Show, which overwrites LastValue with the new health.
            int oldHealth = healthBlock.LastValue;
            if (healthBlock.Show(ship.Health, ship.MaxHealth,
                health, healthChangeShowPos, healthBar))
            {
                // On a call where health changed, the signed difference (format "+0;-0", for
                // example "-2") also floats up in world space over the starmap ship found for
                // Ownership.Owner.Me, at its risingTextSpawnPos if one is set.
                int dif = ship.Health - oldHealth;
                if (dif != 0)
                {
                    StarmapShip s = PerFrameCache.FindStarmapShip(Ownership.Owner.Me);
                    if (s != null)
                    {
                        GameObject pos = s.risingTextSpawnPos != null ? s.risingTextSpawnPos : s.gameObject;
                        RisingText rt = RisingText.FireAndForget(pos, dif.ToString("+0;-0"), dif >= 0 ? Color.green : Color.red, RisingText.Space.World);
                        rt.lifetime = starmapHealthAnimDuration;
                        rt.speed = starmapHealthRisingTextSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the container to MaxHealth + 1 children, then switches each piece's visuals, so
        /// piece i (from 1) stands for health point i. For example, MaxHealth 5 with only child 0
        /// gives delta 5 and five clones; a later MaxHealth of 3 with six children gives delta -2.
        /// </summary>
        private void UpdateHealthPieces(Ship ship)
        {
            int delta = Mathf.Max(0, ship.MaxHealth) - healthPiecesContainer.childCount + 1;
            for(; delta > 0; delta--)
            {
                Transform newPiece = Transform.Instantiate(healthPiecePrototype);
                newPiece.SetParent(healthPiecesContainer);
                // SetParent keeps the world transform by default, so the scale is reset to one in
                // the container's space.
                newPiece.localScale = Vector3.one;
                newPiece.gameObject.SetActive(true);
            }
            for( ; delta < 0; delta++)
            {
                // Destroy is deferred until the end of the frame, so childCount does not shrink
                // inside this loop, and childCount + delta walks the last children, for example
                // indices 4 and then 5 of six.
                Transform.Destroy(healthPiecesContainer.GetChild(healthPiecesContainer.childCount + delta).gameObject);
            }

            int health = ship.Health;
            for(int i = 1; i < healthPiecesContainer.childCount; i++)
            {
                Transform piece = healthPiecesContainer.GetChild(i);
                // With health 3, pieces 1 to 3 are healthy and the rest are lost; health of 0 or
                // below makes every piece lost.
                bool shouldBeHealthy = i <= health;
                // Child 1 is the healthy visual and child 0 the lost one. The state is read from
                // child 1, so visuals change and the lost effect spawns only on a transition, not
                // every frame.
                bool isHealthy = piece.GetChild(1).gameObject.activeSelf;
                if (shouldBeHealthy && !isHealthy)
                {
                    piece.GetChild(0).gameObject.SetActive(false);
                    piece.GetChild(1).gameObject.SetActive(true);
                }
                else if (!shouldBeHealthy && isHealthy)
                {
                    piece.GetChild(0).gameObject.SetActive(true);
                    piece.GetChild(1).gameObject.SetActive(false);
                    if(healthPieceLostPrefab != null)
                    {
                        Transform newLost = Transform.Instantiate(healthPieceLostPrefab);
                        newLost.SetParent(healthPieceLostContainer);
                        // Placed at the piece's world position, so the effect appears over the
                        // piece while living in a separate container.
                        newLost.position = piece.position;
                        newLost.localScale = Vector3.one;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the unpacked shield generator modules that share pd's owner, one per line, with a
        /// signed max-shield bonus when it is non-zero, for example "Name (max shield +25)". The
        /// trailing newline is cut off before returning.
        /// </summary>
        private static string BuildShieldHoverText(PlayerData pd)
        {
            Ownership.Owner owner = pd.Ownership.GetOwner();
            List<ModuleData> shieldGenerators = PerFrameCache.FindModules(
                m => m != null && m.type == ModuleData.Type.ShieldGen && !m.IsPackedForStoring
                && m.Ownership.GetOwner() ==  owner);
            StringBuilder sb = new StringBuilder();
            if(shieldGenerators.Count == 0) { sb.Append("No shield modules\n"); }
            foreach(ModuleData gen in  shieldGenerators)
            {
                sb.Append(gen.displayName);
                if (gen.maxShieldAdd != 0)
                {
                    sb.AppendFormat(" (max shield {0:+0;-0;0})", gen.maxShieldAdd);
                }
                sb.Append('\n');
            }
            return sb.Length <= 0 ? String.Empty : sb.ToString(0, sb.Length - 1);
        }

        /// <summary>
        /// Lists the power providers and consumers recorded by the ship's PowerDistributor. A
        /// reactor reads like "Name +40 (capacity 60)", and other providers show as "Unknown".
        /// Consumers show the negated PowerConsumed while powered and zero otherwise. Because the
        /// format's zero section is "#", a zero amount prints as nothing. Returns an empty string
        /// when there is no ship or distributor.
        /// </summary>
        private static string BuildPowerHoverText(PlayerData pd)
        {
            Ship ship = pd.Ship;
            if (ship != null)
            {
                PowerDistributor dist = ship.PowerDistributor;
                if (dist != null)
                {
                    StringBuilder sb = new StringBuilder();
                    if (dist.LastPowerProviders.Count == 0) { sb.Append("No power providers\n"); }
                    foreach (IPowerProvider prov in dist.LastPowerProviders)
                    {
                        ReactorModule reac = prov as ReactorModule;
                        if (reac != null)
                        {
                            sb.AppendFormat("{0} {1:+0;-0;#} (capacity {2})\n", reac.Module.displayName,
                                prov.PowerProduced, reac.powerCapacity);
                        }
                        else
                        {
                            sb.AppendFormat("Unknown {0:+0;-0;#}\n", prov.PowerProduced);
                        }
                    }

                    if (dist.LastPowerConsumers.Count == 0) { sb.Append("No power consumers\n"); }
                    foreach (IPowerConsumer cons in dist.LastPowerConsumers)
                    {
                        ModuleData data = cons as ModuleData;
                        sb.AppendFormat("{0} {1:+0;-0;#}\n", data != null ? data.displayName : "Unknown",
                            -cons.PowerConsumed * (cons.IsPowered ? 1 : 0));
                    }
                    return sb.Length <= 0 ? String.Empty : sb.ToString(0, sb.Length - 1);
                }
            }

            return String.Empty;
        }
        /// <summary>
        /// Each cargo tooltip is rebuilt only while its element is hovered, so the producer and
        /// consumer lists are gathered only when needed.
        /// </summary>
        private static void SetResourceHovers(PlayerData pd, HoverableUI fh, HoverableUI oh, HoverableUI eh, HoverableUI xh, HoverableUI sh, HoverableUI mh)
        {
            if (fh != null && fh.hover)
            {
                fh.hoverText = BuildResourceHoverText(pd.GetRecentFuelProductionSpeed, pd.GetRecentFuelConsumptionSpeed,
                    p => p.fuelProductionSpeed, c => c.fuelConsumptionSpeed);
            }
            if (oh != null && oh.hover)
            {
                oh.hoverText = BuildResourceHoverText(pd.GetRecentOrganicsProductionSpeed, pd.GetRecentOrganicsConsumptionSpeed,
                    p => p.organicsProductionSpeed, c => c.organicsConsumptionSpeed);
            }
            if (eh != null && eh.hover)
            {
                eh.hoverText = BuildResourceHoverText(pd.GetRecentExplosivesProductionSpeed, pd.GetRecentExplosivesConsumptionSpeed,
                    p => p.explosivesProductionSpeed, c => c.explosivesConsumptionSpeed);
            }
            if (xh != null && xh.hover)
            {
                xh.hoverText = BuildResourceHoverText(pd.GetRecentExoticsProductionSpeed, pd.GetRecentExoticsConsumptionSpeed,
                    p => p.exoticsProductionSpeed, c => c.exoticsConsumptionSpeed);
            }
            if (sh != null && sh.hover)
            {
                sh.hoverText = BuildResourceHoverText(pd.GetRecentSyntheticsProductionSpeed, pd.GetRecentSyntheticsConsumptionSpeed,
                    p => p.syntheticsProductionSpeed, c => c.syntheticsConsumptionSpeed);
            }
            if (mh != null && mh.hover)
            {
                mh.hoverText = BuildResourceHoverText(pd.GetRecentMetalsProductionSpeed, pd.GetRecentMetalsConsumptionSpeed,
                    p => p.metalsProductionSpeed, c => c.metalsConsumptionSpeed);
            }
        }

        /// <summary>
        /// The two list getters receive fresh empty lists that are read back afterwards, so they
        /// are expected to fill them with the producers and consumers behind the recent speed.
        /// Speeds are multiplied by 60 and shown per minute: production 0.5 and consumption 0.2
        /// give "+18.0 per minute".
        /// </summary>
        private static string BuildResourceHoverText(Func<List<ResourceProducer>, float> getRecentProdSpeed,
            Func<List<ResourceConsumer>, float> getRecentConsSpeed,
            Func<ResourceProducer, float> getp, Func<ResourceConsumer, float> getc)
        {
            List<ResourceProducer> prods = new List<ResourceProducer>();
            List<ResourceConsumer> cons = new List<ResourceConsumer>();
            string summary = string.Format("{0:+0.0;-0.0} per minute\n",
                60 * (getRecentProdSpeed(prods) - getRecentConsSpeed(cons)));
            StringBuilder text = new StringBuilder(summary);
            foreach (ResourceProducer p in prods)
            {
                // Producers with a zero rate are skipped; the others show rate × 60 ×
                // productionEfficiency, so 0.1 at efficiency 0.5 gives "+3.00".
                float value = getp(p);
                if (value != 0)
                {
                    IHasDisplayName hdn = p.GetCachedComponent<IHasDisplayName>(true);
                    text.AppendFormat("{0} {1:+0.00;-0.00;#}\n", hdn == null ? p.name : hdn.DisplayName, 60 * value * p.productionEfficiency);
                }
            }

            // Negated per-minute total over the consumers that carry a Crewmember component, shown
            // in the crew header line.
            float crewConsumptionTotal = cons.Sum(c => c.GetCachedComponent<Crewmember>(true) != null ?
                getc(c) * c.consumptionMultiplier : 0) * -60;
            bool crewHeaderWritten = false;
            foreach (ResourceConsumer c in cons)
            {
                float value = getc(c);
                if (value != 0)
                {
                    IHasDisplayName hdn = c.GetCachedComponent<IHasDisplayName>(true);
                    // The crew header goes in just before the first crew consumer line, wherever
                    // that falls in the list, and crew lines are indented four spaces.
                    if (hdn is Crewmember && !crewHeaderWritten)
                    {
                        text.AppendFormat("Crew consumes {0:+0.0;-0.0;0}\n",
                            crewConsumptionTotal);
                        crewHeaderWritten = true;
                    }
                    string prefix = hdn is Crewmember ? "    " : String.Empty;
                    text.AppendFormat("{0}{1} {2:+0.00;-0.00;#}\n", prefix, hdn == null ? c.name : hdn.DisplayName,
                        -60 * value * c.ConsumptionMultiplierSum);
                }
            }
            // The summary always ends with a newline, so cutting the last character is always
            // possible and drops the trailing newline.
            return text.ToString(0, text.Length - 1);
        }


        /// <summary>
        /// Found lazily through the "Player panel" tag. If no such object exists, null is returned
        /// and the search repeats on the next access; a destroyed panel compares equal to null in
        /// Unity, which also triggers a new search.
        /// </summary>
        private static PlayerPanelUI instance;
        public static PlayerPanelUI Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = GameObject.FindGameObjectWithTag("Player panel");
                    if (go != null)
                    {
                        instance = go.GetComponent<PlayerPanelUI>();
                    }
                }
                return instance;
            }
        }
    }
}
