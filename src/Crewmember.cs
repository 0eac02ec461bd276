/*
 * Holds one crewmember's skills, health and state, and drives its per-frame upkeep: nav agent
 * speed, food use through the ResourceConsumer, and death once health reaches zero. Every skill is
 * scaled by SkillMultiplier, which changes while the crewmember is starving, so hunger affects
 * movement, repairs, operating and fire fighting. Orders and status go through the PlayMaker FSM:
 * Operate sets a global target and sends an event, and GetStatusString turns the active state and
 * its target into text. Fire damage gathers in a buffer and removes whole hit points. Save and
 * Load use the same tags in one file, and FSM links are restored a frame after loading.
 */
using System;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using SOLRETOR.Space;
using SOLRETOR.UI;
using UnityEngine.EventSystems;


namespace SOLRETOR
{
    [RequireComponent(typeof(Ownership))]
    public class Crewmember : MonoBehaviourExtended, IHasDisplayName, IFireDamageReceiver, IPrimaryLoadSave,
                                                     IAutoInit, IHoverMessageHandlers, ISelectHandler
    {
        public Type type;
        public Sprite avatarHead;
        public Sprite avatarBody;
        public SpriteRenderer bodySpriteRenderer;

        public Transform handTransform;

        public Crewmember prefab;

        public GameObject dieBloodPrefab;
        /// <summary>
        /// Set when the death sequence starts so Update does not run it twice. It is also saved and
        /// loaded.
        /// </summary>
        private bool dying;

        public string displayName = "Crewmember";
        public string description = string.Empty;

        /// <summary>
        /// Set by Sleep and cleared by WakeUp. While it is true, Update passes 0 instead of 1 as
        /// the second argument to Consume.
        /// </summary>
        private bool sleeping;
        [Header("Skills")]
        public float skillRepair = 1.0f;
        public float skillOperate = 1.0f;
        public float skillFightFire = 1.0f;
        public float moveSpeed = 1.0f;
        [Range(0, 100)]
        public int dodgePercentInModule = 60;
        /// <summary>
        /// Used by ApplyFireDamage, which scales fire intensity by 1 minus this value clamped to
        /// 0..1.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float fireResistance = 0.5f;

        [Header("Other")]
        public int health = 10;
        public int maxHealth = 10;

        [SerializeField]
        private bool isSaveable = true;

        /// <summary>
        /// Fractional fire damage carried between calls; each whole point above 1 becomes a lost
        /// hit point.
        /// </summary>
        private float dmgBuffer;

        public enum Anim
        {
            None,

            Stand = 1,
            Sit,
            Walk,

            Sleep = 5,

            Die = 7,

            GunStand = 11,
            GunWalk = 13,
            Attack = 14,

            StandWork = 21,
            SitWork,

            Repair = 31,

            FightFire = 41
        }

        public enum Type
        {
            None,
            Regular,
            Pet
        }

        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        public float EffectiveSkillRepair
        {
            get
            {
                return this.skillRepair * this.SkillMultiplier;
            }
        }

        public float EffectiveSkillOperate
        {
            get
            {
                return this.skillOperate * this.SkillMultiplier;
            }
        }

        public float EffectiveSkillFightFire
        {
            get
            {
                return this.skillFightFire * this.SkillMultiplier;
            }
        }

        public float EffectiveMoveSpeed
        {
            get
            {
                return this.moveSpeed * this.SkillMultiplier;
            }
        }

        /// <summary>
        /// Set every frame by Update. It is true only when the ResourceConsumer is enabled and its
        /// Consume returned false.
        /// </summary>
        public bool Starving
        {
            get; private set;
        }

        /// <summary>
        /// Equals Starving. It lowers SkillMultiplier and turns on the unhappy marker.
        /// </summary>
        public bool Unhappy
        {
            get
            {
                return this.Starving;
            }
        }

        /// <summary>
        /// 1 while not unhappy. Otherwise it is the world rules' unhappynessSkillMultiplier, or 0.5
        /// when there are no world rules. Example: skillRepair 1.2 while starving with no world
        /// rules gives an effective repair skill of 0.6.
        /// </summary>
        private float SkillMultiplier
        {
            get
            {
                if (!this.Unhappy)
                    return 1.0f;

                var wr = WorldRules.Instance;
                return wr == null ? 0.5f : wr.unhappynessSkillMultiplier;
            }
        }

        public bool IsSaveable
        {
            get
            {
                return this.isSaveable;
            }
        }

        public PolyNavAgent NavAgent
        {
            get
            {
                return this.GetCachedComponent<PolyNavAgent>();
            }
        }

        private PlayMakerFSM Fsm
        {
            get
            {
                return this.GetCachedComponent<PlayMakerFSM>();
            }
        }

        public ResourceConsumer ResourceConsumer
        {
            get
            {
                return this.GetCachedComponent<ResourceConsumer>();
            }
        }

        public Ownership Ownership
        {
            get
            {
                return this.GetCachedComponent<Ownership>();
            }
        }

        /// <summary>
        /// Can be NULL.
        /// </summary>
        public String CurrentAction
        {
            get
            {
                var fsm = this.Fsm;
                return fsm == null ? null : fsm.ActiveStateName;
            }
        }


        /// <summary>
        /// Ignores null. Otherwise it writes the module's game object into the global FSM variable
        /// "cmd target GO" and then sends "cmd operate" to this crewmember's FSM. The target is set
        /// first so it is in place when the event arrives.
        /// </summary>
        public void Operate(ModuleData m)
        {
            if (m == null)
                return;

            FsmVariables.GlobalVariables.GetFsmGameObject("cmd target GO").Value = m.gameObject;
            this.Fsm.SendEvent("cmd operate");
        }

        public void Sleep()
        {
            this.sleeping = true;
        }

        public void WakeUp()
        {
            this.sleeping = false;
        }

        private void Start()
        {
            this.Init();
        }

        public void Init()
        {
            if (this.ResourceConsumer != null)
            {
                this.ResourceConsumer.comlpexSetup = true;
            }
        }

        /// <summary>
        /// Builds a status line from the FSM's active state and its "target GO" variable. The
        /// target's name comes from its ModuleData when tagged Module, from its Crewmember when
        /// tagged Crew, and from the object name otherwise; a module's type selects the medbay and
        /// cryosleep wording. Returns "Unknown" without an FSM and an empty string for any state
        /// not listed. Example: state "Operate" with a Medbay target called Bay gives "Using Bay
        /// for healing".
        /// </summary>
        public string GetStatusString()
        {
            var fsm = this.Fsm;
            if (fsm == null)
                return "Unknown";

            var actState = fsm.ActiveStateName;
            var targetGo = fsm.FsmVariables.FindFsmGameObject("target GO");
            var name = string.Empty;
            var moduleType = ModuleData.Type.None;

            // Get target GO name and optional state
            if (targetGo != null && targetGo.Value != null)
            {
                if (targetGo.Value.tag ==  "Module")
                {
                    var md = targetGo.Value.GetComponent<ModuleData>();
                    name = md.displayName;
                    moduleType = md.type;
                }
                else if (targetGo.Value.tag == "Crew")
                {
                    name = targetGo.Value.GetComponent<Crewmember>().displayName;
                }
                else
                {
                    name = targetGo.Value.name;
                }
            }

            switch (actState)
            {
                case "Attack":
                    return "Attacking";

                case "Move":
                    return "Moving to position";

                case "To rep module":
                case "To rep pos":
                    return "Going to repair " + name;

                // Both approach states share one text. moduleType stays None for a target that is
                // not a module, which gives the operate wording.
                case "To op module":
                case "To op pos":
                    switch (moduleType)
                    {
                        case ModuleData.Type.Medbay:
                            return "Going to heal in " + name;

                        case ModuleData.Type.Cryosleep:
                            return "Goint to cryosleep in " + name;

                        default:
                            return "Going to operate " + name;
                    }

                case "Repair":
                    return "Repairing " + name;

                case "Operate":
                    switch (moduleType)
                    {
                        case ModuleData.Type.Medbay:
                            return "Using " + name + " for healing";

                        case ModuleData.Type.Cryosleep:
                            return "Using " + name + " for cryosleep";

                        default:
                            return "Operating " + name;
                    }

                case "Sleep":
                    return "Sleeping";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unity's Update.
        /// </summary>
        private void Update()
        {
            // Movement speed
            var agent = this.NavAgent;
            if (agent != null)
            {
                // maxSpeed follows EffectiveMoveSpeed, so a change in hunger alters movement on
                // the next frame.
                if (agent.maxSpeed != this.EffectiveMoveSpeed)
                    agent.maxSpeed = this.EffectiveMoveSpeed;
            }

            // Complex setup of RC
            if (this.ResourceConsumer != null)
            {
                var noConsumption = false;

                // Don't eat if this is the last organics
                var noAutosave = FsmVariables.GlobalVariables.GetFsmBool("g autosave disabled").Value;
                // Only checked while the global FSM flag "g autosave disabled" is true; otherwise
                // the organics level never stops eating. Example: with the flag set, 10 organics
                // stop consumption and 11 do not.
                if (noAutosave)
                {
                    var pd = PerFrameCache.FindPlayerData(this.Ownership.GetOwner());
                    if (pd != null && pd.Organics.Total <= 10)
                    {
                        noConsumption = true;
                    }
                }

                // The multiplier sum is cleared before the single Consume call of each frame. A
                // disabled consumer never makes the crewmember starve.
                this.ResourceConsumer.ClearConsumptionMultiplierSum();
                this.Starving = this.ResourceConsumer.enabled && this.ResourceConsumer.Consume(Time.deltaTime, (this.sleeping || noConsumption ? 0 : 1)) == false;
            }

            // Death
            if (this.health <= 0 && dying == false)
            {
                var fsm = this.Fsm;
                if (fsm != null)
                {
                    var duration = fsm.FsmVariables.GetFsmFloat("dying anim duration").Value;

                    // Starts dying in FSM
                    fsm.SendEvent("start dying");
                    Destroy(this.gameObject, duration);
                }
                else
                {
                    // Remove from grid, but not destroy it yet
                    this.gameObject.SetActive(false);
                    Destroy(this.gameObject);
                }

                if (this.dieBloodPrefab != null)
                {
                    GameObject.Instantiate(this.dieBloodPrefab);
                }

                if (fsm != null)
                    fsm.enabled = false;
                dying = true;
            }
        }

        /// <summary>
        /// Scales damage by Time.deltaTime, so it expects a call on every frame of exposure. The
        /// buffer is tested before it is added to, so at most one point is lost per call and only
        /// after the buffer passes 1. Example: fireResistance 0.5 and intensity 4 add 2 per second,
        /// about one hit point every half second. Health is floored at 0, and Update then handles
        /// death.
        /// </summary>
        public void ApplyFireDamage(float intensity)
        {
            if (this.dmgBuffer > 1.0f)
            {
                this.health = Mathf.Max(this.health - 1, 0);
                --this.dmgBuffer;
            }

            this.dmgBuffer += Mathf.Clamp01(1.0f - this.fireResistance) * intensity * Time.deltaTime;
        }

        /// <summary>
        /// Returns false without writing when not saveable. Otherwise it writes filePrefix plus
        /// ".txt" under fixed tags that Load reads by the same names. The appearance index is
        /// written only when a RandomizeCrewmember is present, and a missing body renderer saves
        /// white as its tint. Secondary components are saved under the same prefix before the
        /// writer saves.
        /// </summary>
        public bool Save(string filePrefix)
        {
            if (!IsSaveable)
                return false;

            using (var writer = ES2Writer.Create(filePrefix +".txt"))
            {
                // Restore randomization info to properly remove the sprites while loading
                var rc = this.GetCachedComponent<RandomizeCrewmember>();
                if (rc != null)
                {
                    writer.Write(rc.chosenAppearanceIndex, "appearanceIndex");
                }

                writer.Write(this.gameObject.activeSelf, "activeSelf");
                writer.Write(this.transform, "transform");
                writer.Write(this.displayName, "displayName");
                writer.Write(this.description, "description");
                writer.Write(this.bodySpriteRenderer != null ? this.bodySpriteRenderer.color : Color.white, "bodyTint");

                // Skills
                writer.Write(this.skillRepair, "skillRepair");
                writer.Write(this.skillOperate, "skillOperate");
                writer.Write(this.skillFightFire, "skillFightFire");
                writer.Write(this.moveSpeed, "moveSpeed");
                writer.Write(this.dodgePercentInModule, "dodgePercentInModule");
                writer.Write(this.fireResistance, "fireResistance");

                // Other
                writer.Write(this.health, "health");
                writer.Write(this.maxHealth, "maxHealth");

                writer.Write(this.dying, "dying");

                if (this.Fsm != null)
                    SavegameManager.SaveFsm(writer, this.Fsm);

                // Other components
                SavegameManager.SaveSecondaryComponents(filePrefix, this.gameObject);

                writer.Save();
            }

            return true;
        }

        /// <summary>
        /// Reads the tags written by Save. The appearance is restored first and the randomizer is
        /// disabled so it does not pick a new look. The FSM is loaded here, and its links are
        /// resolved one frame later through RunNextFrame and Link.
        /// </summary>
        public void Load(string filePrefix, IPrefabFinder pf)
        {
            using (var reader = ES2Reader.Create(filePrefix + ".txt"))
            {
                // Restore randomization info to properly remove the sprites while loading
                var rc = this.GetCachedComponent<RandomizeCrewmember>();
                if (rc != null)
                {
                    rc.chosenAppearanceIndex = reader.Read<int>("appearanceIndex");

                    // Load parent appearance
                    rc.SetNonRandomizedAppearance(this);
                    // Disable it to prevent create a random appearance
                    rc.enabled = false;
                }

                this.gameObject.SetActive(reader.Read<bool>("activeSelf"));
                reader.ReadComponent("transform", this.gameObject);
                this.displayName = reader.Read<string>("displayName");
                this.description = reader.Read<string>("description");
                // Without a body renderer the saved tint is left unread.
                if (this.bodySpriteRenderer != null)
                {
                    this.bodySpriteRenderer.color = reader.Read<Color>("bodyTint");
                }

                // Skills
                this.skillRepair = reader.Read<float>("skillRepair");
                this.skillOperate = reader.Read<float>("skillOperate");
                this.skillFightFire = reader.Read<float>("skillFightFire");
                this.moveSpeed = reader.Read<float>("moveSpeed");
                this.dodgePercentInModule = reader.Read<int>("dodgePercentInModule");
                this.fireResistance = reader.Read<float>("fireResistance");

                // Other
                this.health = reader.Read<int>("health");
                this.maxHealth = reader.Read<int>("maxHealth");

                // A crewmember saved while dying keeps the flag, so Update does not start the
                // death sequence again.
                this.dying = reader.Read<bool>("dying");

                if (this.Fsm != null)
                {
                    // Load
                    var p = SavegameManager.LoadFsm(reader, this.Fsm, pf);

                    // Link on next frame
                    this.RunNextFrame(this.Link, p);
                }

                // Other components
                SavegameManager.LoadSecondaryComponents(filePrefix, this.gameObject, pf);
            }
        }

        /// <summary>
        /// Link the FSM with Prefab Finder injected data as you can't
        /// do it in standard Load since FSM will not complete the loading
        /// during the standard Load call.
        /// </summary>
        /// <param name="p">The FSM loader params.</param>
        public void Link(GoLinkerParams p)
        {
            SavegameManager.LinkFsm(p, this.Fsm);
        }

        /// <summary>
        /// Plays the default crew hover sound when a UI audio player exists.
        /// </summary>
        public void OnHoverEnter()
        {
            var sfxPlayer = UIAudioPlayer.Instance;
            if (sfxPlayer != null)
            {
                sfxPlayer.PlayOneShot(sfxPlayer.defaultCrewHover);
            }
        }

        public void OnHoverExit()
        {
        }

        /// <summary>
        /// Plays the default crew select sound when a UI audio player exists.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            var sfxPlayer = UIAudioPlayer.Instance;
            if (sfxPlayer != null)
            {
                sfxPlayer.PlayOneShot(sfxPlayer.defaultCrewSelect);
            }
        }
    }
}
